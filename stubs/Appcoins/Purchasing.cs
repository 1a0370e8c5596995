// Stand-in for the AppCoins billing plug-in (Appcoins.Purchasing): no store is reached and nothing is ever paid here.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// The test control below is reachable from the tests' assembly alone, never from the start.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace Appcoins.Purchasing
{
	public enum AppcoinsProductType { CONSUMABLE }

	public class AppcoinsProduct
	{
		public string skuID;
		public AppcoinsProductType productType;
	}

	// The plug-in's scene component; the game only keeps a serialized reference to it.
	public class AppcoinsPurchasing : MonoBehaviour
	{
	}

	public class Purchaser
	{
		public UnityEvent onInitializeSuccess = new UnityEvent();
		public UnityEvent<AppcoinsProduct> onPurchaseSuccess = new UnityEvent<AppcoinsProduct>();

		readonly Dictionary<string, AppcoinsProduct> products = new Dictionary<string, AppcoinsProduct>();

		// The purchase waiting for a payment that only a test can make.
		static Purchaser pendingPurchaser;
		static AppcoinsProduct pendingProduct;

		public static Purchaser Create()
		{
			return new Purchaser();
		}

		public void AddProduct(string skuID, AppcoinsProductType type)
		{
			products[skuID] = new AppcoinsProduct { skuID = skuID, productType = type };
		}

		// The store cannot be reached, so initialisation never succeeds and the config's prices stay.
		public void InitializePurchasing()
		{
			Debug.Log("Appcoins: " + products.Count + " products registered; no store reachable, no prices");
		}

		// No store price is known for any product.
		public string GetAPPCPriceStringForSKU(string skuID)
		{
			return null;
		}

		// Starts a purchase that stays pending: nothing here pays for it.
		public void BuyProductID(string skuID)
		{
			if (!products.TryGetValue(skuID, out AppcoinsProduct product))
			{
				Debug.Log("Appcoins: unknown product " + skuID);
				return;
			}
			if (pendingProduct != null) Debug.Log("Appcoins: purchase of " + pendingProduct.skuID + " abandoned");
			pendingPurchaser = this;
			pendingProduct = product;
			Debug.Log("Appcoins: purchase of " + skuID + " waiting for payment");
		}

		// For tests only: pays the pending purchase, so its listeners get onPurchaseSuccess. False when none is pending.
		internal static bool CompletePendingPurchaseForTest()
		{
			if (pendingProduct == null) return false;
			Purchaser purchaser = pendingPurchaser;
			AppcoinsProduct product = pendingProduct;
			pendingPurchaser = null;
			pendingProduct = null;
			purchaser.onPurchaseSuccess.Invoke(product);
			return true;
		}
	}
}
