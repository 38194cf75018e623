/*
 * Shop popup built from _itemsData. Initialization instantiates one view per entry, and each show
 * binds every view to its data. A click either plays a rewarded video or buys the matching kit
 * shop item, and a successful coin gain raises onCoinsBought with the amount.
 */
using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SGShopPopup : Popup
{
    public static event Action<int> onCoinsBought;

    [SerializeField] private LocalizationKey _titleTextId;
    [SerializeField] private ShopItemsContainer _container;
    [SerializeField] private SGShopItemView _itemPrefab;
    [SerializeField] private Sprite _itemBackground;
    [SerializeField] private ShopItemData[] _itemsData;

    protected override void OnInitialize()
    {
        foreach (ShopItemData data in _itemsData)
        {
            _container.items.Add(Instantiate(_itemPrefab, _container.containerItems));
        }
    }

    protected override void OnShow()
    {
        SetUIElementsActive(true, false, true, false);
        _titleTextUI.text = LocalizationManager.instance.GetLocalizedString(_titleTextId);
        _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.LKEY_OK);

        for (int i = 0; i < _itemsData.Length; i++)
        {
            // Views and data share indices; this relies on OnInitialize having added one view per
            // entry, in order.
            _container.items[i].SetData(_itemsData[i], OnItemClicked, _itemBackground);
        }
    }

    private void OnItemClicked(ShopItemData data)
    {
        if (data.type == ShopItemType.Ad)
        {
            // Ad entries skip the shop lookup; the coin amount comes from AdsManager.
            AdsManager.instance.ShowCurrencyRewardedVideo(success =>
            {
                if (success)
                    onCoinsBought?.Invoke(AdsManager.instance.rewardedVideoCurrency);
            });
            return;
        }

        ShopItem item = ShopManager.instance.GetItem(data.shopItemId);
        item.Buy(result =>
        {
            // Only currency items report coins; other successful purchases raise nothing.
            if (result && item is CurrencyItem)
                onCoinsBought?.Invoke(((CurrencyItem)item).amount);
        });
    }
}
