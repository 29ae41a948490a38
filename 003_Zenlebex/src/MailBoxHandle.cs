/*
 * Loads the player's mailbox from the server, shows it in a looping scroll view and handles
 * receiving one mail or all of them. Opening requests the list through GameNetwork's retry
 * wrapper. GetMailInfoList handles the reply, rebuilding the cached list and totalling its gold,
 * gem and heart quantities. Each receive request first saves the mail count, and DisplayMailList
 * compares the refreshed count with it to decide on a warning. Receiving all shows a tips popup
 * from the totals gathered before the request.
 */
using Zenlebex.Framework;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using System.Collections;
using UnityEngine;

public class MailBoxHandle : MonoBehaviour
{

    public UILabel MailBoxTitleLabel;
    public UIPanel MailListScrollViewPanel;
    public UIButtonHandle CloseButtonHandle;
    public UILabel CloseButtonLabel;
    public UIButtonHandle GetAllButtonHandle;
    public UILabel GetAllButtonLabel;
    public UILoopScrollView LoopSV;

    private List<MailItemData> _mailInfoList = new List<MailItemData>();
    /// <summary>
    /// Gem, gold and heart totals of the current list. GetMailInfoList resets and re-sums them, and
    /// CheckTipsValue reads them for the tips popup.
    /// </summary>
    private uint _gemValue;
    private uint _goldValue;
    private uint _heartValue;
    /// <summary>
    /// Set by receive-all and cleared on open. While it is set and the tips animation plays, Close
    /// is ignored.
    /// </summary>
    private bool _isShowTips = false;
    /// <summary>
    /// Mail count saved just before a receive request. DisplayMailList compares it with the new
    /// count and then resets it to 0.
    /// </summary>
    private int _tempMailCount;

