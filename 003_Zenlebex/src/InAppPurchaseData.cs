/*
 * Converts a Google purchase from the billing plugin into the game's purchase record. The
 * constructor copies the order and product IDs, token, package, time, signature, developer
 * payload, type and raw JSON. It maps Google's purchase state onto the game's own state enum.
 * InAppPurchaseList stores these records keyed by OrderID, and InAppBillingService hands the
 * stored record to the purchase callback.
 */
using UnityEngine;
using System;
using Zenlebex.Sqs.Common;

public class InAppPurchaseData {

    public enum InAppPurchaseState {
        Purchasing,//正在購買
        Purchased,//完成購買
        Failed,//失敗
        Restored,//已恢復
        Canceled,//使用者取消
        Deferred,//延遲
        Refunded,//退款
        
    }

    public InAppPurchaseData(GooglePurchase google) {

        SourceType = BillingDataSourceType.Google;
        OrderID = google.orderId;
        ProductID = google.productId;
        PurchaseToken = google.purchaseToken;
        PackageName = google.packageName;
        PurchaseTime = google.purchaseTime;
        Signature = google.signature;
        DeveloperPayload = google.developerPayload;
        Type = google.type;
        OriginalJson = google.originalJson;
        // Only Purchased, Canceled and Refunded are mapped; any other Google state leaves
        // PurchaseState at its default, Purchasing.
        switch (google.purchaseState) {
            case GooglePurchase.GooglePurchaseState.Purchased:
                PurchaseState = InAppPurchaseState.Purchased;
                break;
            case GooglePurchase.GooglePurchaseState.Canceled://目前google寫死cancel，不由我們定義，不會有此狀態，看可能哪裡寫錯、不確定
                PurchaseState = InAppPurchaseState.Canceled;
                break;
            case GooglePurchase.GooglePurchaseState.Refunded:
                PurchaseState = InAppPurchaseState.Refunded;
                break;
            default :
                break;

        }
    }
    /// <summary>
    /// 非消耗性商品
    /// </summary>
    public BillingDataSourceType SourceType { get; private set; } //儲值來源

    public string OrderID { get; private set; } //交易序號，xxxxx..-XXXX，前半段表示當次交易狀態，後為是非消耗性商品的序號，有些業者不提供此功能不可使用

    public string ProductID { get; private set; } //產品ID

    public InAppPurchaseState PurchaseState { get; private set; } //交易狀態

    public string PurchaseToken { get; private set; } //購買令牌，不可偽造

    public string PackageName { get; private set; } //test package

    public long PurchaseTime { get; private set; } //交易時間

    public string Signature { get; private set; } //驗證簽章

    /// <summary>
    /// InAppBillingService sends the caller's transaction ID as this payload, so a purchase made
    /// through it carries that ID here as text.
    /// </summary>
    public string DeveloperPayload { get; private set; } //GameServer Authenticate hash //youcanuseittostorearbitrarystring

    public string Type { get; private set; }//可能inapp

    public string OriginalJson { get; private set; }//json資料

    /// <summary>
    /// 消耗性商品
    /// </summary>
    public int Quantity { get; private set; } //消耗品數量

    public int Downloads { get; private set; } //可下載內容剩餘數量

    public override string ToString() {
        return "SourceType = " + SourceType.ToString() + " PackageName = "
        + PackageName + " OrderId = " + OrderID + " ProductID = " + ProductID + " PurchaseTime = " + PurchaseTime + " PurchaseState = " + PurchaseState.ToString();
        
    }
}
