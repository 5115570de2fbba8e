// Stand-in for the OpenIAB billing plugin: the store answers unpaid (no prices, nothing bought); only a test completes a purchase.
using System;
using System.Collections.Generic;

namespace OnePF
{
	public class OpenIAB
	{
		public static void mapSku(string sku, string storeName, string storeSku)
		{
		}

		public static void init(Options options)
		{
			// Always reports billing supported and ignores the options.
			OpenIABEventManager.billingSupportedEvent?.Invoke();
		}

		public static void queryInventory(string[] skus)
		{
			OpenIABEventManager.queryInventorySucceededEvent?.Invoke(new Inventory());
		}

		/// <summary>
		/// Does nothing here: a purchase completes only through TestCompletePurchase.
		/// </summary>
		public static void purchaseProduct(string sku, string developerPayload)
		{
		}

		public static void consumeProduct(Purchase purchase)
		{
		}

		public static void unbindService()
		{
		}

		// Test-only: the store completes a purchase of sku.
		public static void TestCompletePurchase(string sku)
		{
			OpenIABEventManager.purchaseSucceededEvent?.Invoke(new Purchase { Sku = sku, PurchaseState = 0 });
		}
	}

	public class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
		public const string STORE_AMAZON = "com.amazon.apps";
	}

	public class OpenIAB_iOS
	{
		public const string STORE = "appstore";
	}

	public enum OptionsVerifyMode { VERIFY_ONLY_KNOWN }

	public class Options
	{
		public bool checkInventory;
		public OptionsVerifyMode verifyMode;
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
	}

	public class OpenIABEventManager
	{
		public static Action billingSupportedEvent;
		public static Action<Inventory> queryInventorySucceededEvent;
		public static Action<Purchase> purchaseSucceededEvent;
	}

	public class Inventory
	{
		public List<SkuDetails> GetAllAvailableSkus()
		{
			return new List<SkuDetails>();
		}

		public List<Purchase> GetAllPurchases()
		{
			return new List<Purchase>();
		}
	}

	public class SkuDetails
	{
		public string Sku { get; set; }
		public string Price { get; set; }
	}

	public class Purchase
	{
		public string Sku { get; set; }
		public int PurchaseState { get; set; }
	}
}
