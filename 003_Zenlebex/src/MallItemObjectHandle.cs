/*
 * Drives one entry of a scrolling mall list. Init fills the entry's labels, icons and price from
 * an ItemMallAttributeData. A click on the buy button checks the player's balance in the item's
 * currency, then opens a shared confirm window. Confirming sends the purchase through
 * GachaMallHandle when the entry is an egg (ItemType 1) and through ShoppingMallHandle otherwise.
 * A successful reply refreshes limited-purchase counts, lottery egg data and the player's
 * inventory from the server. Entries are reused, so SetMallItemData first clears the old values
 * through InitContent; the private fields it then sets are what the click and callback handlers
 * read later.
 */
using System;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using UnityEngine;

public class MallItemObjectHandle : UILoopScrollItem
{
    public UILabel ItemName;
    public UILabel LimitTimes;
    public UILabel LimitDate;
    public UISprite ItemIcon;
    public GameObject HotIcon;
    public UILabel ItemComment;
    public UISprite BuyItemButton;
    public UISprite ConsumeIcon;
    public UILabel GetItem;
    public UILabel ConsumeNumbers;
    /// <summary>
    /// Position and size given to the GetItem label when the item costs nothing or when the day's
    /// purchases are used up. UseEggTicketPosition and UseEggTicketDimensions below play the same
    /// role when the price is paid in egg tickets.
    /// </summary>
    public Vector3 GetFreeItemPosition;
    public Vector2 GetFreeItemDimensions;
    public Vector3 UseEggTicketPosition;
    public Vector2 UseEggTicketDimensions;
    /// <summary>
    /// The button sprite doubles as its state: SetLimitedPurchaseCount swaps between these two
    /// names, and InitContent restores the clickable one.
    /// </summary>
    public string BuyItemButtonClickableSpriteName;
    public string BuyItemButtonUnclickableSpriteName;

    uint _mallItemID;
    string _itemName;
    /// <summary>
    /// Starts high so the buy click passes its remaining-times check; InitContent resets it to the
    /// same value for each reused entry.
    /// </summary>
    int _remainTimes = 99999;
    bool _isLimitedPurchaseProduct;
    /// <summary>
    /// Chooses the gacha or shopping path for buying, refreshing counts and reading server time; it
    /// is set from ItemType in SetMallItemData.
    /// </summary>
    bool _isEgg;

    public override void Init(object data)
    {
        // Data of any other type, including null, leaves the entry as it was.
        ItemMallAttributeData mallData = data as ItemMallAttributeData;
        if (mallData != null)
        {
            GameObject.SetActive(true);
            SetMallItemData(mallData);
        }
    }

    void Awake()
    {

    }

