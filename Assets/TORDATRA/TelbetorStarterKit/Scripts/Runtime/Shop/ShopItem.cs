/*
 * Base asset for shop entries: each subclass says whether it is consumable, non-consumable or a
 * subscription and what OnBought grants, while this class runs the purchase through IapManager and
 * builds the price label. Buy forwards iapId to the store and runs OnBought only on a successful
 * result, before the caller's callback gets that result.
 */
using TORDATRA.TelbetorStarterKit;
using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	using InApp;

	public abstract class ShopItem : ScriptableObject
	{
		public string shopId;
		public string iapId;
		[Tooltip("Default price to display (in $) if the store cannot be reached.")]
		public float defaultPriceValue;

		public Sprite sprite;

		protected abstract void OnBought();
		public abstract ShopItemType GetItemType();

		public virtual bool Buy(Action<bool> callback = null, bool showIapPopup = true)
		{
			return IapManager.instance.Buy(iapId, (bool result, string id, string error) =>
			{
				if (result)
				{
					OnBought();
				}

				if (callback != null)
				{
					callback(result);
				}
			}, showIapPopup);
		}

		/// <summary>
		/// Only non-consumables are granted again on restore; subscription state is refreshed
		/// separately through OnCheckSubscription.
		/// </summary>
		public virtual void Restore()
		{
			if (GetItemType() == ShopItemType.NonConsumable)
			{
				OnBought();
			}
		}

		public virtual void OnCheckSubscription(bool isValid)
		{
		}
		public string GetDefaultPrice()
		{
			// Uses US culture whatever the device locale, so 1.99 becomes "$1.99".
			return defaultPriceValue.ToString("C", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
		}
		public string GetPriceString()
		{
			Sdkbox.Product product;
			string price = null;
			if (IapManager.instance.TryGetProduct(iapId, out product))
			{
				price = product.price;
			}

			// Falls back to the default price when the product isn't loaded or its store price
			// string is empty.
			return string.IsNullOrEmpty(price) ? GetDefaultPrice() : price;
		}
	}
}
