/*
 * Runs a shop panel that groups mall items by category into tabs and keeps a local server clock
 * ticking. It waits for the server's current time and per-day purchase limits before showing a
 * tab. Opening builds the lists and subscribes one-shot handlers; each handler unregisters itself,
 * sets its flag and calls CheckServerReturn, which opens the remembered or first tab once both
 * flags are set. The time reply also finds a requested product and marks tabs whose sale rate
 * changed. In check-only mode it tells a caller whether that product is listed. Static helpers
 * read daily remaining counts and send purchases whose results go to queued callbacks.
 */
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShoppingMallHandle : MonoBehaviour
{
    #region const

    /// <summary>
    /// This is the offset between tab index and mall category: tab 0 shows category 1 and tab 4
    /// shows category 5. With five tab buttons, only categories 1 to 5 get a tab.
    /// </summary>
    private const int _mallTypeIndex = 1;
    #endregion

    #region Static Variable
    /// <summary>
    /// Static so ServerCurrentTime can be read without an instance. It is set from the server reply
    /// and then advanced by Update one second at a time.
    /// </summary>
    private static System.DateTime _serverCurrentTime;
    #endregion

    #region Public Variable
    public TweenAlpha MainInfoAlpha;
    public GameObject LeftScrollViewTips;
    public GameObject RightScrollViewTips;
    public UIPanel MallItemList;
    public UILoopScrollView LoopSV;
    public UIJellyButtonHandle[] MallsTabButton = new UIJellyButtonHandle[5];
    public GameObject[] MallsTabHint = new GameObject[5];
    #endregion

    #region Private Variable
    /// <summary>
    /// Game-time mark for the local server clock's next one-second step.
    /// </summary>
    private float _timer = 0;
    /// <summary>
    /// Maps a category to its item list; ResetMallList rebuilds it on each open.
    /// </summary>
    private Dictionary<int, List<ItemMallAttributeData>> _mallList
         = new Dictionary<int, List<ItemMallAttributeData>>();
    /// <summary>
    /// Maps a mall item ID to its remaining daily count; each day-limit reply replaces it
    /// wholesale.
    /// </summary>
    private Dictionary<ulong, int> _limitMallItem
        = new Dictionary<ulong, int>();
    private GameObject _currentTabs;
    /// <summary>
    /// Each BuyItem call appends its callback to this multicast chain. The whole chain is invoked
    /// once, then reset to a no-op, when a purchase reply arrives. Starting as a no-op lets it be
    /// invoked without a null check.
    /// </summary>
    private System.Action<bool, LootInfoData[]> _onReceiveBuyItemCallBack
        = new System.Action<bool, LootInfoData[]>((a, b) => { });
    /// <summary>
    /// -1 means no tab has been shown yet, so CheckServerReturn picks tab 0 and OnEnable skips
    /// reselecting.
    /// </summary>
    private int _currentTabsIndex = -1;
    private bool _isReceiveCurrentTime = false;
    private bool _isReceiveLimitMallItem = false;

    /// <summary>
    /// Holds the requested item ID or mall ID (0 means none), whether the scan in OnGetCurrentTime
    /// found a match, and the match's index within its category list. All of it is cleared after
    /// the view jumps to the product or after a check-only answer.
    /// </summary>
    private bool _isFindSpecifyProduct = false;
    private int _specifyProductPriority = 0;
    private uint _specifyProductItemID = 0;
    private ulong _specifyProductMallID = 0;

    /// <summary>
    /// True during a CheckProductOnSell round; the time reply then answers _checkOnSellCallback
    /// instead of showing a tab.
    /// </summary>
    private bool _isCheckOnSell;
    private System.Action<bool> _checkOnSellCallback = new System.Action<bool>((a) => { });
    #endregion

    #region Public Action

    /// <summary>
    /// CheckSellRateChange invokes this when a positive sale rate differs from the stored one.
    /// </summary>
    public Action SellRateChangeHandler = new Action(() => { });
    #endregion

    #region Property
    private static ShoppingMallHandle _instance = null;
    /// <summary>
    /// Falls back to a scene search. If that finds nothing, it asks UIManager to create the shop
    /// panel and deactivates it, so callers get an instance without the panel showing.
    /// </summary>
    public static ShoppingMallHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ShoppingMallHandle)) as ShoppingMallHandle;
                if (_instance == null)
                {
                    UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_ShoppingMall);
                    _instance = FindObjectOfType(typeof(ShoppingMallHandle)) as ShoppingMallHandle;
                    _instance.gameObject.SetActive(false);
                }
            }
            return _instance;
        }
    }

    public static System.DateTime ServerCurrentTime
    {
        get { return _serverCurrentTime; }
        private set { _serverCurrentTime = value; }
    }
    #endregion

    #region Public Method
    public void Init()
    {
        ResetMallList();
    }

    public void OpenShoppingMallUI()
    {
        // Rebuilding first gives the reply handlers' scans the current attribute data.
        ResetMallList();
        Server.Agent.OnGetCurrentTime += OnGetCurrentTime;
        Server.Agent.OnResMallDayLimited += OnReceiveLimitMallItem;
        // The handlers are attached before any request goes out. The time and day-limit requests
        // are sent through GameNetwork.InitRetry only after MallManager's own limit fetch
        // completes.
        MallManager.GetLimitMallItemFromServer(() =>
            GameNetwork.InitRetry(ReqShoppingMallInfo));
    }

    public void OpenShoppingMallUI(uint itemID)
    {
        // A nonzero ID makes the time reply look for a matching product, open its tab and jump to
        // its row.
        _specifyProductItemID = itemID;
        OpenShoppingMallUI();
    }

    public void OpenShoppingMallUI(ulong mallID)
    {
        _specifyProductMallID = mallID;
        OpenShoppingMallUI();
    }

    public void CheckProductOnSell(uint itemID, System.Action<bool> isOnSell)
    {
        if (isOnSell != null)
        {
            // Callbacks accumulate, so every check pending at the next time reply gets the same
            // answer.
            _checkOnSellCallback += isOnSell;
        }
        else
        {
            // The round still runs without a callback; the answer then reaches only the no-op.
            CommonLogger.Error("[ShoppingMallHandle.CheckProductOnSell] need call back to know is on sell or not.");
        }
        _isCheckOnSell = true;
        OpenShoppingMallUI(itemID);
    }

    public void CheckSellRateChange()
    {
        // Returns at the first mismatch, so SellRateChangeHandler fires at most once per call;
        // items without a positive rate are ignored. Example: a stored 0.8 against a current 0.7
        // fires it. An item never opened reads the PlayerPrefs default of 0, so any positive rate
        // counts as changed.
        foreach (var items in _mallList.Values)
        {
            for (int i = 0; i < items.Count; i++)
            {
                ItemMallAttributeData item = items[i];
                if (item != null && item.OnSellRate > 0)
                {
                    if (item.OnSellRate != PlayerPrefs.GetFloat(item.ItemMallID + "_" + item.ItemName))
                    {
                        SellRateChangeHandler();
                        return;
                    }
                }
            }
        }
    }

    public static int CheckRemainCount(ulong itemMallID)
    {
        // Returns -1 when no day-limit data is loaded. When data is loaded but the ID is absent,
        // TryGetValue sets the out value to 0, so the result is 0 rather than -1.
        int result = -1;
        if (Instance._limitMallItem.Count != 0)
        {
            Instance._limitMallItem.TryGetValue(itemMallID, out result);
        }
        else
        {
            CommonLogger.Debug("[ShoppingMallHandle] : _limitMallItem is empty.");
        }
        return result;
    }

    public static void BuyItem(uint itemMallID, Action<bool, LootInfoData[]> callBack)
    {
        // The callback is queued on the shared chain even if the attribute lookup below fails and
        // no request is sent.
        if (callBack != null)
        {
            Instance._onReceiveBuyItemCallBack += callBack;
        }

        ItemMallAttributeData data;
        if (ItemMallAttributeData.TryGetItemMallAttribute(itemMallID, out data))
        {
            // Before the purchase request, each branch passes GameNetwork.InitTimeOut an action
            // that fetches again the data matching the item type.
            switch ((MallServieceEnum)data.ItemType)
            {
                case Zenlebex.Sqs.Common.MallServieceEnum.Item:
                    GameNetwork.InitTimeOut(() => ItemManager.GetMaterialFromServer());
                    break;
                case Zenlebex.Sqs.Common.MallServieceEnum.Equip:
                    GameNetwork.InitTimeOut(() => ItemManager.GetEquipsFromServer());
                    break;
                case Zenlebex.Sqs.Common.MallServieceEnum.Char:
                    GameNetwork.InitTimeOut(() => CharacterManager.GetLocalPlayerCharactersFromServer());
                    break;
                case Zenlebex.Sqs.Common.MallServieceEnum.Egg:
                    // This replaces the whole callback chain with a no-op, dropping the callback
                    // queued just above as well, so no caller receives an egg purchase reply.
                    Instance._onReceiveBuyItemCallBack = new Action<bool, LootInfoData[]>((a, b) => { });//Do Nothing
                    break;
                default:
                    // The fetches run in sequence: materials, then equips, then characters. A
                    // confirm box is shown after the last one.
                    GameNetwork.InitTimeOut(() =>//保險用 其他type一律重拿
                    {
                        ItemManager.GetMaterialFromServer(() =>
                        {
                            ItemManager.GetEquipsFromServer(() =>
                            {
                                CharacterManager.GetLocalPlayerCharactersFromServer(() => UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(1)));
                            });
                        });
                    });
                    break;
            }
            Server.Agent.ReqBuyItemMall(itemMallID);
        }
    }

    public static void RefreshRemainCount(ulong itemMallID)
    {
        int remainCount = -1;
        // An absent ID is left alone. A present count drops by one, e.g. 3 becomes 2; 0 becomes
        // -1, which CheckRemainCount then returns just as it does when no data is loaded.
        if (Instance._limitMallItem.TryGetValue(itemMallID, out remainCount))
        {
            remainCount -= 1;
            Instance._limitMallItem.Remove(itemMallID);
            Instance._limitMallItem.Add(itemMallID, remainCount);
        }
    }
    #endregion

    #region Unity Callback
    void Awake()
    {
        _instance = this;
        // Tabs stay hidden until MallsTabButtonOnClick activates the ones whose category has
        // items.
        for (int index = 0; index < MallsTabButton.Length; index++)
        {
            MallsTabButton[index].gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        // When re-enabled after a tab was shown, reselects that tab from the lists already held
        // and replays the fade. The first open instead waits for CheckServerReturn.
        if (_currentTabsIndex != -1)
        {
            MallsTabButtonOnClick(MallsTabButton[_currentTabsIndex].gameObject);
            MainInfoAlpha.PlayForward();
        }
    }

    void Start()
    {
        // Subscribed once per lifetime rather than per open, so purchase replies are handled
        // across openings; OnDestroy removes it.
        Server.Agent.OnResBuyItemMall += OnReceiveBuyItemCallBack;
        for (int index = 0; index < MallsTabButton.Length; index++)
        {
            UIEventListener.Get(MallsTabButton[index].gameObject).onClick += MallsTabButtonOnClick;

            MallsTabButton[index].gameObject.SetActive(false);
        }
        MallItemList.depth = 21;
    }

    void Update()
    {
        // Adds at most one second per frame. With _timer at 100.3, once game time passes 100.3 the
        // clock gains a second and _timer becomes 101.3. After a gap longer than a second, the
        // clock catches up one second per frame. It runs only while the panel is enabled.
        if (_timer < TimeService.CurrentGameTime)
        {
            _serverCurrentTime = _serverCurrentTime.AddSeconds(1);
            _timer++;
        }
    }

    void OnDisable()
    {
        // Drops handlers whose reply may not have arrived yet, and resets both flags so the next
        // open waits for fresh replies.
        Server.Agent.OnGetCurrentTime -= OnGetCurrentTime;
        Server.Agent.OnResMallDayLimited -= OnReceiveLimitMallItem;
        MainInfoAlpha.ResetToBeginning();
        _isReceiveCurrentTime = false;
        _isReceiveLimitMallItem = false;
        for (int index = 0; index < MallsTabButton.Length; index++)
        {
            MallsTabButton[index].gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        Server.Agent.OnResBuyItemMall -= OnReceiveBuyItemCallBack;
        for (int index = 0; index < MallsTabButton.Length; index++)
        {
            UIEventListener.Get(MallsTabButton[index].gameObject).onClick -= MallsTabButtonOnClick;
        }
    }
    #endregion

    #region Private Method
    private void ReqShoppingMallInfo()
    {
        Server.Agent.ReqCurrentTime();
        Server.Agent.ReqMallDayLimited();
    }

    /// <summary>
    /// If the clicked tab's category has no list, no tab is pressed, _currentTabsIndex is unchanged
    /// and the list view keeps its old rows.
    /// </summary>
    private void MallsTabButtonOnClick(GameObject go)
    {
        _currentTabs = go;

        int key = -1;
        GameObject button = null;
        List<ItemMallAttributeData> itemMallAttributeDatas = null;
        for (int index = 0; index < MallsTabButton.Length; index++)
        {
            // A tab whose category has no items stays hidden.
            key = index + _mallTypeIndex;
            button = MallsTabButton[index].gameObject;
            if (_mallList.TryGetValue(key, out itemMallAttributeDatas))
            {
                button.SetActive(true);
                if (go == button)
                {
                    _currentTabsIndex = index;
                    MallsTabButton[index].SetPressed();
                    LoopSV.SetDatas(new System.Collections.ArrayList(itemMallAttributeDatas));
                    if (MallsTabHint[index].activeSelf)
                        MallsTabHint[index].SetActive(false);

                    #region CheckRateIcon
                    // Storing each sale rate marks it as seen, so OnGetCurrentTime and
                    // CheckSellRateChange stop flagging it until the rate changes. The key is the
                    // item mall ID, an underscore, then the item name.
                    for (int j = 0; j < itemMallAttributeDatas.Count; j++)
                    {
                        ItemMallAttributeData itemMallAttributeData = itemMallAttributeDatas[j];
                        if (itemMallAttributeData.OnSellRate > 0)
                        {
                            PlayerPrefs.SetFloat(itemMallAttributeData.ItemMallID + "_" + itemMallAttributeData.ItemName, itemMallAttributeData.OnSellRate);
                        }
                    }
                    #endregion
                }
                else
                    MallsTabButton[index].SetNormal();
            }
        }
        // Jumps only when the scan in OnGetCurrentTime found the product. _specifyProductPriority
        // is its index in the list just loaded, and clearing the state afterwards keeps later tab
        // clicks from jumping.
        if (_specifyProductItemID != 0 || _specifyProductMallID != 0)
        {
            if (_isFindSpecifyProduct)
            {
                LoopSV.JumpToTarget(_specifyProductPriority);
                _isFindSpecifyProduct = false;
                _specifyProductPriority = 0;
                _specifyProductItemID = 0;
                _specifyProductMallID = 0;
            }
        }
    }

    private void OnGetCurrentTime(DateTime currentTime)
    {
        #region Unregister
        // Removed on the first reply, so later time replies do not repeat the scan until the next
        // open subscribes again.
        Server.Agent.OnGetCurrentTime -= OnGetCurrentTime;
        #endregion
        _serverCurrentTime = currentTime;
        // Sets the clock's game-time mark so Update counts from this reply.
        _timer = TimeService.CurrentGameTime;

        #region FillInCurrentEvent&StartRedirect
        foreach (var key in _mallList.Keys)
        {
            var mallList = _mallList[key];
            for (int index = 0; index < mallList.Count; index++)
            {
                var item = mallList[index];
                if (item != null && key > 0)
                {
                    //QuickSell
                    if (item.IsOnTimeItem)
                        if (item.GetRemainTime(currentTime).TotalSeconds <= 0)
                        {
                            CommonLogger.Warn("[CachaMallHandle : OnGetCurrentTime] Product is over time " + item.ItemMallID);
                            // A skipped expired item gets no hint and cannot match the requested
                            // product, but it stays in the list that is shown.
                            continue;
                        }
                    //Hint Button
                    if (item.OnSellRate > 0)
                    {
                        if (item.OnSellRate != PlayerPrefs.GetFloat(item.ItemMallID + "_" + item.ItemName))
                        {
                            // Converts the category to a tab index, e.g. category 3 lights
                            // MallsTabHint[2].
                            int tabsIndex = key - _mallTypeIndex;
                            if (!MallsTabHint[tabsIndex].activeSelf)
                                MallsTabHint[tabsIndex].SetActive(true);
                        }
                    }
                    //SpecifiedItemPosition
                    if (_specifyProductItemID != 0 || _specifyProductMallID != 0)
                    {
                        if (!_isFindSpecifyProduct)
                        {
                            // Only the first match is kept. It moves _currentTabsIndex to that
                            // product's tab, so CheckServerReturn opens that tab.
                            if (item.ItemTypeID == _specifyProductItemID || item.ItemMallID == _specifyProductMallID)
                            {
                                _currentTabsIndex = key - _mallTypeIndex;
                                _specifyProductPriority = index;
                                _isFindSpecifyProduct = true;
                            }
                        }
                    }
                }
                else
                {
                    CommonLogger.Warn("Plz check AttributeData : Category must have value or AttributeData is null");
                }
            }
        }
        #endregion
        if (_isCheckOnSell)
        {
            // In check-only mode the panel is not filled: _isReceiveCurrentTime stays false, so
            // CheckServerReturn from the day-limit reply does nothing this round.
            GameNetwork.DeInit();
            if (_specifyProductItemID != 0 || _specifyProductMallID != 0)
            {
                if (_isFindSpecifyProduct)
                {
                    // The answer is true only when an ID was given and a non-expired match was
                    // found.
                    _checkOnSellCallback(true);
                    _isFindSpecifyProduct = false;
                    _specifyProductPriority = 0;
                    _specifyProductItemID = 0;
                    _specifyProductMallID = 0;
                }
                else
                {
                    _checkOnSellCallback(false);
                }
            }
            else
            {
                _checkOnSellCallback(false);
            }

            _isCheckOnSell = false;
            // Every queued check callback is answered once and then discarded.
            _checkOnSellCallback = new Action<bool>((a) => { });
        }
        else
        {
            _currentTabs = null;
            _isReceiveCurrentTime = true;
            CheckServerReturn();
        }
    }

    private void OnReceiveLimitMallItem(MallDayLimitedData[] dayLimitedData)
    {
        #region Unregister
        Server.Agent.OnResMallDayLimited -= OnReceiveLimitMallItem;
        #endregion

        // Replaces the earlier counts; a duplicate ID within one reply makes Dictionary.Add throw
        // ArgumentException.
        _limitMallItem.Clear();
        for (int i = 0; i < dayLimitedData.Length; i++)
        {
            _limitMallItem.Add(dayLimitedData[i].ItemMallID, dayLimitedData[i].RemainCount);
        }

        _isReceiveLimitMallItem = true;
        CheckServerReturn();
    }

    private void OnReceiveBuyItemCallBack(bool isSuccess, LootInfoData[] data)
    {
        // While the panel is inactive the reply is ignored. Queued callbacks are neither invoked
        // nor cleared, so they wait for the next reply.
        if (!gameObject.activeSelf)
        {
            return;
        }

        _onReceiveBuyItemCallBack(isSuccess, data);
        _onReceiveBuyItemCallBack = new Action<bool, LootInfoData[]>((a, b) => { });
        GameNetwork.DeInit();
    }

    /// <summary>
    /// Initial Mall List
    /// </summary>
    private void ResetMallList()
    {
        _mallList.Clear();
        var itemsEnumerator = ItemMallAttributeData.GetItems();
        List<ItemMallAttributeData> itemMallAttributeDatas = null;
        while (itemsEnumerator.MoveNext())
        {
            ItemMallAttributeData value = itemsEnumerator.Current.Value;
            // Null entries, entries with ItemType 1, categories of 0 or below, hidden items and
            // duplicates are all left out. Each list keeps the enumeration order, which sets row
            // order and the indices used for jumping.
            if (value == null || value.ItemType == 1)
                continue;
            int category = (int)value.Category;
            if (category > 0)
            {
                if (!_mallList.TryGetValue(category, out itemMallAttributeDatas))
                {
                    itemMallAttributeDatas = new List<ItemMallAttributeData>();
                    _mallList.Add(category, itemMallAttributeDatas);
                }
                if (!itemMallAttributeDatas.Contains(value) && !value.IsHide)
                {
                    itemMallAttributeDatas.Add(value);
                }
            }
        }
    }

    /// <summary>
    /// Check Server's feedback
    /// </summary>
    private void CheckServerReturn()
    {
        // Both reply handlers call this, but only the second to arrive passes the check, so a tab
        // is shown only once both the time and the day limits are in.
        if (_isReceiveLimitMallItem && _isReceiveCurrentTime)
        {
            if (_currentTabsIndex < 0)
            {
                MallsTabButtonOnClick(MallsTabButton[0].gameObject);
                MainInfoAlpha.PlayForward();
            }
            else
            {
                MallsTabButtonOnClick(MallsTabButton[_currentTabsIndex].gameObject);
                MainInfoAlpha.PlayForward();
            }
            GameNetwork.DeInit();
        }
    }
    #endregion
}
