/*
 * Runs item-mall purchases for VIP and PvP tickets on a lazily created singleton. BuyVIPItem looks
 * up the mall attributes. For day-limited items it first refreshes the per-day limit table from
 * the server, then opens a consume-confirmation window. The window's answer goes to
 * BuyVIPItemCallback, which checks the player's game or mall points and either calls BuyItem or
 * offers the shopping mall. Server replies arrive through Server.Agent events hooked in the
 * constructor. The pending mall ID is shared between the confirm window and its callback. The
 * limit table is replaced on every reply, and the waiting callbacks are cleared once they have
 * run.
 */
using System;
using System.Collections.Generic;

using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

public class MallManager
{
    /// <summary>
    /// Mall ID waiting on the confirm window. The window's callback only receives a bool, so
    /// BuyVIPItemCallback and OpenShoppingMallUI read the ID from here. It is reset to 0 after a
    /// purchase or a cancel.
    /// </summary>
    private uint _vipItemMallID = 0;
    /// <summary>
    /// Keyed by ItemMallID and rebuilt wholesale by OnReceiveLimitMallItem. It stays empty until
    /// the first day-limit reply arrives.
    /// </summary>
    private Dictionary<ulong, MallDayLimitedData> _limitMallItem = new Dictionary<ulong, MallDayLimitedData>();
    /// <summary>
    /// Runs once after a buy reply and a material refresh, then returns to a no-op. BuyVIPItem
    /// assigns it rather than adding to it, so a newer caller's callback replaces an earlier one.
    /// </summary>
    public static Action OnRecBuyItemCallBack = () => { };
    /// <summary>
    /// Built up with += so that several GetLimitMallItemFromServer callers waiting on the same
    /// reply all fire together. It is reset after each reply.
    /// </summary>
    private Action _receiveLimitMallItemCallback = () => { };

