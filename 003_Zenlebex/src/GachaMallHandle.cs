/*
 * Runs the gacha mall screen. It groups the mall catalog into category tabs, fetches the server
 * time and the daily purchase limits, and waits for both replies before it fills the looping
 * scroll view with the chosen tab. OpenGachaMallUI rebuilds the catalog, subscribes one-shot
 * handlers for the time and limit replies, and starts the requests. OnGetCurrentTime then lights
 * sale-rate hints and looks for a requested product, and CheckServerReturn opens a tab once both
 * replies are in. CheckProductOnSell takes the same path but answers through a callback instead of
 * showing a tab. Purchases go through the static BuyItem, whose callbacks build up until the
 * server's buy reply runs them once and clears them.
 */
using UnityEngine;
using System.Collections;
using System;
using Zenlebex.Sqs.Common;
using System.Collections.Generic;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework.Logging;

public class GachaMallHandle : MonoBehaviour
{
    private const int _mallTypeIndex = 101;                 //101點券活動 102 金幣活動 103 寶石活動 104 友情點數活動 105 修煉點數活動
    /// <summary>
    /// Tab i shows category _mallTypeIndex + i, so index 2 shows 103. A tab stays hidden until
    /// _mallList has an entry for its category.
    /// </summary>
    public UIJellyButtonHandle[] MallsTabButton = new UIJellyButtonHandle[5];
    /// <summary>
    /// Hint for tab i, shown when an item in that category has a positive sale rate that differs
    /// from the rate saved in PlayerPrefs.
    /// </summary>
    public GameObject[] MallsTabHint = new GameObject[5];
    public TweenAlpha MainInfoAlpha;
    public GameObject LeftScrollViewTips;
    public GameObject RightScrollViewTips;
    public UIPanel MallItemList;
    public UILoopScrollView LoopSV;

    /// <summary>
    /// Category to the list of items that ResetMallList keeps (ItemType 1, not hidden). A category
    /// can map to an empty list when all of its items are hidden, and its tab still shows.
    /// </summary>
    private Dictionary<int, List<ItemMallAttributeData>> _mallList = new Dictionary<int, List<ItemMallAttributeData>>();
    /// <summary>
    /// Item mall ID to purchases left today. The daily-limit reply replaces the whole map, and
    /// RefreshRemainCount lowers one entry locally.
    /// </summary>
    private Dictionary<ulong, int> _limitMallItem = new Dictionary<ulong, int>();
    /// <summary>
    /// Multicast delegate that BuyItem adds to. It is reset to an empty delegate rather than null
    /// so that it can always be invoked.
    /// </summary>
    private Action<bool, LootInfoData[]> _onReceiveBuyItemCallBack = delegate { };
    /// <summary>
    /// Static, so every instance shares one clock. Update moves it forward from the value that
    /// OnGetCurrentTime stored.
    /// </summary>
    private static DateTime _serverCurrentTime;                           //server時間
    /// <summary>
    /// Game time in seconds up to which the server clock has been moved forward.
    /// </summary>
    private float _timer;
    /// <summary>
    /// -1 means no tab has been chosen yet, so CheckServerReturn opens tab 0 and OnEnable does
    /// nothing.
    /// </summary>
    private int _currentTabsIndex = -1;
    private GameObject _currentTabs;

    /// <summary>
    /// Both flags must be true before CheckServerReturn shows anything. OnDisable clears them so
    /// that the next open waits for fresh replies.
    /// </summary>
    private bool _isReceiveCurrentTime;
    private bool _isReceiveLimitMallItem;

    /// <summary>
    /// Requested-product state. A zero ID means no request. _specifyProductPriority is the
    /// product's index in its category list and is used to scroll to it.
    /// </summary>
    private bool _isFindSpecifyProduct;
    private int _specifyProductPriority;
    private uint _specifyProductItemID;
    private ulong _specifyProductMallID;

    /// <summary>
    /// When true, OnGetCurrentTime answers _checkOnSellCallback instead of showing a tab.
    /// </summary>
    private bool _isCheckOnSell;
    private Action<bool> _checkOnSellCallback = delegate { };
    public Action SellRateChangeHandler = delegate { };

