/*
 * Sells in-app products through the Appcoins purchasing library and turns completed purchases into
 * rewards. On Awake it registers a consumable SKU for each coin, ticket and time deal in the
 * economy data, plus a second prefixed SKU for each one-time coin or ticket deal, and then starts
 * the purchaser. When initialization succeeds it reads back a price string for each of those SKUs
 * and stores it through InfoController. Purchases go out through BuyConsumable and come back
 * asynchronously in OnPurchaseSuccess, which hands the SKU to the first PlayerController purchase
 * handler that accepts it.
 */
using Appcoins.Purchasing;
using UnityEngine;


public class PurchaseController : Singleton<PurchaseController>
{
    [SerializeField]
    private AppcoinsPurchasing _appcoins;
    private Purchaser _purchaser;
    /// <summary>
    /// Prepended to a deal's product id to form the separate SKU for its one-time offer; for
    /// example, "coins100" becomes "onetime.coins100".
    /// </summary>
    public const string ONE_TIME_PREFIX = "onetime.";

    protected PurchaseController()
    {

    }

    private void Awake()
    {
        InitializePurchasing();
    }

    public void InitializePurchasing()
    {
        _purchaser = Purchaser.Create();

        // Listeners are attached before the purchaser is initialized, so they are already in place
        // when initialization starts.
        _purchaser.onInitializeSuccess.AddListener(OnInitializeSuccess);
        _purchaser.onPurchaseSuccess.AddListener(OnPurchaseSuccess);

        foreach (Deal d in Singleton<InfoController>.Instance.EconomyInfo.coinDeals)
        {
            _purchaser.AddProduct(d.productid, AppcoinsProductType.CONSUMABLE);
            if (d.onetime)
            {
                _purchaser.AddProduct(ONE_TIME_PREFIX + d.productid, AppcoinsProductType.CONSUMABLE);
            }
        }

        foreach (Deal d in Singleton<InfoController>.Instance.EconomyInfo.ticketDeals)
        {
            _purchaser.AddProduct(d.productid, AppcoinsProductType.CONSUMABLE);
            if (d.onetime)
            {
                _purchaser.AddProduct(ONE_TIME_PREFIX + d.productid, AppcoinsProductType.CONSUMABLE);
            }
        }

        // Time deals have no one-time variant, so only their base id is registered.
        foreach (TimeDeal d in Singleton<InfoController>.Instance.EconomyInfo.TimeDeals)
        {
            _purchaser.AddProduct(d.productid, AppcoinsProductType.CONSUMABLE);
        }

        // Runs only after every product has been added, and OnInitializeSuccess later queries
        // prices for exactly this set of SKUs.
        _purchaser.InitializePurchasing();
    }

    public string GetDummy()
    {
        return "Dummy";
    }
    private void OnInitializeSuccess()
    {
        Debug.Log("OnInitializeSuccess: PASS");

        // Update prices
        foreach (Deal d in Singleton<InfoController>.Instance.EconomyInfo.coinDeals)
        {
            // Prices are queried for the same SKUs registered in InitializePurchasing, including
            // the prefixed one-time SKU when the deal is flagged onetime.
            string priceString = _purchaser.GetAPPCPriceStringForSKU(d.productid);
            Singleton<InfoController>.Instance.UpdateInappDeal(d.productid, priceString);

            if (d.onetime)
            {
                priceString = _purchaser.GetAPPCPriceStringForSKU(ONE_TIME_PREFIX + d.productid);
                Singleton<InfoController>.Instance.UpdateInappDeal(ONE_TIME_PREFIX + d.productid, priceString);
            }
        }

        foreach (Deal d in Singleton<InfoController>.Instance.EconomyInfo.ticketDeals)
        {
            string priceString = _purchaser.GetAPPCPriceStringForSKU(d.productid);
            Singleton<InfoController>.Instance.UpdateInappDeal(d.productid, priceString);

            if (d.onetime)
            {
                priceString = _purchaser.GetAPPCPriceStringForSKU(ONE_TIME_PREFIX + d.productid);
                Singleton<InfoController>.Instance.UpdateInappDeal(ONE_TIME_PREFIX + d.productid, priceString);
            }
        }

        foreach (TimeDeal d in Singleton<InfoController>.Instance.EconomyInfo.TimeDeals)
        {
            string priceString = _purchaser.GetAPPCPriceStringForSKU(d.productid);
            Singleton<InfoController>.Instance.UpdateInappDeal(d.productid, priceString);
        }
    }

    /// <summary>
    /// The onetime flag selects the prefixed SKU registered for a deal's one-time offer instead of
    /// its base SKU, and nothing is credited here.
    /// </summary>
    public void BuyConsumable(string productid, bool onetime)
    {
        // Buy the consumable product using its general identifier. Expect a response
        // through OnPurchaseSuccess
        if (onetime)
        {
            _purchaser.BuyProductID(ONE_TIME_PREFIX + productid);
        }
        else
        {
            _purchaser.BuyProductID(productid);
        }
    }

    private void OnPurchaseSuccess(AppcoinsProduct product)
    {
        Debug.Log("On purchase success called with product: \n" +
          "skuID: " + product.skuID + " \n" +
          "type: " + product.productType);

        // The handlers below are tried in order, and the first that returns true claims the
        // purchase; each receives the same fixed currency and price values whatever the product.
        string skuId = product.skuID;

        // Testing...
        string currency = "USD";
        decimal price = decimal.One;

        // If Coins Deal
        if (Singleton<PlayerController>.Instance.BuyCoins(skuId, currency, price))
        {
            Debug.Log(string.Format("ProcessPurchase Coins: PASS. Product: '{0}'", skuId));
        }
        // If Tickets Deal
        else if (Singleton<PlayerController>.Instance.BuyTickets(skuId, currency, price, false))
        {
            Debug.Log(string.Format("ProcessPurchase Tickets: PASS. Product: '{0}'", skuId));
        }
        else if (skuId.StartsWith(ONE_TIME_PREFIX) &&
               Singleton<PlayerController>.Instance.BuyTickets(skuId.Substring(ONE_TIME_PREFIX.Length),
                                                                currency,
                                                                price,
                                                                true))
        {
            // Reached only when the SKU carries ONE_TIME_PREFIX and the ticket handler accepts the
            // id with the prefix removed and the one-time flag set; for example, "onetime.t50" is
            // checked as "t50". The coins and limited-time checks receive the full SKU.
            Debug.Log(string.Format("ProcessPurchase Tickets One Time: PASS. Product: '{0}'", skuId));
        }
        else if (Singleton<PlayerController>.Instance.BuyLimitedTimeDeal(skuId, currency, price))
        {
            Debug.Log(string.Format("ProcessPurchase Limited Time Deal: PASS. Product: '{0}'", skuId));
        }
        else
        {
            // No handler accepted the SKU, so nothing is credited and only a log line is written.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", skuId));
        }
    }
}
