// Stand-in for the Prime31 Google in-app billing plug-in (GoogleIAB, GoogleIABManager,
// GooglePurchase, GoogleSkuInfo): the store is there but answers unpaid. It knows no products,
// and a purchase fails unless a test's own call to GoogleIAB.GrantNextPurchase() pays for it.
// Results are raised at once, through the GoogleIABManager events.
using System;
using System.Collections.Generic;

public class GooglePurchase
{
    public enum GooglePurchaseState { Purchased, Canceled, Refunded }

    public string packageName;
    public string orderId;
    public string productId;
    public string developerPayload;
    public string type;
    public long purchaseTime;
    public GooglePurchaseState purchaseState;
    public string purchaseToken;
    public string signature;
    public string originalJson;

    public override string ToString()
    {
        return string.Format("<GooglePurchase> packageName: {0}, orderId: {1}, productId: {2}, developerPayload: {3}, purchaseToken: {4}, purchaseState: {5}",
            packageName, orderId, productId, developerPayload, purchaseToken, purchaseState);
    }
}

public class GoogleSkuInfo
{
    public string title;
    public string price;
    public string type;
    public string description;
    public string productId;
    public string priceCurrencyCode;
    public long priceAmountMicros;
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
    internal static void QueryInventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(p, s); }
    internal static void QueryInventoryFailed(string e) { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(e); }
    internal static void AwaitingVerification(string data, string signature) { if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(data, signature); }
    internal static void PurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
    internal static void PurchaseFailed(string e, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(e, response); }
    internal static void ConsumeSucceeded(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
    internal static void ConsumeFailed(string e) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(e); }
}

public static class GoogleIAB
{
    private static bool _bound;
    private static int _granted;
    private static int _orders;
    // Paid purchases not consumed yet, by product id.
    private static readonly Dictionary<string, GooglePurchase> _owned = new Dictionary<string, GooglePurchase>();

    /// <summary>
    /// For tests only: the next purchaseProduct call is paid and succeeds. Without this call no
    /// purchase ever succeeds.
    /// </summary>
    public static void GrantNextPurchase()
    {
        _granted++;
    }

    public static void init(string publicKey)
    {
        _bound = true;
        GoogleIABManager.BillingSupported();
    }

    public static void unbindService()
    {
        _bound = false;
    }

    public static bool areSubscriptionsSupported()
    {
        return _bound;
    }

    /// <summary>Answers with the owned, unconsumed purchases; the store lists no products.</summary>
    public static void queryInventory(string[] skus)
    {
        if (!_bound)
        {
            GoogleIABManager.QueryInventoryFailed("billing service not bound");
            return;
        }
        GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(_owned.Values), new List<GoogleSkuInfo>());
    }

    public static void purchaseProduct(string sku, string developerPayload)
    {
        if (!_bound || _granted == 0)
        {
            // Response 1: the user did not pay.
            GoogleIABManager.PurchaseFailed("purchase not paid: " + sku, 1);
            return;
        }
        if (_owned.ContainsKey(sku))
        {
            GoogleIABManager.PurchaseFailed("item already owned: " + sku, 7);
            return;
        }
        _granted--;
        _orders++;
        var p = new GooglePurchase
        {
            packageName = "local.package",
            orderId = "LOCAL." + _orders.ToString("D4"),
            productId = sku,
            developerPayload = developerPayload,
            type = "inapp",
            purchaseTime = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds() + _orders * 1000L,
            purchaseState = GooglePurchase.GooglePurchaseState.Purchased,
            purchaseToken = "token." + _orders,
            signature = string.Empty,
        };
        p.originalJson = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, object>
        {
            { "orderId", p.orderId }, { "packageName", p.packageName }, { "productId", p.productId },
            { "purchaseTime", p.purchaseTime }, { "purchaseState", 0 }, { "developerPayload", p.developerPayload },
            { "purchaseToken", p.purchaseToken },
        });
        _owned[sku] = p;
        GoogleIABManager.AwaitingVerification(p.originalJson, p.signature);
        GoogleIABManager.PurchaseSucceeded(p);
    }

    public static void consumeProduct(string sku)
    {
        GooglePurchase p;
        if (sku == null || !_owned.TryGetValue(sku, out p))
        {
            GoogleIABManager.ConsumeFailed("item not owned: " + sku);
            return;
        }
        _owned.Remove(sku);
        GoogleIABManager.ConsumeSucceeded(p);
    }
}

namespace Prime31
{
    public static class Utils
    {
        /// <summary>Prints the object (each item of a list) to the log.</summary>
        public static void logObject(object obj)
        {
            var list = obj as System.Collections.IEnumerable;
            if (list == null || obj is string)
            {
                UnityEngine.Debug.Log(obj);
                return;
            }
            foreach (object o in list)
                UnityEngine.Debug.Log(o);
        }
    }
}
