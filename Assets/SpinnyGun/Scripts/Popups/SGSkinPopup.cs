/*
 * Popup that reveals a newly unlocked skin. SetParameters stores the skin, and OnShow then uses it
 * to set up the UI, equip it and call ShowSkin. ShowSkin shows the sprite and plays the unlock
 * sound. For skins with a rarity it also sets a localized rarity label, a rarity colour and at
 * most one particle prefab. OnClose restores the label colour and hides the gun background.
 */
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using UnityEngine.UI;
using TMPro;

public class SGSkinPopup : Popup
{
    [SerializeField] protected Image _image;
    [SerializeField] protected Image _rarityColor;
    [SerializeField] protected Mask _mask;

    [SerializeField] private Transform _parentParticules;
    [SerializeField] protected GameObject _gatcha;
    /// <summary>
    /// Static, so every instance of this popup shares the spawned particles, and each ShowSkin call
    /// clears the particles spawned by any instance.
    /// </summary>
    public static List<GameObject> _listParticulesInstanciated = new List<GameObject>();

    [SerializeField] private Image _gunBackground;

    /// <summary>
    /// Inspector pairing of a rarity with the particle prefab spawned when a skin of that rarity is
    /// shown.
    /// </summary>
    [System.Serializable]
    public class ParticulesPerRarity
    {
        [SerializeField] private SkinRarity _rarity;
        [SerializeField] protected GameObject _particulePrefab;

        public SkinRarity Rarity { get { return _rarity; } }
        public GameObject ParticulePrefab { get { return _particulePrefab; } }
    }

    [SerializeField] private List<ParticulesPerRarity> _rarityParticules;

    /// <summary>
    /// Set by SetParameters and read in OnShow, so SetParameters must be called before the popup is
    /// shown.
    /// </summary>
    protected SkinData _skinToUnlock;
    public virtual void SetParameters(SkinData unlockedSkin)
    {
        _skinToUnlock = unlockedSkin;
    }

    protected override void OnShow()
    {
        SetUIElementsActive(true, true, true, false);
        Canvas.ForceUpdateCanvases();
        _titleTextUI.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.SkinPopup_Title);
        _mainBtnText.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.SkinPopup_Button);

        _image.transform.parent.gameObject.SetActive(true);

        _image.color = new Color(1, 1, 1, 1);
        _gatcha.SetActive(true);
        _mask.enabled = false;
        _rarityColor.enabled = false;

        // The skin is made the selected skin before it is displayed.
        SkinManager.instance.SetSelectedSkin(_skinToUnlock); //auto equip the skin
        ShowSkin(_skinToUnlock, true);
    }

    protected virtual void ShowSkin(SkinData skin, bool withParticles = true)
    {
        // DestroyImmediate removes the previous particles within this call, before the new prefab
        // is spawned under the same parent.
        foreach (GameObject g in _listParticulesInstanciated)
            DestroyImmediate(g);
        _listParticulesInstanciated.Clear();

        SGSkinData skinData = skin as SGSkinData;
        _image.sprite = skinData.sprite;
        SoundManager.instance.PlaySfx("unlock");

        if (skin is IRarityClassifiable)
        {
            var rarity = (skin as IRarityClassifiable).GetRarity();
            string text = "Common";

            // The localization key comes from the rarity manager for this rarity, and the
            // resulting text replaces the "Common" default.
            text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(SingletonMB<RarityManager>.instance.GetRarityLocalizationKey(rarity));

            _contentTextUI.text = text;
            _contentTextUI.color = SingletonMB<RarityManager>.instance.GetRarityColor(rarity);
            // The gun background copies the rarity colour just given to the label.
            _gunBackground.color = _contentTextUI.color;
            if (withParticles)
            {
                // Null entries are skipped. Only the first entry whose rarity matches spawns a
                // prefab, because of the break.
                foreach (ParticulesPerRarity particulesPerRarity in _rarityParticules)
                {
                    if (particulesPerRarity != null)
                    {
                        if (particulesPerRarity.Rarity == rarity)
                        {
                            var instance = Instantiate(particulesPerRarity.ParticulePrefab, _parentParticules);
                            if (instance != null)
                                instance.transform.localPosition = Vector3.zero;
                            _listParticulesInstanciated.Add(instance);
                            break;
                        }
                    }
                }
            }
        }
        else
            _contentTextUI.text = string.Empty;

        _gunBackground.gameObject.SetActive(true);
    }

    public override void OnClose()
    {
        _contentTextUI.color = Color.white;
        _gunBackground.gameObject.SetActive(false);
    }
}
