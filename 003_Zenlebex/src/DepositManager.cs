/*
 * Runs in-app purchases for the item mall against Google Play billing and the game server. Init
 * starts the billing service. Once the service reports support, the server's cash item to product
 * ID pairs fill a map, and the store is asked for product data, which GetItemPrice reads. When the
 * server announces a created billing order, PurchaseProduct fills in store prices, buys through
 * the billing service and reports the outcome to the server. The server's answer reaches
 * OnCheckBillingState, which shows messages, sends analytics and completes the purchase. An order
 * can be written to PlayerPrefs as one line and later reloaded by RetryUpdateBillingState to
 * resend its state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Zenlebex.Sqs.Common;
using LitJson;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.AttributeDatas;

public class DepositManager
{
    /// <summary>
    /// PlayerPrefs key holding a single pending order; each save overwrites the previous one.
    /// </summary>
    private const string _pendingBillingDataKey = "PendingBillingData";
    /// <summary>
    /// Number of space-separated fields SaveBillingData writes and LoadBillingData requires, so it
    /// must change together with both.
    /// </summary>
    private const int _pendingBillingDataPropertyNum = 12;

    //單例
    private static DepositManager _instance;

    //商品對應表 key : cashItemID , val : productID
    private Dictionary<uint, string> _cashItemList = new Dictionary<uint, string>();

    /// <summary>
    /// Private so that instances come only from Instance.
    /// </summary>
    private DepositManager() { }

    /// <summary>
    /// 得到單例化之後的實例.
    /// </summary>
    public static DepositManager Instance
    {
        get 
        {
            // Lazy creation: PurchaseProduct is attached to the server's billing order event only
            // when the instance is first built, so it is subscribed once.
            if(_instance == null)
            {
                _instance = new DepositManager();
                Server.Agent.OnResCreateBillingOrder += _instance.PurchaseProduct;
            }

            return _instance;
        }

        private set { _instance = value; }
    }

    /// <summary>
    /// 進行商店服務的啟動.
    /// 必須在登入Server之前先啟動商店服務才能進行消費請求.
    /// </summary>
    public static void Init()
    {
        // Touching Instance here also wires PurchaseProduct before the billing service is started.
        Instance.Init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
    }
    
    /// <summary>
    /// Prefers the store's price for the product mapped to this item mall ID, then the
    /// CurrencyAmount from the item mall attribute table, and otherwise returns 9999999999.0. If
    /// the ID is mapped but the store has not listed that product, the attribute table is not
    /// consulted and the large value comes back.
    /// </summary>
    public static double GetItemPrice(uint itemmallID)
    {
        if (Instance._cashItemList.ContainsKey(itemmallID))
        {
            if (InAppBillingService.GetProductList().ContainsKey(Instance._cashItemList[itemmallID]))
            {
                return InAppBillingService.GetProductList()[Instance._cashItemList[itemmallID]].Price;
            }
        }
        //沒有GooglePlay可用的價格時 找遊戲進到區域設定的價格
        else if (BaseData<uint, ItemMallAttributeData>.Data.ContainsKey(itemmallID))
        {
            return BaseData<uint, ItemMallAttributeData>.Data[itemmallID].CurrencyAmount;
        }

        return 9999999999.0;
    }
    
    /// <summary>
    /// Serialises every field into one space-separated line, with CreateTime written as Ticks so it
    /// reads back as a long. For example, TransID 7 and OrderID A start the line with "7 A".
    /// Because loading splits into at most 12 parts, only VerifyData, the last field, can contain
    /// spaces and still load back as written.
    /// </summary>
    public static void SaveBillingData(BillingData billingData)
    {
        //數值已移動到倉庫Server發放中, 所以要先儲存訂單資料, 避免交易資訊遺失.

        //[0] : TransID
        //[1] : OrderID
        //[2] : PurchaseState
        //[3] : ProductID
        //[4] : ItemMallID
        //[5] : CreateTime
        //[6] : MallPointAmount
        //[7] : BillingSource
        //[8] : CurrencyAmountMicros
        //[9] : CurrencyType
        //[10] : PurchaseToken
        //[11] : VerifyData
        string dataString =
            string.Format("{0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11}",
                billingData.TransID,
                billingData.OrderID,
                billingData.PurchaseState,
                billingData.ProductID,
                billingData.ItemMallID,
                billingData.CreateTime.Ticks,
                billingData.MallPointAmount,
                billingData.BillingSource,
                billingData.CurrencyAmountMicros,
                billingData.CurrencyType,
                billingData.PurchaseToken,
                billingData.VerifyData);

        // Replaces any earlier pending order stored under the same key.
        PlayerPrefs.SetString(_pendingBillingDataKey, dataString);
    }

    /// <summary>
    /// Returns null when nothing is stored, when fewer than 12 fields are found, or when any
    /// numeric field fails to convert.
    /// </summary>
    private static BillingData? LoadBillingData()
    {
        // GetString yields an empty string when the key is absent, which the next check treats as
        // no pending order.
        string dataString = PlayerPrefs.GetString(_pendingBillingDataKey);
        if (dataString == System.String.Empty)
        {
            return null;
        }

        // A null separator splits on whitespace, and the count of 12 leaves all remaining text,
        // spaces included, in the last element.
        string[] props = dataString.Split(null, _pendingBillingDataPropertyNum);

        if (props.Length < _pendingBillingDataPropertyNum)
        {
            return null;
        }

        BillingData bd = new BillingData();
        // Convert throws on non-numeric or out-of-range text, and the catch turns that into null
        // instead of returning a half-filled order.
        try
        {
            bd.TransID = Convert.ToUInt64(props[0]);
            bd.OrderID = props[1];
            bd.PurchaseState = Convert.ToByte(props[2]);
            bd.ProductID = props[3];
            bd.ItemMallID = Convert.ToUInt32(props[4]);
            bd.CreateTime = new DateTime(Convert.ToInt64(props[5]));
            bd.MallPointAmount = Convert.ToUInt64(props[6]);
            bd.BillingSource = Convert.ToInt32(props[7]);
            bd.CurrencyAmountMicros = Convert.ToUInt64(props[8]);
            bd.CurrencyType = props[9];
            bd.PurchaseToken = props[10];
            bd.VerifyData = props[11];
        }
        catch
        {
            return null;
        }

        return bd;
    }

    public static void ClearBillingData()
    {
        // After this, LoadBillingData returns null until another order is saved.
        PlayerPrefs.DeleteKey(_pendingBillingDataKey);
    }

    /// <summary>
    /// Formats localized message 1431 with the order reference TransID_OrderID and the state
    /// number, then shows it in a confirm box. For example, TransID 42 and OrderID X give 42_X.
    /// </summary>
    public static void ShowBillingFailedMessage(BillingData billingData, int state)
    {
        //<br>
        //發放資訊開始發生錯誤．請將以下資訊提供給客服部門進行問題回報：{0}<br
        //state: {1}<br><br>
        const uint ShowBillingFailedMessage_MsgID = 1431;

        string msg = UIUtil.GetUILocalizeMsg(ShowBillingFailedMessage_MsgID);
        msg = string.Format(msg, billingData.TransID + "_" + billingData.OrderID, state);
        UIUtil.ShowConfirmBox(msg);
    }

    /// <summary>
    /// 進行商店服務的啟動.
    /// </summary>
    /// <param name="key"></param>
    private void Init(string key)
    {
        //啟動商店服務的結果從這裡返回
        InAppBillingService.BillingSupportStateDelegate += (bool result) =>
        {
            //如果初始化成功
            if (result)
            {
                //進行與Server端通訊，獲取ItemMallAttributeData中Android的ProductID.
                Server.Agent.ReqTotalProductID((uint[] cashItemIds, string[] productIDs) =>
                {
                    // Runs only after the billing service reports support. Entries are paired by
                    // index, so productIDs must be at least as long as cashItemIds, and an ID
                    // already in the map keeps its first product.
                    for (int i = 0; i < cashItemIds.Length; i++)
                    {
                        if (!_cashItemList.ContainsKey(cashItemIds[i]))
                        {
                            _cashItemList.Add(cashItemIds[i], productIDs[i]);
                        }
                    }

                    //接收是否向Google Play拿到Item資料
                    InAppBillingService.QueryInventoryDelegate += (bool reqResult) =>
                    {
                        if (reqResult)
                        {
                            CommonLogger.Debug("[DepositManager.Init] RequestProductData Succeed.");
                        }
                        else
                        {
                            CommonLogger.Debug("[DepositManager.Init] RequestProductData Failed.");
                        }

                        // Assigning a no-op makes this handler run once, and it also drops any
                        // other handler attached to the delegate.
                        InAppBillingService.QueryInventoryDelegate = (a) => { };
                    };

                    //向Google Play拿取Item資料
                    InAppBillingService.RequestProductData(productIDs);
                });
            }
            else
            {
                CommonLogger.Debug("[DepositManager.Init] BillingSupportedEvent : False");
            }

            // Same one-shot reset for the support-state handler, whatever the result was.
            InAppBillingService.BillingSupportStateDelegate = (a) => { };
        };

        //開始啟動商店服務
        InAppBillingService.StartBillingService(key);
    }

    /// <summary>
    /// 向商店服務請求購買商品
    /// </summary>
    /// <param name="billingData">訂單資料</param>
    private void PurchaseProduct(BillingData billingData)
    {
        // Reports the charge request using the order's amount and currency as received, before the
        // store price replaces them below. Micros are divided by a million, so 1990000 becomes
        // 1.99, and the billing source is sent as its enum name.
        TDGAVirtualCurrency.OnChargeRequest
            (billingData.TransID.ToString(),
            billingData.ProductID,
            billingData.CurrencyAmountMicros / 1000000.0,
            billingData.CurrencyType,
            billingData.MallPointAmount,
            ((BillingSourceType)billingData.BillingSource).ToString());

        // When the store knows the product, its price in micros and its currency code replace the
        // order's, so the server is sent what the store charges.
        if (InAppBillingService.GetProductList().ContainsKey(billingData.ProductID))
        {
            InAppProductInfo product = InAppBillingService.GetProductList()[billingData.ProductID];
            billingData.CurrencyAmountMicros = (ulong)product.PriceAmountMicros;
            billingData.CurrencyType = product.PriceCurrencyCode;
        }

        // Marks the order as a Google Play purchase before it is sent on.
        billingData.BillingSource = (byte)BillingSourceType.Google;

        InAppBillingService.PurchaseProduct
        (
            billingData.TransID,
            billingData.ProductID,
            (ulong transactionID, bool result, InAppPurchaseData purchaseData, InAppBillingService.BillingErrorCode errorCode) =>
            {
                // On success, the store's order ID, raw purchase JSON and token are copied into
                // the order for the server's check.
                if (result)
                {
                    billingData.PurchaseState = (byte)PurchaseState.Purchased;
                    billingData.OrderID = purchaseData.OrderID;
                    billingData.VerifyData = purchaseData.OriginalJson;
                    billingData.PurchaseToken = purchaseData.PurchaseToken;
                }
                else
                {
                    // On failure, message 1430 is shown and the state becomes PurchaseFailed, but
                    // the order is still reported below.
                    UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(1430));
                    billingData.PurchaseState = (byte)PurchaseState.PurchaseFailed;
                    //取消購買代表交易資訊錯誤不需要重發	
                }

                // Both outcomes go to the server. billingData is captured by the lambda, so the
                // changes made above are the ones sent, and the reply arrives in
                // OnCheckBillingState.
                Server.Agent.ReqUpdateBillingState(result, billingData, OnCheckBillingState);
            }
        );
    }

    /// <summary>
    /// Resends the order stored under the pending key, if one loads, after showing message 1432.
    /// Success is inferred only from whether the stored state is Purchased.
    /// </summary>
    public void RetryUpdateBillingState()
    {
        BillingData? data = LoadBillingData();
        if (!data.HasValue)
        {
            return;
        }

        BillingData billingData = (BillingData)data;

        UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(1432));
        bool isSuccess = (billingData.PurchaseState == (byte)PurchaseState.Purchased);
        Server.Agent.ReqUpdateBillingState(isSuccess, billingData, OnCheckBillingState);
    }

    private void OnCheckBillingState(bool result, BillingData billingData)
    {
        // Only the listed states show a message; any other state goes straight to the completion
        // steps below.
        switch ((PurchaseState)(billingData.PurchaseState))
        {
            case PurchaseState.Finished:
                {
                    UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(1433));

                    // The item name stays empty when the item mall ID is missing from the
                    // attribute table, and the payment is still reported.
                    string itemName = string.Empty;
                    if (BaseData<uint, ItemMallAttributeData>.Data.ContainsKey(billingData.ItemMallID))
                    {
                        // The payment report then sends quantity 1 and the micros divided by a
                        // million as a float, so 4990000 becomes 4.99.
                        itemName = BaseData<uint, ItemMallAttributeData>.Data[billingData.ItemMallID].ItemName;
                    }

                    //交易成功後，投送Party_track，用於回報投服廣告
                    Partytrack.sendPayment
                        (itemName,
                         1,
                         billingData.CurrencyType,
                         billingData.CurrencyAmountMicros / 1000000f);
                    break;
                }

            case PurchaseState.SecondAuthenticationFailed:
            case PurchaseState.GiveItemFailed:
            case PurchaseState.CantConnectToServer:
            case PurchaseState.CantConnectToPlatform:
                // The numeric state itself is shown to the player as the code for support.
                ShowBillingFailedMessage(billingData, billingData.PurchaseState);
                break;
        }

        CommonLogger.Debug("[DepositManager.OnCheckBillingState] result : " + result.ToString());
        // Called for every verdict, so the store purchase is closed whatever the server decided.
        InAppBillingService.CompletePurchase(billingData.ProductID);

        if (result)
        {
            // Only a successful server result reports the charge as completed to analytics.
            TDGAVirtualCurrency.OnChargeSuccess(billingData.TransID.ToString());
        }
    }
}
