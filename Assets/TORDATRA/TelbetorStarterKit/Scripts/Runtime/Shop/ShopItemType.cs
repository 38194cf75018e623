namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Restore grants again only NonConsumable; ShopManager checks Subscription items for validity.
	/// </summary>
	public enum ShopItemType
	{
		Consumable,
		NonConsumable,
		Subscription,
		Ad,
		Currency
	}
}
