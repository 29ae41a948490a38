/*
 * Runs one shared chat client that joins, leaves and switches numbered rooms, sends room messages
 * and whispers, and polls the server for new ones. Requests go out through EasyWWW, and their
 * replies come back to private callbacks that update the room number, the highest seen message ids
 * and two pending lists. A timer built from _defaultTransmissionTime calls OnTimeOut, which asks
 * for new whispers and room messages after the last known ids. OnTransMissionTimeOut tells
 * listeners to call ReqChatList, which moves pending entries into one history list. Every room
 * action except EnterChatRoom does nothing until a login or room change has set CurrentRoomNum
 * from -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using AttributeDatas = Zenlebex.Sqs.Common.AttributeDatas;
using LitJson;
using UnityEngine;

/// <summary>
/// 聊天系統 
/// </summary>
public class ChatManager
{
    /// <summary>
    /// Valid room numbers for ChangeRoomNum are 1 through 999, inclusive.
    /// </summary>
    private readonly int _maxRoomIndex = 999;
    private readonly int _minRoomIndex = 1;
    /// <summary>
    /// Stays 0 unless parameter entry 25 exists, and 0 turns off trimming in ReqChatList.
    /// </summary>
    private int _maxMsgRecord = 0;

    /// <summary>
    /// -1 means not in a room; login and room change set it and InitVariable puts it back.
    /// </summary>
    private int _currentRoomNum = -1;

    /// <summary>
    /// Set by the MsgID setter only when the id really changes; the poll callbacks read it to
    /// decide whether to raise OnTransMissionTimeOut.
    /// </summary>
    private bool _isMsgChange = false;
    private bool _isSecretMsgChange = false;
    private bool _isInit = false;
    private bool _isSecretInit = false;
    private ulong _msgID;
    private ulong _secretMsgID;

    /// <summary>
    /// Entries received or created since the last ReqChatList, room messages and local notices
    /// (types 3, 4 and 5) alike.
    /// </summary>
    private List<ChatData> _chatList = new List<ChatData>();
    private List<ChatSecretData> _chatSecretList = new List<ChatSecretData>();
    /// <summary>
    /// Full history handed to the UI; InitVariable does not clear it, so it survives logout.
    /// </summary>
    private ArrayList _chatArrayList = new ArrayList();

    /// <summary>
    /// Callbacks queue up here through +=, and every reply handler calls and then clears them, so
    /// one reply answers all callbacks added before it.
    /// </summary>
    private Action<bool> _callbackDelegate = (a) => { };
    private Action<MemberInfoData> _secretPlayerCallback = (a) => { };

    /// <summary>
    /// Time of the last accepted send, shared by SendMsg and SecretTo for the rate limit. Its
    /// default value is so far back that the first send always passes.
    /// </summary>
    private DateTime _talkSpeed;
    private Regex _pattern;

    public static Action OnTransMissionTimeOut = () => { };
    private static float _defaultTransmissionTime = 2f;
    /// <summary>
    /// Field initializers run before the constructor body, so this timer exists before any request
    /// can be made.
    /// </summary>
    private Timer _charTimer = new Timer(Timer.TimerType.Reciprocal, _defaultTransmissionTime, OnTimeOut);

    public ChatManager()
    {
        // Instance assigns _instance only after this constructor returns, so the check passes on
        // that path and throws only for a second construction.
        if (_instance != null)
        {
            throw new Exception("PvEManager is singleton. Do not create it directly.");
        }

        // 玩家資訊回傳bind func
        Server.Agent.OnGetMemberInfoData += OnGetPlayerInfo;

        // 訊息過濾-黑名單關鍵字
        var words = AttributeDatas.ForbiddenWordAttributeData.GetWords();
        // With no forbidden-word list, _pattern stays null and SendMsg and SecretTo skip
        // filtering.
        if (null != words)
        {
            string leftWord = string.Empty;
            string spaceWord = string.Empty;

            // Joins the words with "|" into one alternation. Each word is escaped, so it matches
            // as plain text.
            for (int i = 0; i < words.Count; i++)
            {
                leftWord += spaceWord + Regex.Escape(words[i]);
                spaceWord = "|";
            }

            // For example, the words "ab" and "c.d" give the pattern ab|c\.d, matched regardless
            // of case.
            _pattern = new Regex(leftWord, RegexOptions.IgnoreCase);
        }

        ParameterAttributeData parameterAttributeData;
        if (AttributeDatas.ParameterAttributeData.TryGetParameterAttribute(25, out parameterAttributeData))
        {
            _maxMsgRecord = parameterAttributeData.Parameter1;
        }
    }

    #region ChatManager Class
    private static ChatManager _instance;
    /// <summary>
    /// Created lazily on first use; the static API methods all reach their state through this.
    /// </summary>
    private static ChatManager Instance {
        get {
            if(_instance == null) 
            {
                _instance = new ChatManager();
            }
            return _instance;
        }
    }

    public static int CurrentRoomNum
    {
        get { return Instance._currentRoomNum; }

        private set { Instance._currentRoomNum = value; }
    }

    /// <summary>
    /// Highest room-message id seen; OnTimeOut sends it as mid so the server returns newer
    /// messages.
    /// </summary>
    public ulong MsgID 
    { 
        get
        {
            return _msgID;
        }

        private set
        {
            if (_msgID != value)
            {
                _isMsgChange = true;
                _msgID = value;
            }
        }
    }

    /// <summary>
    /// Whisper counterpart of MsgID. Some handlers write _secretMsgID directly, and that path does
    /// not set _isSecretMsgChange.
    /// </summary>
    public ulong SecretMsgID
    {
        get
        {
            return _secretMsgID;
        }

        private set
        {
            if (_secretMsgID != value)
            {
                _isSecretMsgChange = true;
                _secretMsgID = value;
            }
        }
    }
    #endregion

    #region API
    /// <summary>
    /// 登入Chat房間
    /// </summary>
    public static void EnterChatRoom(Action<bool> callback)
    {
        // The callback runs later, when OnLoginCallback handles the reply.
        if (null != callback)
        {
            Instance._callbackDelegate += callback;
        }

        // The request runs inside GameNetwork.InitRetry, and OnLoginCallback calls
        // GameNetwork.DeInit to end it.
        GameNetwork.InitRetry(() =>
        {
            EasyWWW.Instance.Get("main/?class=chat&op=login&memberID=" + Server.Agent.MemberID + "&nickName=" + Escape(Server.Agent.Nickname), Instance.OnLoginCallback);
        });
    }

    /// <summary>
    /// 離開Chat房間
    /// </summary>
    public static void LeaveChatRoom(Action<bool> callback)
    {
        // The callback is queued before the room check, so when no request is sent it stays queued
        // until the next reply handler or InitVariable clears the delegate.
        if (null != callback)
        {
            Instance._callbackDelegate += callback;
        }

       if (CurrentRoomNum != -1)
        {
            GameNetwork.InitRetry(() =>
            {
                EasyWWW.Instance.Get("main/?class=chat&op=logout&memberID=" + Server.Agent.MemberID + "&nickName=" + Escape(Server.Agent.Nickname) + "&roomNo=" + CurrentRoomNum, Instance.OnLogoutCallback);
            });
        }
        else
        {
            CommonLogger.Warn("[ChatManager.LeaveChatRoom] ChatRooom can't be -1.");
        }
    }

    /// <summary>
    /// 變換房間
    /// </summary>
    public static void ChangeRoomNum(int toRoomNum, Action<bool> callback)
    {
        if (CurrentRoomNum != -1)
        {
            // Asking for the current room returns at once, and the callback is never called.
            if (toRoomNum == CurrentRoomNum)
            {
                return;
            }

            // For example, 0 or 1000 adds a type 4 notice and signals listeners, without
            // registering or calling the callback.
            if (toRoomNum < Instance._minRoomIndex || toRoomNum > Instance._maxRoomIndex)
            {
                ChatData data = new ChatData();
                data.Type = 4;
                Instance._chatList.Add(data);

                OnTransMissionTimeOut();

                return;
            }

            if (null != callback)
            {
                Instance._callbackDelegate += callback;
            }

            GameNetwork.InitRetry(() =>
            {
                EasyWWW.Instance.Get("main/?class=chat&op=change_room&memberID=" + Server.Agent.MemberID + "&fromRoomNo=" + CurrentRoomNum + "&toRoomNo=" + toRoomNum + "&nickName=" + Escape(Server.Agent.Nickname), Instance.OnChangeRoomCallback);
            });
        }
        else
        {
            CommonLogger.Warn("[ChatManager.ChangeRoomNum] ChatRooom can't be -1.");
        }
    }

    /// <summary>
    /// 發送聊天訊息
    /// </summary>
    public static void SendMsg(int type, string value, Action<bool> callback)
    {
        if (CurrentRoomNum != -1)
        {
            // Each forbidden word found is replaced with four asterisks before encoding.
            if (Instance._pattern != null)
                value = Instance._pattern.Replace(value, "****");

            // 判斷聊天限速
            var now = ClientTimeService.CurrentServerTime - Instance._talkSpeed;
            // Two seconds or less since the last accepted send adds a type 5 notice instead of
            // posting. Login and room change also send a notify message through here, so a user
            // message within two seconds of entering a room is rejected this way.
            if (now.TotalSeconds <= 2d)
            {
                var data = new ChatData();
                data.Type = 5;
                Instance._chatList.Add(data);

                OnTransMissionTimeOut();
                return;
            }

            if (null != callback)
            {
                Instance._callbackDelegate += callback;
            }
            
            // The timestamp is taken before the post, so even a failed send starts the two-second
            // window.
            Instance._talkSpeed = ClientTimeService.CurrentServerTime;
            EasyWWW.Instance.Post(
                "main/?class=chat&op=set_message",
                new Dictionary<string, string>
                {
                    { "memberID", Server.Agent.MemberID.ToString() },
                    { "type", type.ToString() },
                    { "nickName", Escape(Server.Agent.Nickname) },
                    { "value", Escape(value) }
                },
                Instance.OnSendMsgCallback);
        }
        else
        {
            CommonLogger.Warn("[ChatManager.SendMsg] ChatRooom can't be -1.");
        }
    }

    /// <summary>
    /// 取得聊天室訊息
    /// </summary>
    public static ArrayList ReqChatList()
    {
        // Trimming happens before the new entries are added. For example, with a limit of 50 and
        // 60 entries, the first 10 go, and this call can still return more than 50.
        if (Instance._maxMsgRecord != 0 && Instance._chatArrayList.Count > Instance._maxMsgRecord)
        {
            Instance._chatArrayList.RemoveRange(0, Instance._chatArrayList.Count - Instance._maxMsgRecord);
        }

        if (CurrentRoomNum != -1)
        {
            if (Instance._chatList.Count != 0)
            {
                // Room entries are added before whisper entries, so within one call the two kinds
                // are not interleaved by id.
                Instance._chatArrayList.AddRange(Instance._chatList);
                Instance._chatList.Clear();
            }

            if (Instance._chatSecretList.Count != 0)
            {
                Instance._chatArrayList.AddRange(Instance._chatSecretList);
                Instance._chatSecretList.Clear();
            }
            // The internal list itself is returned, not a copy, so later calls change what the
            // caller holds.
            return Instance._chatArrayList;
        }
        else
        {
            CommonLogger.Warn("[ChatManager.ReqChatList] ChatRooom can't be -1.");
            return new ArrayList();
        }
    }

    /// <summary>
    /// 取得玩家資訊
    /// </summary>
    public static void GetPlayerInfo(ulong playerID, Action<MemberInfoData> callback)
    {
        if (null != callback)
        {
            // The reply arrives through Server.Agent.OnGetMemberInfoData, which the constructor
            // binds to OnGetPlayerInfo.
            Instance._secretPlayerCallback += callback;
        }

        GameNetwork.InitRetry(() =>
        {
            Server.Agent.ReqGetMemberInfoData(playerID);
            return;
        });
    }

    /// <summary>
    /// 密語
    /// </summary>
    public static void SecretTo(ulong playerID, string playerName, string msg, Action<bool> callback)
    {
        if (CurrentRoomNum != -1)
        {
            // Whispers are filtered with three asterisks, where room messages get four.
            if (Instance._pattern != null)
                msg = Instance._pattern.Replace(msg, "***");

            // 判斷聊天限速
            var now = ClientTimeService.CurrentServerTime - Instance._talkSpeed;
            // This shares _talkSpeed with SendMsg, so a whisper and a room message also limit each
            // other.
            if (now.TotalSeconds <= 2d)
            {
                var data = new ChatData();
                data.Type = 5;
                Instance._chatList.Add(data);

                OnTransMissionTimeOut();
                return;
            }

            if (null != callback)
            {
                Instance._callbackDelegate += callback;
            }

            Instance._talkSpeed = ClientTimeService.CurrentServerTime;

            // The type is always sent as "7". When the room is -1 this method does nothing at all,
            // and the callback is neither queued nor called.
            EasyWWW.Instance.Post(
                "main/?class=chat&op=set_secret&memberID=" + Server.Agent.MemberID,
                new Dictionary<string, string>
                {
                    { "from_id", Server.Agent.MemberID.ToString() },
                    { "to_id", playerID.ToString() },
                    { "type", "7" },
                    { "from_nickname", Escape(Server.Agent.Nickname) },
                    { "to_nickname", Escape(playerName) },
                    { "value", Escape(msg) }
                },
                Instance.OnSecretToCallbak);
        }
    }
    #endregion

    #region Some Private Func or Object

    /// <summary>
    /// Base64編碼送出訊息
    /// </summary>
    private static string Escape(string org)
    {
        // UTF-8 bytes become Base64, and URL escaping then percent-encodes the '+', '/' and '=' it
        // can contain. A null input throws from Encoding.GetBytes.
        string temp = Convert.ToBase64String(Encoding.UTF8.GetBytes(org));
        return WWW.EscapeURL(temp);
    }

    /// <summary>
    /// 輪詢要求訊息
    /// </summary>
    private static void OnTimeOut(object[] objs)
    {
        // The timer calls this with its arguments, and the send handlers call it with null to poll
        // right away; objs is not read.
        if (CurrentRoomNum != -1)
        {
            // 密語
            EasyWWW.Instance.Get("main/?class=chat&op=get_secret&memberID=" + Server.Agent.MemberID + "&mid=" + Instance.SecretMsgID, Instance.OnGetSecretMsgCallback);
            // 一般廣播訊息
            EasyWWW.Instance.Get("main/?class=chat&op=get_message&memberID=" + Server.Agent.MemberID + "&mid=" + Instance.MsgID, Instance.OnGetMsgCallback);
        }
        else
        {
            // When not in a room, polling stops, because InitVariable stops the timer.
            Instance.InitVariable();
        }
    }

    /// <summary>
    /// 一般廣播訊息
    /// </summary>
    private void OnGetMsgCallback(bool isSuccess, string rs)
    {
        if (isSuccess)
        {            
            try
            {
                // A reply of "-1" returns before the timer is restarted, so polling stops after
                // the disconnect prompt.
                if (rs == "-1")
                {
                    OnDisconnect();
                    return;
                }

                ChatData[] serverMsg = JsonMapper.ToObject<ChatData[]>(rs);

                ulong msgID = 0;
                // Example: MsgID 10 and reply mids 9, 11 and 12 add 11 and 12, raise MsgID to 12
                // and set _isMsgChange.
                for (int i = 0; i < serverMsg.Length; i++)
                {
                    if (serverMsg[i].Mid > Instance.MsgID)
                    {
                        _chatList.Add(serverMsg[i]);
                        
                        if (msgID < serverMsg[i].Mid)
                        {
                            msgID = serverMsg[i].Mid;
                        }
                    }                    
                }

                if (Instance.MsgID < msgID)
                {
                    Instance.MsgID = msgID;
                }

                // Whether it returns early or falls through to the end, the timer is restarted
                // once per handled reply; listeners hear of it only when MsgID moved.
                if (!_isMsgChange)
                {
                    _charTimer.ResetTimer(Timer.TimerType.Reciprocal, _defaultTransmissionTime, OnTimeOut);
                    return;
                }

                _isMsgChange = false;

                OnTransMissionTimeOut();
            }
            catch (Exception ex)
            {
                CommonLogger.Warn("[ChatManager.GetMessage] ex:" + ex.Message + "\n rs = " + rs + "ex = " + ex.Message);
            }
        }
        // Failed requests and parse errors also reach this restart, so polling goes on.
        _charTimer.ResetTimer(Timer.TimerType.Reciprocal, _defaultTransmissionTime, OnTimeOut);
    }

    /// <summary>
    /// 密語
    /// </summary>
    private void OnGetSecretMsgCallback(bool isSuccess, string rs)
    {
        if (isSuccess)
        {
            try
            {
                if (rs == "-1")
                {
                    OnDisconnect();
                    return;
                }

                ChatSecretData[] serverMsg = JsonMapper.ToObject<ChatSecretData[]>(rs);
                // The first reply after login or a room change only sets the baseline from the
                // last element's Mid, without adding anything, so older whispers are never shown.
                if (!_isSecretInit)
                {
                    Instance.SecretMsgID = serverMsg.Length > 0 ? serverMsg[serverMsg.Length - 1].Mid : 0;
                    _isSecretInit = true;
                    _isSecretMsgChange = false;
                }
                else
                {
                    ulong msgID = 0;
                    for (int i = 0; i < serverMsg.Length; i++)
                    {
                        if (serverMsg[i].Mid > Instance.SecretMsgID)
                        {
                            // Entries are retyped by direction: 6 when this member sent the
                            // whisper, and 7 when it was received. Other entries keep the server
                            // type.
                            if (serverMsg[i].FromID == Server.Agent.MemberID)
                            {  
                                // 自己傳的密語
                                serverMsg[i].Type = 6;
                            }
                            else if (serverMsg[i].ToID == Server.Agent.MemberID)
                            {
                                // 自己收到的密語
                                serverMsg[i].Type = 7;
                            }
                            _chatSecretList.Add(serverMsg[i]);

                            if (msgID < serverMsg[i].Mid)
                            {
                                msgID = serverMsg[i].Mid;
                            }
                        }
                    }

                    if (msgID > Instance.SecretMsgID)
                    {
                        Instance.SecretMsgID = msgID;
                    }

                    // This handler never restarts the timer; OnGetMsgCallback does that for both
                    // polls.
                    if (!_isSecretMsgChange)
                    {
                        return;
                    }

                    _isSecretMsgChange = false;

                    OnTransMissionTimeOut();
                }
            }
            catch (Exception ex)
            {
                CommonLogger.Warn("[ChatManager.OnGetSecretMsgCallback] rs = " + rs + "ex = " + ex.Message);
            }
        }
    }

    /// <summary>
    /// 切換房間結果
    /// </summary>
    private void OnChangeRoomCallback(bool isSuccess, string rs)
    {
        // This ends the InitRetry started in ChangeRoomNum. isSuccess is not checked, so a failed
        // request ends up in the parse-failure path.
        GameNetwork.DeInit();
  
        try
        {
            ChatLoginData chatLoginData = JsonMapper.ToObject<ChatLoginData>(rs);
            if (null != _callbackDelegate)
            {
                if (chatLoginData.Rs > 0)
                {
                    CurrentRoomNum = (int)chatLoginData.RoomNo;
                    // Resetting the ids and init flags makes the next whisper poll set a new
                    // baseline. The room id goes through the property, while the whisper id is
                    // written directly.
                    Instance.MsgID = 0;
                    _secretMsgID = 0;
                    _isInit = false;
                    _isSecretInit = false;

                    // This notify message also sets _talkSpeed, which starts the two-second send
                    // limit.
                    SendMsg((int)ChatType.Notify, string.Format(AttributeDatas.ChatAttributeData.GetChatMessage(ChatType.Notify), Server.Agent.Nickname, chatLoginData.RoomNo), null);

                    _callbackDelegate(true);
                    _charTimer.ResetTimer(Timer.TimerType.Reciprocal, _defaultTransmissionTime, OnTimeOut);
                }
                else
                {
                    // A refused change adds a type 3 notice carrying the requested room number.
                    var data = new ChatData();
                    data.Type = 3;
                    data.RoomNo = chatLoginData.RoomNo;

                    Instance._chatList.Add(data);
                    OnTransMissionTimeOut();

                    _callbackDelegate(false);
                }
            }
        }
        catch (Exception ex)
        {
            _callbackDelegate(false);
            CommonLogger.Warn("[ChatManager.Login] login parse failed. rs = " + rs + "ex = " + ex.Message);
        }
        // The queue is cleared on every path, so each callback runs at most once.
        _callbackDelegate = (a) => { };
    }

    /// <summary>
    /// 登入結果
    /// </summary>
    private void OnLoginCallback(bool isSuccess, string rs) 
    {
        GameNetwork.DeInit();
        
        try
        {
            ChatLoginData chatLoginData = JsonMapper.ToObject<ChatLoginData>(rs);
            if (null != _callbackDelegate)
            {
                if (chatLoginData.Rs > 0)
                {
                    // Same state reset as after a room change. A refused login adds no notice and
                    // only reports false.
                    CurrentRoomNum = (int)chatLoginData.RoomNo;
                    Instance.MsgID = 0;
                    _secretMsgID = 0;
                    _isInit = false;
                    _isSecretInit = false;

                    SendMsg((int)ChatType.Notify, string.Format(AttributeDatas.ChatAttributeData.GetChatMessage(ChatType.Notify), Server.Agent.Nickname, chatLoginData.RoomNo), null);

                    _callbackDelegate(true);
                    _charTimer.ResetTimer(Timer.TimerType.Reciprocal, _defaultTransmissionTime, OnTimeOut);
                }
                else
                {
                    _callbackDelegate(false);
                }
            }            
        }
        catch (Exception ex)
        {
            _callbackDelegate(false);
            CommonLogger.Warn("[ChatManager.Login] login parse failed. rs = " + rs + "ex = " + ex.Message);
        }
        _callbackDelegate = (a) => { };
    }

    /// <summary>
    /// 登出結果
    /// </summary>
    private void OnLogoutCallback(bool isSuccess, string rs) 
    {
        GameNetwork.DeInit();
        
        try
        {
            // bool.Parse accepts "True" or "False" in any case; anything else throws and reports
            // false.
            bool success = bool.Parse(rs);
            if (null != _callbackDelegate)
            {
                if (success)
                {
                    _callbackDelegate(true);
                }
                else
                {
                    _callbackDelegate(false);
                    
                }
            }
        }
        catch (Exception ex)
        {
            _callbackDelegate(false);
            CommonLogger.Warn("[ChatManager.OnLogoutCallback] login parse failed. rs = " + rs + "ex = " + ex.Message);
        }

        // This runs whether or not logout succeeded: polling stops, the room goes back to -1 and
        // the pending lists are emptied.
        InitVariable();
    }

    /// <summary>
    /// 送訊結果
    /// </summary>
    private void OnSendMsgCallback(bool isSuccess, string rs) 
    {
        GameNetwork.DeInit();
        
        if (isSuccess)
        {
            try
            {
                if (rs == "-1")
                {
                    OnDisconnect();
                    return;
                }

                // The reply is the new message's id; a non-number throws and reports false.
                int mid = int.Parse(rs);
                if (null != _callbackDelegate)
                {
                    if (mid > 0)
                    {
                        // Setting the id one below the sent message makes the immediate poll fetch
                        // it. For example, a reply of 42 sets MsgID to 41, so message 42 passes
                        // the Mid > MsgID filter.
                        Instance.MsgID = (ulong)mid-1;
                        _callbackDelegate(true);
                        OnTimeOut(null);
                    }
                    else
                    {
                        _callbackDelegate(false);
                    }
                }
            }
            catch (Exception ex)
            {
                _callbackDelegate(false);
                CommonLogger.Warn("[ChatManager.OnSendMsgCallback] msg parse failed. rs = " + rs + "ex = " + ex.Message);
            }
        }

        _callbackDelegate = (a) => { };
    }

    /// <summary>
    /// 送密語結果
    /// </summary>
    private void OnSecretToCallbak(bool isSuccess, string rs)
    {
        GameNetwork.DeInit();

        if (isSuccess)
        {
            try 
	        {
                if (rs == "-1")
                {
                    OnDisconnect();
                    return;
                }

                int mid = int.Parse(rs);
                if (mid > 0)
                {
                    // Written directly, so _isSecretMsgChange is not set here; the poll that
                    // follows sets it when newer whispers arrive.
                    _secretMsgID = (ulong)mid - 1;
                    _callbackDelegate(true);
                    OnTimeOut(null);
                }
                else
                {
                    _callbackDelegate(false);
                }
	        }
	        catch (Exception ex)
	        {
                _callbackDelegate(false);
                CommonLogger.Warn("[ChatManager.OnSecretToCallbak] secretTo parse failed. rs = " + rs + "ex = " + ex.Message);
	        }
        }

        _callbackDelegate = (a) => { };
    }

    /// <summary>
    /// 玩家資訊
    /// </summary>
    private void OnGetPlayerInfo(MemberInfoData data)
    {
        // Ends the InitRetry from GetPlayerInfo; it runs for every member-info reply Server.Agent
        // raises.
        GameNetwork.DeInit();

        if (null != _secretPlayerCallback)
        {
            _secretPlayerCallback(data);
            // Queued callbacks fire once and are replaced with a no-op.
            _secretPlayerCallback = (a) => { };
        }
    }

    /// <summary>
    /// MsgID, _secretMsgID and the history list are left as they are.
    /// </summary>
    private void InitVariable()
    {
        _charTimer.StopTimer();
        CurrentRoomNum = -1;
        _isInit = false;
        _isSecretInit = false;
        _chatList.Clear();
        _chatSecretList.Clear();

        _callbackDelegate = (a) => { };
    }

    /// <summary>
    /// 連線逾時
    /// </summary>
    private void OnDisconnect()
    {
        // Shows a localized notice and closes the chat UI; no timer is restarted on this path.
        UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(1315), null);
        ChatHandle.Instance.HideChatUI();
    }

    #endregion
}