    private static MailBoxHandle _instance;
    public static MailBoxHandle Instance
    {
        get
        {
            // On first use the panel is created, found and deactivated. Start, which subscribes to
            // the server events, waits until the object is first active.
            if(_instance == null)
            {
                UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_MailBox);
                _instance = FindObjectOfType(typeof(MailBoxHandle)) as MailBoxHandle;
                _instance.gameObject.SetActive(false);
            }
            return _instance;
        }
    }

    public void OpenMailBoxUI()
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.MailBox);
        // ReqMailInfo is handed to GameNetwork.InitRetry, and GetMailInfoList calls
        // GameNetwork.DeInit once the list arrives.
        GameNetwork.InitRetry(ReqMailInfo);
        _isShowTips = false;
    }

    public void HideMailBoxUI()
    {
        UIManager.Instance.CloseCurrentUI();
    }

    public void RemoveMailFromList(MailItemData from, MailItemData to)
    {
        // A to with RowID 0 means the mail is gone, so from is removed; otherwise to replaces from
        // at from's index, which requires from to be in the list. The list is then passed back
        // through GetMailInfoList to re-total and redisplay it.
        if(to.RowID == 0) _mailInfoList.Remove(from);
        else
        {
            var index = _mailInfoList.IndexOf(from);
            _mailInfoList[index] = to;
        }
        GetMailInfoList(_mailInfoList.ToArray());
    }

    /// <summary>
    /// 透過UI，領取一封郵件內容
    /// </summary>
    /// <param name="rowID">選到的郵件RowID</param>
    /// <param name="mailData">選到的郵件資料，作為提示內容使用</param>
    public void ReceiveOneMailItem(ulong rowID, MailItemData mailData)
    {
        _tempMailCount = _mailInfoList.Count;
        Server.Agent.ReqRecieveMailItem(rowID);
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        MailBoxTitleLabel.text = UIUtil.GetUILocalizeMsg(1120);
        CloseButtonLabel.text = UIUtil.GetUILocalizeMsg(9921);
        GetAllButtonLabel.text = UIUtil.GetUILocalizeMsg(1126);

        UIEventListener.Get(CloseButtonHandle.gameObject).onClick += CloseButtonOnClick;
        UIEventListener.Get(GetAllButtonHandle.gameObject).onClick += GetAllButtonOnClick;

        Server.Agent.OnResMailBoxInfo += GetMailInfoList;
        Server.Agent.ResRecieveAllMailItem += CheckTipsValue;
        Server.Agent.ResRecieveMailItem += CheckRecieveMailItem;

        MailListScrollViewPanel.depth = 58;
    }

    void Update()
    {

    }

    void OnDestroy()
    {
        UIEventListener.Get(CloseButtonHandle.gameObject).onClick -= CloseButtonOnClick;
        UIEventListener.Get(GetAllButtonHandle.gameObject).onClick -= GetAllButtonOnClick;

        Server.Agent.OnResMailBoxInfo -= GetMailInfoList;
        Server.Agent.ResRecieveAllMailItem -= CheckTipsValue;
        Server.Agent.ResRecieveMailItem -= CheckRecieveMailItem;
    }

    /// <summary>
    /// 從Server上取得郵件資料
    /// </summary>
    private void ReqMailInfo()
    {
        Server.Agent.ReqMailBoxInfo();
    }

    private void CloseButtonOnClick(GameObject gameObject)
    {
        //提示效果播放時關閉郵件會造成介面動畫顯示問題，故不執行
        if (_isShowTips && MailTipsHandle.Instance.IsPlaying) return;
            
        HideMailBoxUI();
    }

    private void GetAllButtonOnClick(GameObject gameObject)
    {
        _isShowTips = true;
        _tempMailCount = _mailInfoList.Count;
        Server.Agent.ReqRecieveAllMailItem();
    }

    /// <summary>
    /// 取得所有郵件資料，儲存至ViewList、累計GV金，顯示所有郵件資料
    /// </summary>
    /// <param name="data">所有郵件資料</param>
    private void GetMailInfoList(MailItemData[] data)
    {
        _mailInfoList.Clear();
        InitTipsDisplayValue();
        for (int i = 0; i < data.Length; i++)
        {
            // Every mail is kept, but only gold, gem and heart mails add to the totals; for
            // example, gold mails of 50 and 30 give _goldValue 80.
            if(data[i].TypeID == ItemAttributeData.GamePointID) _goldValue += data[i].Quantity;
            if(data[i].TypeID == ItemAttributeData.MallPointID) _gemValue += data[i].Quantity;
            if(data[i].TypeID == ItemAttributeData.FriendPointID) _heartValue += data[i].Quantity;
            _mailInfoList.Add(data[i]);
        }
        DisplayMailList();
        GameNetwork.DeInit();   //解除斷網解法延遲的行為
    }

    /// <summary>
    /// 取得所有郵件資訊後，檢查提示視窗的文字內容
    /// </summary>
    private void CheckTipsValue(MailItemData[] data)
    {
        //檢查提示內容
        if( _goldValue != 0 || _gemValue != 0 || _heartValue != 0) MailTipsHandle.Instance.OpenMailTipsUI(_goldValue.ToString(), _gemValue.ToString(), _heartValue.ToString());
        
        //更新物品列表資料
        ItemManager.GetEquipsFromServer();
        // The popup above uses the totals from the list held before receive-all and opens only if
        // one is nonzero: 100 gold, 5 gems and 0 hearts show "100", "5" and "0". GetMailInfoList
        // then resets the totals for the returned list.
        ItemManager.GetMaterialFromServer();
        GetMailInfoList(data);
    }

    /// <summary>
    /// 檢查是否成功領取郵件裝備
    /// </summary>
    private void CheckRecieveMailItem(bool isSuccess, MailItemData from, MailItemData to)
    {
        // A failed receive leaves the list untouched. On success the list is updated and items,
        // materials and characters are fetched again.
        if(isSuccess)
        {
            RemoveMailFromList(from, to);
            ItemManager.GetEquipsFromServer();
            ItemManager.GetMaterialFromServer();
            CharacterManager.GetLocalPlayerCharactersFromServer();
        }
    }

    /// <summary>
    /// 轉換成對應單元格資料
    /// </summary>
    private void DisplayMailList()
    {
        LoopSV.SetDatas(new ArrayList(_mailInfoList));
        if(_mailInfoList.Count > 0)
        {
            // After a receive request, an unchanged count opens a warning with message 1102: 5
            // mails before and 5 after gives the warning, but 3 after does not. A plain load has
            // the saved count at 0, so a non-empty list gives no warning there. An empty list
            // skips the check and keeps the saved count.
            if(_tempMailCount == _mailInfoList.Count)
            {
                ConfirmWindowsHandle.ContentFormat content = new ConfirmWindowsHandle.ContentFormat(null, UIUtil.GetUILocalizeMsg(1102), null, null, null, null, null);
                ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, content);
            }
            _tempMailCount = 0;
        }
    }

    private void InitTipsDisplayValue()
    {
        _gemValue = 0;
        _goldValue = 0;
        _heartValue = 0;
    }
}