    private static MallManager _instance = null;
    /// <summary>
    /// The first access constructs the manager, and the constructor is what subscribes to the
    /// server events.
    /// </summary>
    private static MallManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MallManager();
            }
            return _instance;
        }
    }

    public MallManager()
    {
        Server.Agent.OnResMallDayLimited += OnReceiveLimitMallItem;
        Server.Agent.OnResBuyItemMall += OnReceiveBuyItemCallBack;
    }

    /// <summary>
    /// Day-limited items go through a server refresh before the confirm window opens. The PvP
    /// cooldown-reset ticket skips the refresh and checks the VIP permission instead. Any other
    /// mall ID passes through with no window.
    /// </summary>
    public static void BuyVIPItem(uint itemMallID, Action callback = null)
    {
        ItemMallAttributeData mallData;
        if (ItemMallAttributeData.TryGetItemMallAttribute(itemMallID, out mallData))
        {
            if (mallData.IsDayLimitedItem)
            {
                // The lambda runs from OnReceiveLimitMallItem, so the remaining count and price it
                // reads come from the fresh table.
                GetLimitMallItemFromServer(()=> {

                    // CheckRemainCount returns -1 when the table is empty, so an unloaded table
                    // also ends up in the sold-out branch. RemainCount 0 does too.
                    if (0 < CheckRemainCount(itemMallID))
                    {
                        ItemAttributeData priceData;
                        if (ItemAttributeData.Data.TryGetValue(mallData.CurrencyItem, out priceData))
                        {
                            if (callback != null)
                            {
                                // Overwrites any callback left over from an earlier purchase.
                                OnRecBuyItemCallBack = callback;
                            }

                            // Stored on the instance because the confirm window's callback cannot
                            // carry the ID.
                            Instance._vipItemMallID = itemMallID;
                            ConfirmWindowsHandle.ContentFormat content;
                            if (itemMallID == ItemMallAttributeData.PvPIncTimesTickMallID)
                            {
                                string title = UIUtil.GetUILocalizeMsg(9974u);
                                string msg_1 = UIUtil.GetUILocalizeMsg(9961u) + UIUtil.GetUILocalizeMsg(9962u);
                                string msg_2 = string.Format(UIUtil.GetUILocalizeMsg(2207u), GetDayPurchaseCount(itemMallID));
                                string consume = string.Format(UIUtil.GetUILocalizeMsg(2206u), priceData.Name);
                                // For the PvP play-time ticket, the displayed price comes from the
                                // server's day-limited entry rather than the attribute's
                                // CurrencyAmount.
                                MallDayLimitedData limitData = Instance._limitMallItem[itemMallID];
                                content = new ConfirmWindowsHandle.ContentFormat(title, msg_1, msg_2, consume, null, limitData.Price.ToString(), null);
                                ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.ConsumeTipsType, content, Instance.BuyVIPItemCallback);
                            }
                            else
                            {
                                ulong price = 0;
                                // Uses the server price when the item has a day-limited entry.
                                // Otherwise it falls back to the attribute's CurrencyAmount.
                                if (Instance._limitMallItem.ContainsKey(itemMallID))
                                {
                                    price = Instance._limitMallItem[itemMallID].Price;
                                }
                                else
                                {
                                    price = mallData.CurrencyAmount;
                                }

                                content = new ConfirmWindowsHandle.ContentFormat(UIUtil.GetUILocalizeMsg(9974u),
                                    string.Format(UIUtil.GetUILocalizeMsg(2201u), mallData.ItemName),
                                    string.Format(UIUtil.GetUILocalizeMsg(2207u), GetDayPurchaseCount(itemMallID)),
                                    string.Format(UIUtil.GetUILocalizeMsg(2206u), priceData.Name),
                                    null, price.ToString(), null);
                                ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.ConsumeTipsType, content, Instance.BuyVIPItemCallback);
                            }
                        }
                        else
                        {
                            CommonLogger.Warn("[MallManager.BuyVIPItem] can't find mall currency_item : " + mallData.CurrencyItem);
                        }
                    }
                    else
                    {
                        // At the top VIP level only message 2203 is shown. Below it, message 2202
                        // is formatted with an empty argument.
                        if (GameNetwork.LocalPlayer.VIPLv == VIPAttributeData.GetMaxVIPLv())
                        {
                            UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(2203u), null);
                        }
                        else
                        {
                            UIUtil.ShowConfirmBox(string.Format(UIUtil.GetUILocalizeMsg(2202u), string.Empty), null);
                        }
                    }

                });
            }
            // pvp rest cdtime
            else if (itemMallID == ItemMallAttributeData.PvPRestCDTimeTickMallID)
            {
                // This ticket is not day-limited, so no server refresh happens. The price shown is
                // the attribute's CurrencyAmount.
                if (GameNetwork.LocalPlayer.VIP.CanPVPCDReset)
                {
                    ItemAttributeData priceData;
                    if (ItemAttributeData.Data.TryGetValue(mallData.CurrencyItem, out priceData))
                    {
                        if (callback != null)
                        {
                            OnRecBuyItemCallBack = callback;
                        }
                        Instance._vipItemMallID = itemMallID;
                        ConfirmWindowsHandle.ContentFormat content = new ConfirmWindowsHandle.ContentFormat(UIUtil.GetUILocalizeMsg(9974u),
                            UIUtil.GetUILocalizeMsg(9963u) + UIUtil.GetUILocalizeMsg(9964u),
                            UIUtil.GetUILocalizeMsg(9964u),
                            string.Format(UIUtil.GetUILocalizeMsg(2206u), priceData.Name),
                            null, mallData.CurrencyAmount.ToString(), null);
                        ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.ConsumeTipsType, content, Instance.BuyVIPItemCallback);
                    }
                    else
                    {
                        CommonLogger.Warn("[MallManager.BuyVIPItem] can't find mall currency_item : " + mallData.CurrencyItem);
                    }
                }
                else
                {
                    UIUtil.ShowConfirmBox(string.Format(UIUtil.GetUILocalizeMsg(2202u), string.Empty), null);
                }
            }
        }
        else
        {
            CommonLogger.Warn("[MallManager.BuyVIPItem] can't find mall item : " + itemMallID);
        }
    }

    /// <summary>
    /// Adds the callback to the waiting list, then sends the request through GameNetwork.InitRetry.
    /// OnReceiveLimitMallItem calls DeInit and fires every waiting callback.
    /// </summary>
    public static void GetLimitMallItemFromServer(Action callback)
    {
        if (callback != null)
        {
            Instance._receiveLimitMallItemCallback += callback;
        }
        GameNetwork.InitRetry(() =>
        {
            Server.Agent.ReqMallDayLimited();
        });
    }

    /// <summary>
    /// Returns -1 when no day-limit data has been loaded. Otherwise it returns the RemainCount of
    /// the entry for itemMallID.
    /// </summary>
    public static Int32 CheckRemainCount(uint itemMallID)
    {
        MallDayLimitedData itemInfo;
        Int32 remainNum = -1;
        if (0 < Instance._limitMallItem.Count)
        {
            Instance._limitMallItem.TryGetValue(itemMallID, out itemInfo);
            remainNum = itemInfo.RemainCount;
        }
        else
        {
            CommonLogger.Debug("[MallManager.CheckRemainCount] : _limitMallItem is empty.");
        }
        return remainNum;
    }

    /// <summary>
    /// The two PvP tickets send their own PvP requests and set the matching flag on
    /// PVPMainFunctionHandle. Every other ID sends ReqBuyItemMall, with a timeout action that
    /// reloads materials from the server.
    /// </summary>
    public static void BuyItem(uint itemMallID)
    {
        if (itemMallID == ItemMallAttributeData.PvPIncTimesTickMallID)
        {
            PVPMainFunctionHandle.Instance.IsUsePvPIncTimesTick = true;
            Server.Agent.ReqPvPAddPlayTime(false);
        }
        else if (itemMallID == ItemMallAttributeData.PvPRestCDTimeTickMallID)
        {
            Server.Agent.ReqPvPRestCDTime(false);
            PVPMainFunctionHandle.Instance.IsUsePvPRestCDTimeTick = true;
        }
        else
        {
            GameNetwork.InitTimeOut(() => { ItemManager.GetMaterialFromServer(null); });
            Server.Agent.ReqBuyItemMall(itemMallID);
        }
    }

    /// <summary>
    /// Formats "bought/max" from the day-limited entry. For example, MaxCount 5 and RemainCount 2
    /// give "3/5". When the ID has no entry it logs an error and returns an empty string.
    /// </summary>
    public static string GetDayPurchaseCount(ulong itemMallID)
    {
        if (Instance._limitMallItem.ContainsKey(itemMallID))
        {
            return (Instance._limitMallItem[itemMallID].MaxCount - Instance._limitMallItem[itemMallID].RemainCount) + "/" + Instance._limitMallItem[itemMallID].MaxCount;
        }
        else
        {
            CommonLogger.Error("[MallManager.GetDayLimitedPrice] : can't find item.");
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the server's day-limited price, or 0 with an error log when the ID has no entry.
    /// </summary>
    public static ulong GetDayLimitedPrice(ulong itemMallID)
    {
        if (Instance._limitMallItem.ContainsKey(itemMallID))
        {
            return Instance._limitMallItem[itemMallID].Price;
        }
        else
        {
            CommonLogger.Error("[MallManager.GetDayLimitedPrice] : can't find item.");
        }
        return 0;
    }

    #region private methods

    private int TodayBuyCount(uint itemMallID)
    {
        return 0;
    }

    /// <summary>
    /// DeInit ends the retry started by GetLimitMallItemFromServer. The table is cleared and
    /// refilled, so the new reply fully replaces the old data. A reply that repeats an ItemMallID
    /// makes Dictionary.Add throw. Waiting callbacks run once and are then dropped.
    /// </summary>
    private void OnReceiveLimitMallItem(MallDayLimitedData[] dayLimitedData)
    {
        GameNetwork.DeInit();
        _limitMallItem.Clear();
        for (int i = 0; i < dayLimitedData.Length; i++)
        {
            _limitMallItem.Add(dayLimitedData[i].ItemMallID, dayLimitedData[i]);
        }
        _receiveLimitMallItemCallback();
        _receiveLimitMallItemCallback = () => { };
    }

    /// <summary>
    /// On confirm, the balance of the item's currency (game points or mall points) is compared with
    /// the attribute's CurrencyAmount. When it is short, a warning window opens whose button leads
    /// to OpenShoppingMallUI. When it is enough, the purchase is sent, the pending ID is cleared
    /// and the window closes. A cancel just clears the ID and closes the window.
    /// </summary>
    private void BuyVIPItemCallback(bool isBuy)
    {
        if (isBuy)
        {
            ItemMallAttributeData mallData;
            if (ItemMallAttributeData.TryGetItemMallAttribute(_vipItemMallID, out mallData))
            {
                if (mallData.CurrencyItem == ItemAttributeData.GamePointID)
                {
                    if (Server.Agent.GamePoint < mallData.CurrencyAmount)
                    {
                        ItemAttributeData itemData;
                        if (ItemAttributeData.Data.TryGetValue(mallData.CurrencyItem, out itemData))
                        {
                            ConfirmWindowsHandle.ContentFormat content = new ConfirmWindowsHandle.ContentFormat(UIUtil.GetUILocalizeMsg(9974u),
                                string.Format(UIUtil.GetUILocalizeMsg(2204u), itemData.Name));
                            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, content, OpenShoppingMallUI);
                        }
                        else
                        {
                            CommonLogger.Warn("[MallManager.BuyVIPItem] can't find mall currency_item : " + mallData.CurrencyItem);
                        }
                    }
                    else
                    {
                        BuyItem(_vipItemMallID);
                        _vipItemMallID = 0;
                        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
                    }
                }
                else if (mallData.CurrencyItem == ItemAttributeData.MallPointID)
                {
                    if (Server.Agent.MallPoint < mallData.CurrencyAmount)
                    {
                        ItemAttributeData itemData;
                        if (ItemAttributeData.Data.TryGetValue(mallData.CurrencyItem, out itemData))
                        {
                            ConfirmWindowsHandle.ContentFormat content = new ConfirmWindowsHandle.ContentFormat(UIUtil.GetUILocalizeMsg(9974u),
                                string.Format(UIUtil.GetUILocalizeMsg(2204u), itemData.Name));
                            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, content, OpenShoppingMallUI);
                        }
                        else
                        {
                            CommonLogger.Warn("[MallManager.BuyVIPItem] can't find mall currency_item : " + mallData.CurrencyItem);
                        }
                    }
                    else
                    {
                        BuyItem(_vipItemMallID);
                        _vipItemMallID = 0;
                        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
                    }
                }
            }
            else
            {
                CommonLogger.Warn("[MallManager.BuyVIPItem] can't find mall item : " + _vipItemMallID);
            }
        }
        else
        {
            _vipItemMallID = 0;
            ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
        }
    }

    /// <summary>
    /// Reached from the not-enough-currency warning, where _vipItemMallID was left set. That lets
    /// the shopping mall open focused on the item the player tried to buy.
    /// </summary>
    private void OpenShoppingMallUI(bool isClick)
    {
        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
        UIManager.Instance.OpenUI(UIManager.SystemUIType.ShoppingMall, true);
        ShoppingMallHandle.Instance.OpenShoppingMallUI((ulong)_vipItemMallID);
    }

    /// <summary>
    /// Ends the network wait and reloads materials. The caller's callback then runs once and is
    /// replaced by a no-op. isSuccess and the loot data are not read here.
    /// </summary>
    private void OnReceiveBuyItemCallBack(bool isSuccess, LootInfoData[] data)
    {
        GameNetwork.DeInit();
        ItemManager.GetMaterialFromServer(() =>
        {
            if (OnRecBuyItemCallBack != null)
            {
                OnRecBuyItemCallBack();
            }
            OnRecBuyItemCallBack = () => { };
        });
    }
    #endregion
}
