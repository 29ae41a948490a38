/*
 * Keeps purchase records keyed by order ID, so a purchase seen again in a later inventory query
 * replaces its earlier record.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;

public class InAppPurchaseList : Dictionary<string, InAppPurchaseData> {
    public InAppPurchaseList() { }

    /// <summary>
    /// 輸入OrderID取得交易資訊
    /// </summary>
    public InAppPurchaseData GetInAppPurchaseInfo(string orderID) {
        InAppPurchaseData info = null;
        // Returns null when the order ID is not present.
        TryGetValue(orderID, out info);
        return info;
    }

    public bool UpdatePurchaseInfo(InAppPurchaseData purchaseInfo) {
        // OrderID must not be null, since a null dictionary key throws.
        this[purchaseInfo.OrderID] = purchaseInfo;
        return true;
    }
}
