/*
 * Displays one shop entry and reports clicks. SetData stores the item data and a click callback,
 * then fills the sprite, price and content text, and sets the image layout by item type. OnClick
 * later passes that stored data back to the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TORDATRA.TelbetorStarterKit.InApp;
using TORDATRA.TelbetorStarterKit;
using System;

public class SGShopItemView : MonoBehaviour
{
    [SerializeField] private Image thisItemImage;
    [SerializeField] private RectTransform _imageRectTransform;
    [SerializeField] private Text thisItemPriceText;
    [SerializeField] private GameObject _currencyRewardGameObject;
    [SerializeField] private Text thisItemContent;
    [SerializeField] private Image filterAlreadyBought;
    [SerializeField] private Image backgroundItem;

    private Action<ProductDesc, SGShopItemView> _todoWhenClick;
    public ProductDesc _thisItem;

    private Action<ShopItemData> _onClicked;
    private ShopItemData _data;

    /// <summary>
    /// Does nothing until SetData has supplied a callback.
    /// </summary>
    public void OnClick()
    {
        if (_onClicked != null)
            _onClicked(_data);
    }

    public void SetData(ShopItemData data, Action<ShopItemData> onClicked, Sprite backgroundImage)
    {
        _data = data;
        _onClicked = onClicked;

        backgroundItem.sprite = backgroundImage;

        string priceText = "";
        // Ad items show "FREE", use the sprite override from the data, and show the rewarded-video
        // currency amount. Every other type reads its sprite and price from the shop manager entry
        // for the item id.
        if (data.type == ShopItemType.Ad)
        {
            priceText = "FREE";
            thisItemImage.sprite = data.spriteOverride;
            thisItemContent.text = AdsManager.instance.rewardedVideoCurrency.ToString();
        }
        else
        {
            var shopItem = ShopManager.instance.GetItem(data.shopItemId);
            thisItemImage.sprite = shopItem.sprite;
            priceText = shopItem.GetPriceString();

            // The content text is set only for currency items. Other purchasable types keep
            // whatever text the view already had.
            if (data.type == ShopItemType.Currency)
            {
                var item = shopItem as CurrencyItem;
                thisItemContent.text = item.amount.ToString();
            }
        }

        // Ad items hide the currency-reward object and move the image's top edge to -20 instead of
        // -90, so the image gets 70 units more height.
        if (data.type == ShopItemType.Ad)
        {
            _currencyRewardGameObject.SetActive(false);
            _imageRectTransform.offsetMax = new Vector2(_imageRectTransform.offsetMax.x, -20);
        }
        else
        {
            _currencyRewardGameObject.SetActive(true);
            _imageRectTransform.offsetMax = new Vector2(_imageRectTransform.offsetMax.x, -90);
        }

        thisItemPriceText.text = priceText;
        filterAlreadyBought.gameObject.SetActive(false);
    }
}
