// Stand-in for the SDKBOX IAP plugin: no store and no billing here; products come from the component's product lists, a purchase answers unpaid (cancelled) unless a test calls IAP.AnswerPaidForTests(true)
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;

namespace Sdkbox
{
	[Serializable]
	public struct Product
	{
		public enum Type { CONSUMABLE, NON_CONSUMABLE }

		public string name;
		public string id;
		public Type type;
		public float priceValue;
		public string price;
		public string currencyCode;
		public string receiptCipheredPayload;
		public string receipt;
	}

	[Serializable]
	public class ProductDescription
	{
		public string name;
		public string id;
		public bool consumable = true;
		public float priceValue; // stand-in only: the price the store would quote, in USD
	}

	public class IAP : MonoBehaviour
	{
		[Serializable] public class InitializedEvent : UnityEvent<bool> { }
		[Serializable] public class ProductEvent : UnityEvent<Product> { }
		[Serializable] public class ProductStringEvent : UnityEvent<Product, string> { }
		[Serializable] public class BoolStringEvent : UnityEvent<bool, string> { }
		[Serializable] public class ProductsEvent : UnityEvent<Product[]> { }
		[Serializable] public class StringEvent : UnityEvent<string> { }

		[Serializable]
		public class Callbacks
		{
			public InitializedEvent onInitialized = new InitializedEvent();
			public ProductEvent onSuccess = new ProductEvent();
			public ProductStringEvent onFailure = new ProductStringEvent();
			public ProductEvent onCanceled = new ProductEvent();
			public ProductEvent onRestored = new ProductEvent();
			public ProductsEvent onProductRequestSuccess = new ProductsEvent();
			public StringEvent onProductRequestFailure = new StringEvent();
			public BoolStringEvent onRestoreComplete = new BoolStringEvent();
		}

		const string UNPAID = "unpaid: no billing on this machine";

		static bool _answerPaid;
		static readonly HashSet<string> _paidNonConsumables = new HashSet<string>();

		public List<ProductDescription> iOSProducts = new List<ProductDescription>();
		public List<ProductDescription> androidProducts = new List<ProductDescription>();
		public Callbacks callbacks = new Callbacks();

		// Only a test's own call may make the store answer paid; never set by the game, the example or any setting.
		public static void AnswerPaidForTests(bool paid) { _answerPaid = paid; }

		void Start()
		{
			callbacks.onInitialized.Invoke(true);
			getProducts();
		}

		Product[] Products()
		{
			var descriptions = Application.platform == RuntimePlatform.IPhonePlayer ? iOSProducts : androidProducts;
			var products = new Product[descriptions.Count];
			for (int i = 0; i < products.Length; i++)
			{
				var d = descriptions[i];
				// The price is always in dollars, e.g. a priceValue of 0.99 gives "$0.99", where a
				// real store quotes the player's own currency.
				products[i] = new Product
				{
					name = d.name,
					id = d.id,
					type = d.consumable ? Product.Type.CONSUMABLE : Product.Type.NON_CONSUMABLE,
					priceValue = d.priceValue,
					price = "$" + d.priceValue.ToString("0.00", CultureInfo.InvariantCulture),
					currencyCode = "USD",
					receipt = string.Empty,
					receiptCipheredPayload = string.Empty
				};
			}
			return products;
		}

		public void getProducts()
		{
			callbacks.onProductRequestSuccess.Invoke(Products());
		}

		public void purchase(string name)
		{
			foreach (var product in Products())
			{
				if (product.name != name)
					continue;
				if (!_answerPaid)
				{
					Debug.Log("[IAP stand-in] purchase of '" + name + "' " + UNPAID);
					callbacks.onCanceled.Invoke(product);
					return;
				}
				if (product.type == Product.Type.NON_CONSUMABLE)
					_paidNonConsumables.Add(name);
				callbacks.onSuccess.Invoke(product);
				return;
			}
			// An unknown name fails with a product that carries only that name, all other fields
			// left at their defaults.
			callbacks.onFailure.Invoke(new Product { name = name }, "unknown product '" + name + "'");
		}

		/// <summary>
		/// Only non-consumables bought while this process runs come back, since the paid set is a
		/// static in memory, unlike a real store that restores from the player's account.
		/// </summary>
		public void restore()
		{
			foreach (var product in Products())
			{
				if (_paidNonConsumables.Contains(product.name))
					callbacks.onRestored.Invoke(product);
			}
			callbacks.onRestoreComplete.Invoke(true, string.Empty);
		}
	}
}
