/*
 * Inventory card for a gun sold in the shop. InitItem stores the item, shows the gun sprite and
 * price, and binds the buy button and the IAP products-loaded event, removing each first so that a
 * repeated init does not bind them twice. The price text refreshes when products load, and
 * clicking a locked gun opens the test popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;
using TORDATRA.TelbetorStarterKit.InApp;

// Inventory card of a gun sold in the shop (premium or VIP)
public class SGPremiumItemView : SkinItemView
{
    [SerializeField] private Image _gunImage;
    [SerializeField] private Text _priceText;
    [SerializeField] private Button _buyButton;

    private SkinItem _item;

    public void Init(SGVipItem item, bool b)
    {
        // The flag picks skin when true and skin2 when false.
        InitItem(item, b ? item.skin : item.skin2);
    }

    public void Init(SkinItem item)
    {
        InitItem(item, item.skin);
    }

    private void InitItem(SkinItem item, SkinData skin)
    {
        _item = item;
        Init(skin);

        _gunImage.sprite = ((SGSkinData)skin).sprite;
        _priceText.text = item.GetPriceString();
        _buyButton.onClick.RemoveListener(OnBuy);
        _buyButton.onClick.AddListener(OnBuy);
        // Also unsubscribed in OnDestroy.
        IapManager.instance.onProductsLoaded -= OnProductsLoaded;
        IapManager.instance.onProductsLoaded += OnProductsLoaded;
    }

    private void OnDestroy()
    {
        IapManager.instance.onProductsLoaded -= OnProductsLoaded;
    }

    // The store's price, once it answers
    private void OnProductsLoaded()
    {
        _priceText.text = _item.GetPriceString();
    }

    // A locked gun is tried in the test popup
    protected override void OnClick()
    {
        base.OnClick();

        if (!data.isUnlocked)
        {
            PopupView.ShowPopup<SGPremiumSkinTestPopup>();
        }
    }

    private void OnBuy()
    {
        _item.Buy();
    }
}