    void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so each live object has the handler
        // attached once.
        UIEventListener.Get(BuyItemButton.gameObject).onClick += BuyItemButtonOnClick;
    }

    void Update()
    {
  
    }

    void OnDestroy()
    {
        UIEventListener.Get(BuyItemButton.gameObject).onClick -= BuyItemButtonOnClick;
    }

    void BuyItemButtonOnClick(GameObject go)
    {
        // With no remaining purchases the click does nothing at all.
        if (_remainTimes > 0)
        {
            ItemMallAttributeData data = null;
            // The mall data is looked up again by ID rather than kept from Init, so the check uses
            // the current table entry.
            if (ItemMallAttributeData.TryGetItemMallAttribute(_mallItemID, out data))
            {
                // For any category other than 3, the player's balance in the price currency is
                // checked first; category 3 goes straight to the confirm window.
                if (data.Category != 3)
                {
                    if (data.CurrencyItem == ItemAttributeData.GamePointID)     // game point
                    {
                        // Each point currency is compared against CurrencyAmount. For example, a
                        // price of 300 with 250 game points shows message 1409 and stops.
                        if (Server.Agent.GamePoint < data.CurrencyAmount)
                        {
                            UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(1409));
                            return;
                        }
                    }
                    else if (data.CurrencyItem == ItemAttributeData.MallPointID) // mall point
                    {
                        if (Server.Agent.MallPoint < data.CurrencyAmount)
                        {
                            UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(1410));
                            return;
                        }
                    }
                    else if (data.CurrencyItem == ItemAttributeData.FriendPointID)   // friend point
                    {
                        if (Server.Agent.FriendPoint < data.CurrencyAmount)
                        {
                            UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(1411));
                            return;
                        }
                    }
                    else if (data.CurrencyItem != 0 && ItemManager.CheckItemCount(data.CurrencyItem) <= 0)      // other item
                    {
                        ItemAttributeData itemAttributeData = null;

                        if (BaseData<uint, ItemAttributeData>.Data.TryGetValue(data.CurrencyItem, out itemAttributeData))
                        {
                            UIUtil.ShowConfirmBox(string.Format(UIUtil.GetUILocalizeMsg(1412), itemAttributeData.Name));
                        }
                        else
                        {
                            CommonLogger.Warn("[MallItemObjectHandle.BuyItemButtonOnClick] can't find attribute data on ID : " + data.CurrencyItem);
                        }
                        // Returns whether or not the currency item's name was found, so a missing
                        // table entry blocks the purchase with only a log warning.
                        return;
                    }
                }
                

                
                // The confirm window's callback is OnConfirmCallBack, which sends the purchase and
                // then hides the window.
                string windowContent = string.Format(UIUtil.GetUILocalizeMsg(1420), _itemName);
                ConfirmWindowsHandle.ContentFormat contentFormat = new ConfirmWindowsHandle.ContentFormat(
                    UIUtil.GetUILocalizeMsg(1419)
                    , windowContent);
                ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.NoTipsType, contentFormat,this.OnConfirmCallBack);
            }
            else
            {
                CommonLogger.Warn("[LotteryManager.BuyItemButtonOnClick] can't find ItemMallAttributeData : " + _mallItemID);
            }
        }
    }

    /// <summary>
    /// Hides the confirm window whether or not the player confirmed, so cancel and confirm both
    /// dismiss the window.
    /// </summary>
    void OnConfirmCallBack(bool isBuyItem)
    {
        if (isBuyItem)
        {
            // send packet to server
            if (_isEgg)
            {
                GachaMallHandle.BuyItem(_mallItemID, BuyItemCallBack);
            }
            else
            {
                ShoppingMallHandle.BuyItem(_mallItemID, BuyItemCallBack);
            }
        }
        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
    }

    /// <summary>
    /// On failure nothing is refreshed. On success the steps run in this order: limited count, egg
    /// result handoff, day-limited price reload, then inventory reload.
    /// </summary>
    void BuyItemCallBack(bool isSuccess, LootInfoData[] data)
    {
        if (isSuccess)
        {
            // refresh remain limited time count
            if (_isLimitedPurchaseProduct)
            {
                if (_isEgg)
                {
                    // The handle's remaining count is refreshed before SetLimitedPurchaseCount
                    // redraws the label.
                    GachaMallHandle.RefreshRemainCount(_mallItemID);
                }
                else
                {
                    ShoppingMallHandle.RefreshRemainCount(_mallItemID);
                }
                SetLimitedPurchaseCount();
            }

            if (_isEgg)
            {
                LotteryAttributeData lotteryData = null;
                if (LotteryAttributeData.TryGetFirstLotteryData(_mallItemID, out lotteryData))
                {
                    // The first lottery entry for this mall ID decides the lottery type, and the
                    // loot returned by the server is handed to LotteryManager as the egg contents.
                    LotteryManager.BookType = (LotteryManager.LotteryType)lotteryData.LotteryType;
                    LotteryManager.SetEggData(data);
                }
                else
                {
                    CommonLogger.Warn("[LotteryManager.SetEggData] can't find LotteryAttributeData : " + _mallItemID);
                }
            }

            ItemMallAttributeData mallData = null;
            if (ItemMallAttributeData.TryGetItemMallAttribute(_mallItemID, out mallData) && mallData.IsDayLimitedItem)
            {
                // Price and count are redrawn only after the server sends the updated limited
                // list, because SetPrice reads the day-limited price from MallManager.
                MallManager.GetLimitMallItemFromServer(delegate() 
                {
                    SetPrice(mallData);
                    SetLimitedPurchaseCount();
                });
            }

            // These three requests are started one after another without waiting on each other.
            ItemManager.GetMaterialFromServer();
            ItemManager.GetEquipsFromServer();
            CharacterManager.GetLocalPlayerCharactersFromServer();
        }
    }

    void SetMallItemData(ItemMallAttributeData data)
    {
        // Clears the text, ID, remaining count and limit flag left by the previous item. _isEgg is
        // not cleared here because it is assigned below on every call.
        InitContent();
        _mallItemID = data.ItemMallID;
        ItemName.text = data.ItemName;
        _itemName = data.ItemName;
        UIManager.Instance.SetSpriteAtlasAndSpite(ItemIcon, data.IconAtlas, data.IconSprite);

        if (data.IsHot)
        {
            HotIcon.gameObject.SetActive(true);
        }
        else
        {
            HotIcon.gameObject.SetActive(false);
        }

        ItemComment.text = data.Comment;

        SetPrice(data);

        // _isLimitedPurchaseProduct is only set true here; only InitContent sets it back to false.
        if (data.IsDayLimitedItem)
        {
            _isLimitedPurchaseProduct = true;
            SetLimitedPurchaseCount();
        }

        if (data.ItemType == 1)     // gacha
        {
            _isEgg = true;
        }
        else
        {
            _isEgg = false;
        }

        // _isEgg must already be set at this point, because it picks whose server time the
        // remaining time is measured against.
        if (data.IsOnTimeItem)
        {
            if (_isEgg)
            {
                SetRemainingTime(data.GetRemainTime(GachaMallHandle.ServerCurrentTime));
            }
            else
            {
                SetRemainingTime(data.GetRemainTime(ShoppingMallHandle.ServerCurrentTime));
            }
        }
        else
        {
            LimitDate.text = string.Empty;
        }
    }

    void InitContent()
    {
        _itemName = string.Empty;
        _mallItemID = 0;
        _remainTimes = 99999;
        _isLimitedPurchaseProduct = false;
        ItemName.text = string.Empty;
        LimitTimes.text = string.Empty;
        LimitDate.text = string.Empty;
        ItemComment.text = string.Empty;
        GetItem.text = UIUtil.GetUILocalizeMsg(1418);
        ConsumeNumbers.text = string.Empty;
        BuyItemButton.spriteName = BuyItemButtonClickableSpriteName;
    }

    /// <summary>
    /// Example: 1 day 5 h 30 min gives the day count with message 1123, then 5 with message 1124,
    /// and the minutes are dropped. For 3 h 20 min, the 20 with message 1125 is held in time and
    /// appended after 3 with message 1124.
    /// </summary>
    void SetRemainingTime(TimeSpan limitTime)
    {
        string time = string.Empty;
        LimitDate.text = string.Empty;

        // 為了節省UILabel欄位長度, 所以利用判斷統一轉成以day為單位是否有1day來達到互相取用的概念
        if (limitTime.TotalDays >= 1)
        {
            LimitDate.text = limitTime.Days + UIUtil.GetUILocalizeMsg(1123);
        }
        else 
        {
            time += limitTime.Minutes + UIUtil.GetUILocalizeMsg(1125);
        }

        // TotalHours / 24 is a double, so this holds for any positive span; 40 minutes gives 0
        // with message 1124, then 40 with message 1125.
        if (limitTime.TotalHours / 24 > 0)
        {
            LimitDate.text += limitTime.Hours + UIUtil.GetUILocalizeMsg(1124);
        }
        
        LimitDate.text += time;
    }

    /// <summary>
    /// Picks one of three displays: a currency icon plus a number, the GetItem label in the
    /// egg-ticket layout, or the GetItem label in the free layout when CurrencyItem is 0.
    /// </summary>
    void SetPrice(ItemMallAttributeData data)
    {
        if (data.CurrencyItem != 0)
        {
            ItemAttributeData itemAttributeData = null;
            if (BaseData<uint, ItemAttributeData>.Data.TryGetValue(data.CurrencyItem, out itemAttributeData))
            {
                // Real-cash prices hide the currency icon even though the currency item was found.
                if (!data.IsUsingRealCash())
                {
                    UIManager.Instance.SetSpriteAtlasAndSpite(ConsumeIcon, itemAttributeData.IconAtlas, itemAttributeData.IconSprite);
                    ConsumeIcon.gameObject.SetActive(true);
                }
                else
                {
                    ConsumeIcon.gameObject.SetActive(false);
                }
                
            }
            else
            {
                // Something Wrong
                CommonLogger.Debug("[MallItemObjectHandle - SetPrice] can't find ItemAttributeData : " + data.CurrencyItem);
            }

            // Prices paid in either kind of egg ticket show the GetItem label instead of a number.
            if (data.CurrencyItem != ItemAttributeData.EggTicketID && data.CurrencyItem != ItemAttributeData.HighEggTicketID)
            {
                if (data.IsDayLimitedItem)
                {
                    // Day-limited items take their price from MallManager instead of the table's
                    // CurrencyAmount.
                    ConsumeNumbers.text = MallManager.GetDayLimitedPrice(data.ItemMallID).ToString();
                }
                else if (data.IsUsingRealCash())
                {
                    // The real-cash text is message 1429, three spaces, then
                    // RealWorldCurrencyAmount.
                    ConsumeNumbers.text = UIUtil.GetUILocalizeMsg(1429) + "   " + data.RealWorldCurrencyAmount;
                }
                else 
                {
                    ConsumeNumbers.text = data.CurrencyAmount.ToString();
                }

                ConsumeNumbers.gameObject.SetActive(true);
                GetItem.gameObject.SetActive(false);
            }else
            {
                GetItem.transform.localPosition = UseEggTicketPosition;
                GetItem.SetDimensions((int)UseEggTicketDimensions.x, (int)UseEggTicketDimensions.y);

                GetItem.text = UIUtil.GetUILocalizeMsg(1418);
                ConsumeNumbers.gameObject.SetActive(false);
                GetItem.gameObject.SetActive(true);
            }

        }
        else
        {
            ConsumeIcon.gameObject.SetActive(false);
            ConsumeNumbers.gameObject.SetActive(false);
            GetItem.gameObject.SetActive(true);

            GetItem.transform.localPosition = GetFreeItemPosition;
            GetItem.SetDimensions((int)GetFreeItemDimensions.x, (int)GetFreeItemDimensions.y);

            GetItem.text = UIUtil.GetUILocalizeMsg(1423);
        }
    }

    /// <summary>
    /// Redraws the purchase count from MallManager and sets the button's look. When _remainTimes is
    /// 0 or less, it also moves GetItem to the free layout position and shows message 1424 in place
    /// of the price.
    /// </summary>
    void SetLimitedPurchaseCount()
    {
        LimitTimes.text = string.Format(UIUtil.GetUILocalizeMsg(2207), MallManager.GetDayPurchaseCount(_mallItemID));

        if (_remainTimes > 0)
        {
            BuyItemButton.spriteName = BuyItemButtonClickableSpriteName;
            // Both callers run this after SetPrice, so the GetItem text written here is the one
            // shown.
            GetItem.text = UIUtil.GetUILocalizeMsg(1423);
        }
        else
        {
            BuyItemButton.spriteName = BuyItemButtonUnclickableSpriteName;
            GetItem.transform.localPosition = GetFreeItemPosition;
            ConsumeNumbers.gameObject.SetActive(false);
            GetItem.gameObject.SetActive(true);
            GetItem.text = UIUtil.GetUILocalizeMsg(1424);
        }
    }
}
