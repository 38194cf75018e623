/*
 * Gacha popup that flips quickly through skins from the given iterator, slowing down with each
 * tick, then selects the skin it stops on and shows its rarity in the rarity color. Buttons and
 * back navigation stay disabled until the animation ends, and closing resets the text color.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TORDATRA.TelbetorStarterKit;
using System.Collections.Generic;
using CaldeLin;

public class DriftGachaPopup : GachaPopup
{
    [SerializeField]
    private Image _image = null;

    [SerializeField]
    private CanvasGroup _buttonCanvasGroup = null;

    [SerializeField]
    private Image _glow = null;

    /// <summary>
    /// Starts the image transparent so nothing shows before the animation turns it white.
    /// </summary>
    public override void SetParameters(SkinData unlockedSkin)
    {
        base.SetParameters(unlockedSkin);
        SetUIElementsActive(true, true, true, false);
        _image.transform.parent.gameObject.SetActive(true);
        _image.color = new Color(1f, 1f, 1f, 0f);
    }

    protected override IEnumerator GachaAnim(IEnumerator<SkinData> skinIterator, int ticks)
    {
        popupView.SetBackButtonActive(false);
        _buttonCanvasGroup.alpha = 0f;
        _mainButton.interactable = false;
        _contentTextUI.text = string.Empty;
        _contentTextUI.canvasRenderer.SetAlpha(0f);
        _titleTextUI.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.SkinPopup_Title);
        _mainBtnText.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.SkinPopup_Button);
        // Realtime waits keep the animation running even when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(0.15f);
        _image.color = Color.white;
        SoundManager soundMgr = SingletonMB<SoundManager>.instance;
        for (int i = 0; i < ticks; i++)
        {
            // The delay grows linearly with the tick index; for 10 ticks, tick 0 waits 0.005 s,
            // tick 5 about 0.2 s and tick 9 about 0.36 s.
            float delay = Mathf.Lerp(0.005f, 0.4f, i / (float)ticks);
            skinIterator.MoveNext();
            SGSkinData skinData = skinIterator.Current as SGSkinData;
            _image.sprite = skinData.sprite;

            soundMgr.PlaySfx("tick_gacha", true);

            yield return new WaitForSecondsRealtime(delay);
        }


        soundMgr.PlaySfx("unlock", true);
        // The skin shown on the last tick is the one selected.
        SingletonMB<SkinManager>.instance.SetSelectedSkin(skinIterator.Current);

        IRarityClassifiable rare = skinIterator.Current as IRarityClassifiable;
        // Rare, Epic and Legendary get their own localized names and any other rarity gets the
        // Common name, all tinted by RarityManager; a skin without a rarity shows no text.
        if (rare != null)
        {
            var rarity = rare.GetRarity();
            string content = "Common";

            switch (rarity)
            {
                case SkinRarity.Rare:
                    content = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.Rarity_Rare);
                    break;
                case SkinRarity.Epic:
                    content = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.Rarity_Epic);
                    break;
                case SkinRarity.Legendary:
                    content = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.Rarity_Legendary);
                    break;
                default:
                    content = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.Rarity_Common);
                    break;
            }

            _contentTextUI.text = content;
            _contentTextUI.color = SingletonMB<RarityManager>.instance.GetRarityColor(rarity);
        }
        else
        {
            _contentTextUI.text = string.Empty;
        }

        // Content, button and back button come back only after the result is shown.
        _contentTextUI.canvasRenderer.SetAlpha(1f);
        _buttonCanvasGroup.alpha = 1f;
        _mainButton.interactable = true;
        _skinterator = null;
        popupView.SetBackButtonActive(true);
    }

    /// <summary>
    /// Resets the rarity tint so the next popup's text starts white.
    /// </summary>
    public override void OnClose()
    {
        _contentTextUI.color = Color.white;
    }
}
