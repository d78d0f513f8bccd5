// Stands in for the OpenIAB billing plug-in (OnePF): the store is always there and answers the SKUs asked for,
// with no owned purchases; every purchase fails as unpaid, except the one right after a test's own call to
// OpenIAB.TestMarkNextPurchasePaid(). Answers come on the next frame through OpenIABEventManager.
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public enum OptionsVerifyMode
	{
		VERIFY_SKIP
	}

	public enum SearchStrategy
	{
		INSTALLER_THEN_BEST_FIT
	}

	public class Options
	{
		public int checkInventoryTimeoutMs;
		public int discoveryTimeoutMs;
		public bool checkInventory;
		public string[] availableStoreNames;
		public string[] prefferedStoreNames;
		public OptionsVerifyMode verifyMode;
		public SearchStrategy storeSearchStrategy;
		public Dictionary<string, string> storeKeys;
	}

	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
	}

	public class SkuDetails
	{
		public string Sku { get; internal set; }
		public string Title { get; internal set; }
		public string PriceValue { get; internal set; }
		public string CurrencyCode { get; internal set; }
	}

	public class Purchase
	{
		public string Sku { get; internal set; }
	}

	public class Inventory
	{
		private readonly List<SkuDetails> mSkus = new List<SkuDetails>();

		internal Inventory(string[] skus)
		{
			foreach (string sku in skus)
			{
				mSkus.Add(new SkuDetails { Sku = sku, Title = sku, PriceValue = "0.99", CurrencyCode = "USD" });
			}
		}

		public List<SkuDetails> GetAllAvailableSkus()
		{
			return new List<SkuDetails>(mSkus);
		}

		public List<Purchase> GetAllPurchases()
		{
			return new List<Purchase>();
		}
	}

	public static class OpenIAB
	{
		private static bool sNextPurchasePaid;
		private static readonly HashSet<Purchase> sPaid = new HashSet<Purchase>();

		// For tests only: the next purchaseProduct succeeds as paid. Nothing in the game calls this.
		public static void TestMarkNextPurchasePaid()
		{
			sNextPurchasePaid = true;
		}

		public static void mapSku(string sku, string storeName, string storeSku)
		{
		}

		public static void init(Options options)
		{
			OpenIABEventManager.Post(() => OpenIABEventManager.RaiseBillingSupported());
		}

		public static void queryInventory(string[] skus)
		{
			Inventory inventory = new Inventory(skus);
			OpenIABEventManager.Post(() => OpenIABEventManager.RaiseQueryInventorySucceeded(inventory));
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			if (sNextPurchasePaid)
			{
				sNextPurchasePaid = false;
				Purchase purchase = new Purchase { Sku = sku };
				sPaid.Add(purchase);
				Debug.Log("OpenIAB: purchase of " + sku + " paid (test)");
				OpenIABEventManager.Post(() => OpenIABEventManager.RaisePurchaseSucceeded(purchase));
				return;
			}
			Debug.Log("OpenIAB: purchase of " + sku + " not paid");
			OpenIABEventManager.Post(() => OpenIABEventManager.RaisePurchaseFailed(6, "Purchase of " + sku + " was not paid"));
		}

		public static void consumeProduct(Purchase purchase)
		{
			if (purchase != null && sPaid.Remove(purchase))
			{
				OpenIABEventManager.Post(() => OpenIABEventManager.RaiseConsumePurchaseSucceeded(purchase));
				return;
			}
			OpenIABEventManager.Post(() => OpenIABEventManager.RaiseConsumePurchaseFailed("No paid purchase to consume"));
		}
	}
}
