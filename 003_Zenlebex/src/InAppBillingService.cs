/*
 * Wraps the Google in-app billing plugin behind static calls and a lazily created singleton. That
 * single instance subscribes to the plugin's events once, in its private constructor. Inventory
 * queries fill a product list keyed by product ID and a purchase list keyed by order ID, and
 * report through QueryInventoryDelegate. Purchases are tracked one at a time: PurchaseProduct
 * stores the caller's transaction ID and callback until the plugin reports success or failure.
 * Then the callback runs once and the slot is cleared. Consuming a product through
 * CompletePurchase is a separate step that the caller starts after a purchase.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework.Logging;

public class InAppBillingService {
    public enum BillingErrorCode {
        None,           // success purchase
        CannotBilling,
        OnBilling,      // new purchase request before ending
        BillingFailed,  // failed purchase or consume
        Canceled,       // user cancels purchase on google play
    }



    /// <summary>
    /// 訊息轉呼叫端使用
    /// </summary>
    private class PurchaseCallback {
        /// <summary>
        /// Caller's own transaction ID, handed back unchanged in the callback so the caller can
        /// match the result.
        /// </summary>
        public ulong TransID;   //billing ID
        public Action<ulong, bool, InAppPurchaseData, BillingErrorCode> Callback;  //return all result

        /// <param name="transid">billing ID</param>
        /// <param name="callback">return all result</param>
        public PurchaseCallback(ulong transid, Action<ulong, bool, InAppPurchaseData, BillingErrorCode> callback) {
            TransID = transid;
            Callback = callback;
        }
    }



    private static InAppBillingService _instance;
    private InAppProductList _productList = new InAppProductList();
    private InAppPurchaseList _purchaseList = new InAppPurchaseList();
    /// <summary>
    /// Holds the single in-flight purchase; null means no purchase is pending, and a non-null value
    /// blocks new purchases.
    /// </summary>
    private PurchaseCallback _callback;

    /// <summary>
    /// Event handlers are attached here, so they are attached only once, when Instance first
    /// creates the object.
    /// </summary>
    private InAppBillingService() {
        GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailedEvent;
    }

    /// <summary>
    /// Both delegates start as empty lambdas so the event handlers can invoke them even when nobody
    /// has subscribed.
    /// </summary>
    public static Action<bool> BillingSupportStateDelegate = (a) => { };
    public static Action<bool> QueryInventoryDelegate = (a) => { };


    private static InAppBillingService Instance {
        get {
            if (_instance == null) {
                _instance = new InAppBillingService();
            }
            return _instance;
        }
        set {
            _instance = value;
        }
    }

    public static void StartBillingService(string key) {
        // Creating the instance here also attaches the plugin event handlers before init starts
        // the billing service.
        Instance.Init(key);
    }

    //只有在gamemanager可以stop service
    public static void StopBillingService() {
        Instance.DeInit();
    }

    public static void RequestProductData(string[] productIDs) {
		CommonLogger.Debug("product ID");
		foreach (var aa in productIDs)
			CommonLogger.Debug (aa);
        
		GoogleIAB.queryInventory(productIDs);
		
    }

    public static bool CheckCanPurchase() {
        // Purchases are refused with CannotBilling whenever the plugin reports false here.
        return GoogleIAB.areSubscriptionsSupported();
    }

    public static void PurchaseProduct(ulong transID, string productID, Action<ulong, bool, InAppPurchaseData, BillingErrorCode> callback) {
        if (!CheckCanPurchase()) {
            // The callback is run synchronously with no purchase data, and no singleton state
            // changes.
            callback(transID, false, null, BillingErrorCode.CannotBilling);
            return;
        }
        Instance.Purchase(transID, productID, callback);
    }

    public static void CompletePurchase(string productID) {
        // Consumes the purchase of this product through the plugin; the outcome arrives only as a
        // logged consume event.
        GoogleIAB.consumeProduct(productID);
    }

    public static InAppProductList GetProductList() {
        return Instance._productList;
    }

    public static InAppPurchaseList GetPurhcaseList() {
        return Instance._purchaseList;
    }

    private void Init(string key) {
        GoogleIAB.init(key);
    }

    private void DeInit() {
        GoogleIAB.unbindService();
    }

    private void Purchase(ulong transID, string productID, Action<ulong, bool, InAppPurchaseData, BillingErrorCode> callback) {
        // A second request while one is pending is answered at once with OnBilling and is never
        // sent to the plugin.
        if (_callback != null) {
            callback(transID, false, null, BillingErrorCode.OnBilling);
            return;
        }
        _callback = new PurchaseCallback(transID, callback);
        // The transaction ID is sent as the purchase's developer payload, as a decimal string.
        GoogleIAB.purchaseProduct(productID, transID.ToString());
    }

    private void BillingSupportedEvent() {
        Debug.Log("BillingSupportedEvent");
        BillingSupportStateDelegate(true);
    }

    private void BillingNotSupportedEvent(string error) {
        Debug.Log("BillingNotSupportedEvent: " + error);
        BillingSupportStateDelegate(false);
    }

    private void QueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
        Debug.Log(string.Format("QueryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
        for (int i = 0; i < purchases.Count; i++) {
            // Existing entries with the same order ID or product ID are overwritten, so repeated
            // queries refresh rather than duplicate.
            Instance._purchaseList.UpdatePurchaseInfo(new InAppPurchaseData(purchases[i]));
        }

        for (int i = 0; i < skus.Count; i++) {
            Instance._productList.UpdatepProductInfo(new InAppProductInfo(skus[i]));
        }

        Prime31.Utils.logObject(purchases);
        Prime31.Utils.logObject(skus);

        QueryInventoryDelegate(true);
    }

    private void QueryInventoryFailedEvent(string error) {
        Debug.Log("QueryInventoryFailedEvent: " + error);
        QueryInventoryDelegate(false);
    }

    private void PurchaseSucceededEvent(GooglePurchase purchase) {
        // A success with no pending purchase is logged as an error and not added to the purchase
        // list.
        if (_callback == null) {
            Debug.LogError("This Purchase is not in manager!");
            return;
        }
        //為了取orderID等資訊
        Instance._purchaseList.UpdatePurchaseInfo(new InAppPurchaseData(purchase));
        _callback.Callback(_callback.TransID, true, Instance._purchaseList[purchase.orderId], BillingErrorCode.None);
        // Clearing after the callback frees the slot for the next purchase.
        _callback = null;
    }

    private void PurchaseFailedEvent(string error, int response) {
        Debug.Log("PurchaseFailedEvent: " + error + ", response: " + response);

        // if _callback is null on PurchaseFailedEvent, ignore this message,ex : back to homepage on purchasing
        if (_callback != null) {
            //call 呼叫者 不拿交易資料
            _callback.Callback(_callback.TransID, false, null, BillingErrorCode.BillingFailed);
            _callback = null;
        }
    }

	private void PurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature) {
		Debug.Log("PurchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
	}

    private void ConsumePurchaseSucceededEvent(GooglePurchase purchase) {
        Debug.Log("ConsumePurchaseSucceededEvent: " + purchase);
    }

    private void ConsumePurchaseFailedEvent(string error) {
        Debug.Log("ConsumePurchaseFailedEvent: " + error);
    }
}