    #region Properties
    private static GachaMallHandle _instance;
    public static GachaMallHandle Instance
    {
        get
        {
            // With no instance in the scene, creates the mall panel and keeps it inactive, so
            // reading Instance never opens the mall on screen.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GachaMallHandle)) as GachaMallHandle;
                if (_instance == null)
                {
                    UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_GachaMall);
                    _instance = (GachaMallHandle)FindObjectOfType(typeof(GachaMallHandle));
                    _instance.gameObject.SetActive(false);
                }
            }

            return _instance;
        }
    }

    public static DateTime ServerCurrentTime
    {
        get { return _serverCurrentTime; }
        private set { _serverCurrentTime = value; }
    }
    #endregion

    #region Override Methods
    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        _instance = this;
        // Tabs stay hidden until MallsTabButtonOnClick shows the ones that have data.
        for (int i = 0; i < MallsTabButton.Length; i++)
        {
            MallsTabButton[i].gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        // Reopening shows the last tab again. On the first open the index is -1, so the list waits
        // for CheckServerReturn.
        if (_currentTabsIndex != -1)
        {
            MallsTabButtonOnClick(MallsTabButton[_currentTabsIndex].gameObject);
            MainInfoAlpha.PlayForward();
        }
    }

    /// <summary>
    /// Start is called on the frame when a script is enabled just before
    /// any of the Update methods is called the first time.
    /// </summary>
    void Start()
    {
        Server.Agent.OnResBuyItemMall += OnReceiveBuyItemCallBack;

        for (int i = 0; i < MallsTabButton.Length; i++)
        {
            UIEventListener.Get(MallsTabButton[i].gameObject).onClick += MallsTabButtonOnClick;
            MallsTabButton[i].gameObject.SetActive(false);
        }

        MallItemList.depth = 21;
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        // Adds one second per frame while game time is ahead of _timer. Example: with _timer 100
        // and game time 102.5, three frames add 1 second each and _timer ends at 103.
        if (_timer < TimeService.CurrentGameTime)
        {
            ServerCurrentTime = _serverCurrentTime.AddSeconds(1);
            _timer++;
        }
    }

    /// <summary>
    /// This function is called when the behaviour becomes disabled or inactive.
    /// </summary>
    void OnDisable()
    {
        // Drops handlers for replies that may still be pending, so a closed mall ignores them.
        Server.Agent.OnGetCurrentTime -= OnGetCurrentTime;
        Server.Agent.OnResMallDayLimited -= OnReceiveLimitMallItem;

        MainInfoAlpha.ResetToBeginning();

        _isReceiveCurrentTime = false;
        _isReceiveLimitMallItem = false;

        for (int i = 0; i < MallsTabButton.Length; i++)
        {
            MallsTabButton[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// This function is called when the MonoBehaviour will be destroyed.
    /// </summary>
    void OnDestroy()
    {
        Server.Agent.OnResBuyItemMall -= OnReceiveBuyItemCallBack;

        for (int i = 0; i < MallsTabButton.Length; i++)
        {
            UIEventListener.Get(MallsTabButton[i].gameObject).onClick -= MallsTabButtonOnClick;
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Init this instance.
    /// </summary>
    public void Init()
    {
        ResetMallList();
    }

    /// <summary>
    /// Open gacha mall UI.
    /// </summary>
    public void OpenGachaMallUI()
    {
        // Rebuilds the catalog, then subscribes before sending the requests so that no reply is
        // missed. Each handler unsubscribes itself after one reply.
        ResetMallList();

        Server.Agent.OnGetCurrentTime += OnGetCurrentTime;
        Server.Agent.OnResMallDayLimited += OnReceiveLimitMallItem;

        // The daily limits are requested through MallManager first, and its completion then starts
        // ReqGachaMallInfo under GameNetwork.InitRetry.
        MallManager.GetLimitMallItemFromServer(() => GameNetwork.InitRetry(ReqGachaMallInfo));
    }

    public void OpenGachaMallUI(uint itemID)
    {
        _specifyProductItemID = itemID;
        OpenGachaMallUI();
    }

    public void OpenGachaMallUI(ulong mallID)
    {
        _specifyProductMallID = mallID;
        OpenGachaMallUI();
    }

    /// <summary>
    /// Callbacks build up across calls and are answered together by OnGetCurrentTime. A null
    /// callback is logged, but the check still runs.
    /// </summary>
    public void CheckProductOnSell(uint itemID, Action<bool> isOnSell)
    {
        if (isOnSell != null)
        {
            _checkOnSellCallback += isOnSell;
        }
        else
        {
            CommonLogger.Error("[CachaMallHandle.CheckProductOnSell] need call back to know is on sell or not.");
        }

        _isCheckOnSell = true;
        OpenGachaMallUI(itemID);
    }

    /// <summary>
    /// Calls SellRateChangeHandler at most once per call, on the first item whose positive rate
    /// differs from the value stored under "{ItemMallID}_{ItemName}". A missing key reads as 0, so
    /// any positive rate that was never stored counts as changed.
    /// </summary>
    public void CheckSellRateChange()
    {
        foreach(List<ItemMallAttributeData> list in _mallList.Values)
        {
            for(int i = 0; i < list.Count; i++)
            {
                ItemMallAttributeData data = list[i];

                if(data != null)
                {
                    if(data.OnSellRate > 0f && data.OnSellRate != PlayerPrefs.GetFloat(string.Format("{0}_{1}", data.ItemMallID, data.ItemName)))
                    {
                        SellRateChangeHandler.Invoke();
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks the remain count.
    /// </summary>
    /// <returns>The remain count.</returns>
    public static int CheckRemainCount(ulong itemMallID)
    {
        // Returns -1 only while the map is empty. Once the map is filled, an ID with no entry
        // returns 0, because TryGetValue writes the default value on a miss.
        int remainCount = -1;

        if (Instance._limitMallItem.Count != 0)
        {
            Instance._limitMallItem.TryGetValue(itemMallID, out remainCount);
        }
        else
        {
            CommonLogger.Debug("[CachaMallHandle] : _limitMallItem is empty.");
        }

        return remainCount;
    }

    /// <summary>
    /// Buys the item.
    /// </summary>
    /// <param name="itemMallID">Item mall I.</param>
    /// <param name="callBack">Call back.</param>
    public static void BuyItem(uint itemMallID, Action<bool, LootInfoData[]> callBack)
    {
        // The callback is queued before the lookup. When the lookup fails, no request is sent and
        // the callback stays queued until the next buy reply.
        if (callBack != null)
        {
            Instance._onReceiveBuyItemCallBack += callBack;
        }

        ItemMallAttributeData itemAttributeData = null;
        if (ItemMallAttributeData.TryGetItemMallAttribute(itemMallID, out itemAttributeData))
        {
            // Schedules a refresh of the inventory list that matches the purchased item's type
            // through GameNetwork.InitTimeOut.
            switch ((MallServieceEnum)itemAttributeData.ItemType)
            {
                case MallServieceEnum.Item:
                    GameNetwork.InitTimeOut(() => ItemManager.GetMaterialFromServer(null)); //購買完後請求寶物列表
                    break;
                case MallServieceEnum.Equip:
                    GameNetwork.InitTimeOut(() => ItemManager.GetEquipsFromServer(null));  //購買完後請求裝備列表
                    break;
                case MallServieceEnum.Char:
                    GameNetwork.InitTimeOut(() => CharacterManager.GetLocalPlayerCharactersFromServer(null));  //購買完後請求角色列表
                    break;
                case MallServieceEnum.Egg:
                    // Drops the callbacks queued earlier and keeps this call's, which plays the draw.
                    Instance._onReceiveBuyItemCallBack = callBack ?? delegate { };  //禮包類物品在開啟禮包時請求物品
                    break;
                // For other types, refreshes materials, then equipment, then characters in a
                // chain, and shows confirm message 1 after the last one.
                default:
                    GameNetwork.InitTimeOut(() => ItemManager.GetMaterialFromServer(() =>
                                       ItemManager.GetEquipsFromServer(() =>
                                       CharacterManager.GetLocalPlayerCharactersFromServer(() =>
                     UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(1), null)))));
                    break;
            }

            // Sent after the refresh has been scheduled.
            Server.Agent.ReqBuyItemMall(itemMallID);
        }
    }

    /// <summary>
    /// Refres the remain count.
    /// </summary>
    /// <param name="itemMallID">Item mall I.</param>
    public static void RefreshRemainCount(ulong itemMallID)
    {
        // Lowers the count by one, for example 3 to 2. IDs that have no daily limit are left
        // alone.
        int remainCount = -1;
        if (Instance._limitMallItem.TryGetValue(itemMallID, out remainCount))
        {
            remainCount--;
            Instance._limitMallItem.Remove(itemMallID);
            Instance._limitMallItem.Add(itemMallID, remainCount);
        }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Reqs the gacha mall info.
    /// </summary>
    private void ReqGachaMallInfo()
    {
        // The two replies can arrive in either order. Each handler sets its flag and calls
        // CheckServerReturn, which acts only once both are set.
        Server.Agent.ReqCurrentTime();
        Server.Agent.ReqMallDayLimited();
    }

    /// <summary>
    /// Malls the tab button on click method.
    /// </summary>
    /// <param name="go">Button.</param>
    private void MallsTabButtonOnClick(GameObject go)
    {
        // Walks every tab. Tabs with data are shown, the clicked tab is pressed and fills the
        // scroll view, and the rest are set to normal.
        _currentTabs = go;

        int currentType = -1;
        GameObject currentButtonObj = null;
        List<ItemMallAttributeData> data = null;

        for (int i = 0; i < MallsTabButton.Length; i++)
        {
            currentType = _mallTypeIndex + i;
            currentButtonObj = MallsTabButton[i].gameObject;

            if (_mallList.TryGetValue(currentType, out data))
            {
                currentButtonObj.SetActive(true);

                if (go == currentButtonObj)
                {
                    _currentTabsIndex = i;
                    MallsTabButton[i].SetPressed();
                    // Passes the scroll view a new ArrayList built from the category list.
                    LoopSV.SetDatas(new ArrayList(data));

                    if(MallsTabHint[i].activeSelf)
                    {
                        MallsTabHint[i].SetActive(false);
                    }

                    // Saves each positive rate as seen, so the hint and CheckSellRateChange stop
                    // reporting it until the rate changes.
                    for(int j = 0; j < data.Count; j++)
                    {
                        ItemMallAttributeData ad = data[j];
                        if(ad.OnSellRate > 0f)
                        {
                            PlayerPrefs.SetFloat(string.Format("{0}_{1}", ad.ItemMallID, ad.ItemName), ad.OnSellRate);
                        }
                    }
                }
                else
                {
                    MallsTabButton[i].SetNormal();
                }
            }
        }

        // Jumps only after OnGetCurrentTime has found the product. CheckServerReturn clicks that
        // product's tab, and the reset below keeps later clicks from jumping again.
        if(_specifyProductItemID != 0 || _specifyProductMallID != 0)    //從beginner mission過來的
        {
            if(_isFindSpecifyProduct)
            {
                LoopSV.JumpToTarget(_specifyProductPriority);
                _isFindSpecifyProduct = false;
                _specifyProductPriority = 0;
                _specifyProductItemID = 0;
                _specifyProductMallID = 0;
            }
        }
    }

    /// <summary>
    /// One-shot handler. It stores the clock baseline, then scans every category. The continue
    /// below skips only the hint and product checks for an expired item; the item itself stays in
    /// _mallList.
    /// </summary>
    private void OnGetCurrentTime(DateTime currentTime)
    {
        Server.Agent.OnGetCurrentTime -= OnGetCurrentTime;
        _serverCurrentTime = currentTime;
        _timer = TimeService.CurrentGameTime;

        foreach (int key in _mallList.Keys)
        {
            List<ItemMallAttributeData> list = _mallList[key];
            for (int i = 0; i < list.Count; i++)
            {
                ItemMallAttributeData attributeData = list[i];
                if (attributeData != null && key > 0)
                {
                    if (attributeData.IsOnTimeItem)
                    {
                        if (attributeData.GetRemainTime(currentTime).TotalSeconds <= 0)   //如果物品過時就不列出
                        {
                            CommonLogger.Warn("[CachaMallHandle : OnGetCurrentTime] Product is over time " + attributeData.ItemMallID);
                            continue;
                        }
                    }

                    if(attributeData.OnSellRate > 0)
                    {
                        if(attributeData.OnSellRate != PlayerPrefs.GetFloat(string.Format("{0}_{1}", attributeData.ItemMallID, attributeData.ItemName)))
                        {
                            // A category outside 101..105 has no hint and is skipped.
                            int index = key - _mallTypeIndex;
                            if(index >= 0 && index < MallsTabHint.Length && !MallsTabHint[index].activeSelf)
                            {
                                MallsTabHint[index].SetActive(true);
                            }
                        }
                    }

                    if(_specifyProductItemID != 0 || _specifyProductMallID != 0)
                    {
                        if(!_isFindSpecifyProduct)
                        {
                            // Matches on either the item type ID or the mall ID, and the first
                            // match wins. Example: a product at index 4 of category 103 gives tab
                            // index 2 and priority 4. Categories with no tab are ignored.
                            if ((attributeData.ItemTypeID == _specifyProductItemID || attributeData.ItemMallID == _specifyProductMallID)
                                && key - _mallTypeIndex >= 0 && key - _mallTypeIndex < MallsTabButton.Length)
                            {
                                _currentTabsIndex = key - _mallTypeIndex;
                                _specifyProductPriority = i;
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

        // A normal open hands over to CheckServerReturn. A sell check shows nothing and only
        // answers the callbacks.
        if(!_isCheckOnSell)
        {
            _currentTabs = null;
            _isReceiveCurrentTime = true;

            CheckServerReturn();
        }
        else
        {
            // Answers true only when a requested product was found in a tab category and had not
            // expired, and it clears the request only in that case.
            GameNetwork.DeInit();
            if(_specifyProductItemID != 0 || _specifyProductMallID != 0)
            {
                if(_isFindSpecifyProduct)
                {
                    _checkOnSellCallback.Invoke(true);
                    _isFindSpecifyProduct = false;
                    _specifyProductPriority = 0;
                    _specifyProductItemID = 0;
                    _specifyProductMallID = 0;
                }
                else
                {
                    _checkOnSellCallback.Invoke(false);
                }
            }
            else
            {
                _checkOnSellCallback.Invoke(false);
            }

            _isCheckOnSell = false;
            // Callbacks are dropped after one answer, so each check needs a new callback.
            _checkOnSellCallback = delegate { };
        }
    }

    /// <summary>
    /// One-shot handler that replaces the limit map. A reply that repeats an ItemMallID throws on
    /// Add.
    /// </summary>
    private void OnReceiveLimitMallItem(MallDayLimitedData[] dayLimitedData)
    {
        Server.Agent.OnResMallDayLimited -= OnReceiveLimitMallItem;

        _limitMallItem.Clear();
        for (int i = 0; i < dayLimitedData.Length; i++)
        {
            _limitMallItem.Add((ulong)dayLimitedData[i].ItemMallID, dayLimitedData[i].RemainCount);
        }

        _isReceiveLimitMallItem = true;

        CheckServerReturn();
    }

    private void OnReceiveBuyItemCallBack(bool isSuccess, LootInfoData[] data)
    {
        // While the mall object is inactive, the reply is ignored and the queued callbacks stay
        // until a later reply.
        if (!gameObject.activeSelf)
        {
            return;
        }

        _onReceiveBuyItemCallBack(isSuccess, data);
        _onReceiveBuyItemCallBack = delegate { };

        GameNetwork.DeInit();
    }

    /// <summary>
    /// Keeps items with ItemType 1 and a positive Category. Hidden items are left out, but their
    /// category list is still created, so the tab still shows even when every item in it is hidden.
    /// </summary>
    private void ResetMallList()
    {
        _mallList.Clear();

        Dictionary<uint, ItemMallAttributeData>.Enumerator mallItemEnumerator = ItemMallAttributeData.GetItems();
        List<ItemMallAttributeData> tempList = null;
        while (mallItemEnumerator.MoveNext())
        {
            ItemMallAttributeData item = mallItemEnumerator.Current.Value;
            if (item != null && item.ItemType == 1)    //剔除測試商品
            {
                int type = (int)item.Category;
                if (type > 0)
                {
                    if (!_mallList.TryGetValue(type, out tempList))
                    {
                        tempList = new List<ItemMallAttributeData>();
                        _mallList.Add(type, tempList);
                    }

                    if (!tempList.Contains(item) && !item.IsHide)
                    {
                        tempList.Add(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called by both reply handlers, and does its work only on the second one.
    /// </summary>
    private void CheckServerReturn()
    {
        if(_isReceiveLimitMallItem && _isReceiveCurrentTime)
        {
            if (_currentTabsIndex < 0)  //不然切換當前商城的類型索引會設定為0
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
