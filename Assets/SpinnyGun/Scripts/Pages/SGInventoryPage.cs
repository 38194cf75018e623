/*
 * Builds and runs the gun-skin inventory screen. Skins from each pool are grouped into rarity
 * containers, and premium shop items go into their own container. Selecting a skin previews it on
 * the Gun found on the Player object and fills in the name, ammo and fire-rate texts. The last
 * unlocked selection is kept and reapplied whenever the page hides, gains focus or the app quits,
 * so a locked skin never stays active. A bump animation on the reward button follows the gacha
 * state, and it is refreshed on focus and on currency and skin-unlock events.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Serialization;
using TORDATRA.TelbetorStarterKit;


public sealed class SGInventoryPage : InventoryPage
{
    /// <summary>
    /// Pairs a skin pool and a rarity with the transform that receives their item views. The
    /// parent's own parent must contain a LocalizedText, which is tinted with the rarity colour.
    /// </summary>
    [System.Serializable]
    public struct SkinContainer
    {
        public string        poolName;
        public SkinRarity    rarity;
        public Transform     parent;
    }

    [SerializeField] private SkinContainer[] _containers;
    [SerializeField] private SkinContainer   _premiumContainer;
    /// <summary>
    /// Prefab instantiated once for each premium shop id, or twice when the shop item is an
    /// SGVipItem.
    /// </summary>
    [SerializeField] private SGPremiumItemView _premiumItemView;

    [SerializeField] private GameObject           _gunDescription;
    [SerializeField] private Text                 _weaponName;
    [SerializeField] private Text                 _ammoCount;
    [FormerlySerializedAs("_powerAmount")]
    [SerializeField] private Text                 _fireRate;
    [SerializeField] private GameObject           _infinityAmmoText;
    [SerializeField] private string[]             _premiumGunShopIds;

    /// <summary>
    /// Pool name passed to CanRollGacha and GetLockedSkinsCount when deciding whether the reward
    /// button should beat.
    /// </summary>
    private const string _gunGatchaPoolName = "Default";

    private Canvas _canvas;

    private Gun _player;
    /// <summary>
    /// Last view whose skin was unlocked when selected. OnHide, OnFocused and OnApplicationQuit
    /// reapply its skin, which undoes any preview of a locked skin.
    /// </summary>
    private SkinItemView _previousSelectedItem;
    private SkinItemView _selectedItem;
    /// <summary>
    /// Stays true until OnInitialize finishes. While it is true, OnSkinSelected swaps a locked item
    /// for the previous unlocked one.
    /// </summary>
    private bool _initializing = true;

    [SerializeField]
    private Animator _rewardedButtonBumpAnimator;

    /// <summary>
    /// Resolves the active skin's view and makes it both the selected and the restore target, then
    /// turns _initializing off. Every event subscription made here is removed again in OnDestroy.
    /// </summary>
    protected override void OnInitialize()
    {
        base.OnInitialize();

        // An object tagged Player with a Gun component must exist when the page initializes.
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>();

        _previousSelectedItem = InitPreviousSelectedItem();
        _selectedItem = _previousSelectedItem;
        SkinManager.instance.SetSelectedSkin(_selectedItem.data);
        _initializing = false;

        MainProcess.onModeChanged += MainProcess_onModeChanged;
        StatsManager.onCurrencyChanged += UpdateRewardButtonAnimator;
        SkinManager.onSkinUnlocked += UpdateRewardButtonAnimator;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();

        MainProcess.onModeChanged -= MainProcess_onModeChanged;
        StatsManager.onCurrencyChanged -= UpdateRewardButtonAnimator;
        SkinManager.onSkinUnlocked -= UpdateRewardButtonAnimator;
    }
    protected override void Start()
    {
    }
    private void OnApplicationQuit()
    {
        // WARNING : security in case of active skin is an item that has been removed (aka unlocked, but not anymore, aka unreachable)
        SkinManager.instance.SetSelectedSkin(_previousSelectedItem.data);
    }
    /* Return the item designated by the block selection pint the active skin */
    private SkinItemView InitPreviousSelectedItem()
    {
        // Searches the page's child item views for the active skin and falls back to the first
        // default skin when the active one is locked. Views are matched by data equality, and the
        // method returns null when no child holds the skin.
        var activeSkin = SkinManager.instance.GetSelectedSkin(_category);
        if (activeSkin.isUnlocked == false)
        {
            if (SkinManager.instance.GetDefaultSkins().Length<1) { Debug.LogError("Error : no default skins defined."); }
            activeSkin = SkinManager.instance.GetDefaultSkins()[0];
        }

        foreach (var item in GetComponentsInChildren<SkinItemView>())
        {
            if (item.data == activeSkin)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Switching from mode 1 to mode 2 opens the page on this tab. Leaving mode 2 stops the player
    /// from firing.
    /// </summary>
    private void MainProcess_onModeChanged(Mode newMode, Mode previousMode)
    {
        if (newMode.id == 2 && previousMode.id == 1)
        {
            // Modified to open the current page if page closed on new opening
            this.pageView.SetPageOnNextOpen(id);
            pageView.Open();
        }
        else if (previousMode.id == 2 && _player)
        {
            _player.StopFiring(); 
        }
    }

    /// <summary>
    /// For each container, takes the pool's skins in ascending order and creates one view per skin
    /// of that rarity. Skins that are not IRarityClassifiable go into every container that reads
    /// their pool.
    /// </summary>
    protected override void OnPopulateWithItems()
    {
        foreach (var container in _containers)
        {
            SkinItemView defaultButton = null;
            List<SkinData> datas = new List<SkinData>(SkinManager.instance.GetSkins(container.poolName));
            // Sorts ascending by order, so orders 3, 1, 2 become 1, 2, 3.
            datas.Sort((x, y) => { return x.order - y.order; });

            container.parent.parent.GetComponentInChildren<LocalizedText>().color = RarityManager.instance.GetRarityColor(container.rarity);

            foreach (SkinData data in datas)
            {
                if (data is IRarityClassifiable && ((IRarityClassifiable)data).GetRarity() != container.rarity) { continue; }

                SkinItemView itemScript = Instantiate(_skinItemPrefab);
                // Passing false keeps the prefab's local layout values under the new parent.
                itemScript.transform.SetParent(container.parent, false);
                // If a pool has several default skins, the last one created is the one moved
                // first.
                if (SkinManager.instance.IsDefault(data)) { defaultButton = itemScript; }
                itemScript.Init(data);
            }
            if (defaultButton != null)
            {
                defaultButton.transform.SetAsFirstSibling();
            }
        }

        _premiumContainer.parent.parent.GetComponentInChildren<LocalizedText>().color = RarityManager.instance.GetRarityColor(_premiumContainer.rarity);

        foreach (string id in _premiumGunShopIds)
        {
            var item = ShopManager.instance.GetItem<SkinItem>(id);
            // A VIP item gets two views, one initialised with true and one with false. Any other
            // item gets a single view.
            if (item as SGVipItem != null)
            {
                var itemScriptNormal = Instantiate(_premiumItemView);
                itemScriptNormal.transform.SetParent(_premiumContainer.parent, false);
                itemScriptNormal.Init((SGVipItem)item, true);

                var itemScriptRarity = Instantiate(_premiumItemView);
                itemScriptRarity.transform.SetParent(_premiumContainer.parent, false);
                itemScriptRarity.Init((SGVipItem)item, false);
            }
            else
            {
                var itemScript = Instantiate(_premiumItemView);
                itemScript.transform.SetParent(_premiumContainer.parent, false);
                itemScript.Init(item);
            }
        }
       
    }

    /// <summary>
    /// Parenting the highlight to the item's Image and zeroing its position centres it on that
    /// image. Reparenting then keeps that world position, and moving it to the first sibling draws
    /// it behind the items before the scroll view is centred on it.
    /// </summary>
    void CenterOnItem(SkinItemView item)
    {
        _itemSelection.SetParent(item.GetComponentInChildren<Image>().transform);
        _itemSelection.SetAsLastSibling();
        _itemSelection.localPosition = Vector3.zero;
        _itemSelection.SetParent(item.transform.parent);
        _itemSelection.SetAsFirstSibling();
        if (_itemSelection != null && _scrollRect != null)
        {
            base.CenterOnItem(_itemSelection);
        }

    }
    /// <summary>
    /// Reverts any locked-skin preview to the last unlocked skin when the page hides.
    /// </summary>
    protected override void OnHide()
    {
        CenterOnItem(_previousSelectedItem);
        SkinManager.instance.SetSelectedSkin(_previousSelectedItem.data);
    }
    protected override void OnFocused()
    {
        CenterOnItem(_previousSelectedItem);
        SkinManager.instance.SetSelectedSkin(_previousSelectedItem.data);

        if (_rewardedButtonBumpAnimator.isActiveAndEnabled)
        {
            // Beats only when the gacha cannot be rolled yet and the pool still has locked skins.
            _rewardedButtonBumpAnimator.SetBool("ShouldBeat",
                !SkinManager.instance.CanRollGacha(_gunGatchaPoolName)
                && SkinManager.instance.GetLockedSkinsCount(_gunGatchaPoolName) != 0
                );
        }
    }

    /// <summary>
    /// Handler for currency changes; the amount is ignored and the beat condition is simply
    /// re-evaluated.
    /// </summary>
    private void UpdateRewardButtonAnimator(int currency)
    {
        if (_rewardedButtonBumpAnimator.isActiveAndEnabled)
        {
            _rewardedButtonBumpAnimator.SetBool("ShouldBeat",
                !SkinManager.instance.CanRollGacha(_gunGatchaPoolName)
                && SkinManager.instance.GetLockedSkinsCount(_gunGatchaPoolName) != 0
                );
        }
    }
    /// <summary>
    /// Handler for skin unlocks, with the same beat condition as above. The event arguments are
    /// unused.
    /// </summary>
    private void UpdateRewardButtonAnimator(SkinData unlockedSkin, bool isGacha)
    {
        if (_rewardedButtonBumpAnimator.isActiveAndEnabled)
        {
            _rewardedButtonBumpAnimator.SetBool("ShouldBeat",
                !SkinManager.instance.CanRollGacha(_gunGatchaPoolName)
                && SkinManager.instance.GetLockedSkinsCount(_gunGatchaPoolName) != 0
                );
        }
    }

    /// <summary>
    /// Stops firing, records unlocked picks as the restore target, moves the highlight and
    /// refreshes the weapon texts and the preview.
    /// </summary>
    protected override void OnSkinSelected(SkinItemView item)
    {
        if (_player)
        {
            _player.StopFiring();
        }
        if (item.data.isUnlocked)
        {
            _previousSelectedItem = item;
        }

        // During initialization a locked item is replaced by the previous unlocked one, which is
        // resolved first if none is known yet.
        if (_initializing && !item.data.isUnlocked)
        {
            if (_previousSelectedItem == null)
            {
                _previousSelectedItem = InitPreviousSelectedItem();
            }
            item = _previousSelectedItem;
        }

        _selectedItem = item;
        item.RefreshLockStatus();

        _itemSelection.SetParent(item.GetComponentInChildren<Image>().transform);
        _itemSelection.SetAsLastSibling();
        _itemSelection.localPosition = Vector3.zero;
        _itemSelection.SetParent(item.transform.parent);
        _itemSelection.SetAsFirstSibling();

        // Every skin shown here is read as SGSkinData for its gun stats.
        var itemData = item.data as SGSkinData;
        _weaponName.text = itemData.displayName;
        // A capacity of 0 shows the infinity marker instead of a number.
        if (itemData.gunData.capacity == 0)
        {
            _ammoCount.text = "Ammo: ";
            _infinityAmmoText.SetActive(true);
        }
        else
        {
            _ammoCount.text = $"Ammo: {itemData.gunData.capacity}";
            if (_infinityAmmoText.activeSelf)
            {
                _infinityAmmoText.SetActive(false);
            }
        }

        // Stats are visible for unlocked skins and for every Black-rarity skin.
        _gunDescription.SetActive(item.data.isUnlocked || ((SGSkinData)_selectedItem.data).Rarity == SkinRarity.Black);

        // Locked skins that are not Black rarity are previewed as a black silhouette by tinting
        // all of the player's sprites.
        if ((!item.data.isUnlocked) && _player && ((SGSkinData)_selectedItem.data).Rarity != SkinRarity.Black)
        {
            var spriteRenderers = _player.GetComponentsInChildren<SpriteRenderer>();
            foreach (var spriteRenderer in spriteRenderers)
            {
                spriteRenderer.color = Color.black;
            }
        }

        // Formats to one decimal, so 3 shows as "Fire Rate: 3.0".
        _fireRate.text = $"Fire Rate: {itemData.fireRate:0.0}";
    }

    /// <summary>
    /// Test firing is allowed only for the same skins whose stats are shown.
    /// </summary>
    public void OnPointerDownGun()
    {
        if (_selectedItem.data.isUnlocked || ((SGSkinData)_selectedItem.data).Rarity == SkinRarity.Black)
        {
            _player.OverrideGunShot();
        }
    }
    public void OnPointerUpGun()
    {
        _player.StopFiring();
    }
}
