/*
 * Holds the client's social data: friends, pending applications, recommended players, local NPC
 * helpers and the last server time. One instance, built elsewhere and registered with Init,
 * subscribes in its constructor to the server agent's friend and time responses. Each
 * Get...FromServer call queues a callback and sends its request through GameNetwork.InitRetry. The
 * matching response handler calls GameNetwork.DeInit, replaces the stored data, runs every queued
 * callback once and resets the queue. Accept, delete, invite and point gifts send a request and
 * then reload the friend list, while NPC cooldowns are stamped with server time and kept in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Framework;
using System;
using Zenlebex.Sqs.Common;

public class FriendManager
{
    /// <summary>
    /// Fired after each friend list or recommendation update, separately from the per-request
    /// callbacks.
    /// </summary>
    public static System.Action OnFriendListChange = () => { };
    public static System.Action OnFriendRecommandChange = () => { };

    //Server Time
    private static DateTime _currentTime;
    /// <summary>
    /// Server time from the last time response, which stays the default DateTime until one arrives.
    /// </summary>
    public static DateTime CurrentTime 
    { 
        get { return _currentTime; } 
        private set { _currentTime = value; } 
    }

    //單例
    private static FriendManager _instance;

    /// <summary>
    /// Accepted friends only, rebuilt by OnReceiveFriendList.
    /// </summary>
    private List<FriendInfoData> _friendList = new List<FriendInfoData>();
    /// <summary>
    /// Every received entry keyed by FriendID, pending ones included.
    /// </summary>
    private Dictionary<ulong, FriendInfoData> _friendTable = new Dictionary<ulong, FriendInfoData>();  
    private List<FriendInfoData> _applyList = new List<FriendInfoData>();
    private List<RecommendPlayerInfoData> _recommendList = new List<RecommendPlayerInfoData>();
    /// <summary>
    /// Built from attribute data in Init and never touched by server responses.
    /// </summary>
    private List<FriendInfoData> _npcFriendList = new List<FriendInfoData>();

    /// <summary>
    /// Callers waiting on each response, reset to a no-op after they run.
    /// </summary>
    private System.Action _recommandFriendsCallback = () => { };
    private System.Action _friendsCallback = () => { };
    private System.Action _getCurrentTimeCallback = () => { };

    public FriendManager()
    {
        // Throws only once an instance has been registered through Init.
        if (_instance != null)
        {
            throw new Exception("FriendManager is singleton. Do not create it directly.");
        }

        //註冊接收Server Agent接收推薦名單資訊
        Server.Agent.OnResFriendRecommend += OnReceiveRecommandList;

        //註冊接收Server Agent本身好友名單資訊
        Server.Agent.OnResFriendList += OnReceiveFriendList;

        //註冊接受玩家要求
        Server.Agent.OnResFriendAccept += OnAcceptFriendCallback;
        Server.Agent.OnResFriendDelete += OnDeleteFriendCallback;
        Server.Agent.OnResFriendInvite += OnInviteFriendCallback;

        //註冊接收Server Time
        Server.Agent.OnGetCurrentTime += OnReceiveCurrentTime;

    }

    /// <summary>
    /// 取得Manager實體,因為Manager是由GameVariable建立,為避免同一Manager建立兩個以上的情形發生.
    /// </summary>
    /// <param name="instance">由GameVariable建置的Manager實體</param>
    public static void Init(FriendManager instance)
    {
        // Later calls are ignored, so the first registered instance stays.
        if (_instance == null)
        {
            _instance = instance;

            //初始化NPC資料
            _instance._npcFriendList.Clear();            
            // Only NPC entries whose UID exists in the character table become NPC friends.
            foreach (System.Collections.Generic.KeyValuePair<uint, Zenlebex.Sqs.Common.AttributeDatas.NpcFriendsAttributeData> attributes in
                Zenlebex.Framework.BaseData<uint, Zenlebex.Sqs.Common.AttributeDatas.NpcFriendsAttributeData>.Data)
            {
                //先檢測NPC身上的角色ID是否存在角色表中
                if (Zenlebex.Framework.BaseData<uint, Zenlebex.Sqs.Common.AttributeDatas.CharactersAttributeData>.Data.ContainsKey(attributes.Value.UID))
                {                    
                    FriendInfoData data = new FriendInfoData();
                    //friendID是uint64型態, 玩家ID為int32型態. 所以使用函示來強轉型別
                    data.FriendID = Convert.ToUInt64(Server.Agent.MemberID.ToString() + attributes.Value.Priority.ToString());                    
                    data.Nickname = attributes.Value.DisplayName;

                    //取得存在PlayerPrefs上的世界時間, 如果是第一次執行則使用預設的初始時間
                    data.LastAssistTime = new DateTime(Convert.ToInt64(UnityEngine.PlayerPrefs.GetString(data.FriendID.ToString() + attributes.Value.UID.ToString(), "635241312000000000"))) ;

                    //建立角色的基礎資料
                    CharInfoData charData = new CharInfoData();
                    charData.CharTypeID = attributes.Value.UID;

                    //desp.function 協助會帶著裝備發動技能.
                    //而NPC的裝備有固定數量,由12001~12008開頭的裝備編號.
                    //再此默認不會有自身有裝備協助時會帶著裝備.
                    charData.EquipIDs = new ulong[0];

                    //依NPC等級設定其角色的等級及經驗值
                    charData.Exp = Zenlebex.Sqs.Common.AttributeDatas.CharacterLevelAttributeData.LevelMinExp((int)Zenlebex.Framework.BaseData<uint, Zenlebex.Sqs.Common.AttributeDatas.CharactersAttributeData>.Data[charData.CharTypeID].Stars,
                        attributes.Value.Level + 1);

                    //將角色資料放進NPC名單資料中
                    data.CharData = charData;

                    _instance._npcFriendList.Add(data);
                }
            }

            Zenlebex.Framework.Logging.CommonLogger.Debug("Init" + instance.GetType().ToString());
        }
    }

    /// <summary>
    /// 要求推薦好友名單資料
    /// </summary>
    /// <param name="callback">需要被更新資訊的UI調用func.</param>
    public static void GetRecommandFriendsFromServer(System.Action callback)
    {
        //將Callback註冊委派, 等到接收到資訊後調用.
        if (callback != null)
        {
            // Every callback added before the response arrives is run by that one response.
            _instance._recommandFriendsCallback += callback;
        }

        GameNetwork.InitRetry(() =>
        {
            //向Server Agent要求推薦好友資訊
            Server.Agent.ReqFriendRecommend();
        });
    }

    public static void GetFriendListFromServer(System.Action callback)
    {
        //將Callback註冊委派, 等到接收到資訊後調用.
        if (callback != null)
        {
            _instance._friendsCallback += callback;
        }

        GameNetwork.InitRetry(() =>
        {
            //向Server Agent要求好友名單資訊
            Server.Agent.ReqFriendList();
        });
    }

    public static void GetCurrentTimeFromServer(Action callback)
    {
        //將Callback註冊委派, 等到接收到資訊後調用.
        if (callback != null)
        {
            _instance._getCurrentTimeCallback += callback;
        }

        GameNetwork.InitRetry(() =>
        {
            //向Server Agent要求Server時間
            Server.Agent.ReqCurrentTime();
        });
    }

    /// <summary>
    /// Returns the live list, not a copy, so later responses clear and refill what the caller
    /// holds.
    /// </summary>
    public static List<RecommendPlayerInfoData> GetRecommandFriendsData()
    {
        return _instance._recommendList;
    }

    public static List<FriendInfoData> GetNPCFriendsData()
    {
        return _instance._npcFriendList;
    }

    //要求目前角色的好友名單
    public static List<FriendInfoData> GetFriendsListData()
    {
        return _instance._friendList;
    }

    //要求等待接受為您的好友名單
    public static List<FriendInfoData> GetApplyListData()
    {
        return _instance._applyList;
    }

    //確認是否已經是朋友
    public static bool CheckIsFriend(ulong friendID)
    {
        // Scans accepted friends only, so a pending application returns false.
        for (int i = 0; i < _instance._friendList.Count; i++)
        {
            if (_instance._friendList[i].FriendID == friendID)
                return true;
        }

        return false;
    }
    
    //接受好友邀請
    public static void AcceptFriend(ulong friendID)
    {
        // A friend list reload is registered with InitTimeOut before the request goes out, and a
        // successful reply also reloads through OnAcceptFriendCallback.
        GameNetwork.InitTimeOut(() =>
        {
            GetFriendListFromServer(null);
        });

        Server.Agent.ReqFriendAccept(friendID);
    }

    public static void DeleteFriend(ulong friendID)
    {
        GameNetwork.InitTimeOut(() =>
        {
            GetFriendListFromServer(null);
        });
        Server.Agent.ReqFriendDelete(friendID);
    }

    public static void InviteFriend(ulong friendID)
    {
        GameNetwork.InitTimeOut(() =>
        {
            GetFriendListFromServer(null);
        });
        Server.Agent.ReqFriendInvite(friendID);
    }

    public static void PresentFriendPoint(ulong friendID)
    {
        // The reload is requested right after sending, without waiting for a reply to the gift.
        Server.Agent.ReqPresentFriendPoint(friendID);
        GetFriendListFromServer(null);
    }

    public static void SetNpcCDTime(FriendInfoData data)
    {
        // Runs once server time arrives. data must match an NPC entry by FriendID and CharTypeID,
        // because FindIndex returns -1 otherwise and the indexer throws.
        GetCurrentTimeFromServer(() =>
        {
            //存入查詢到的Server時間
            UnityEngine.PlayerPrefs.SetString(data.FriendID.ToString() + data.CharData.CharTypeID.ToString(), CurrentTime.Ticks.ToString());

            //清除原本的時間並重新加入
            int index = _instance._npcFriendList.FindIndex(x => x.FriendID == data.FriendID && x.CharData.CharTypeID == data.CharData.CharTypeID);
            data.LastAssistTime = CurrentTime;
            // The updated value is written back into the list, so later GetNPCFriendsData reads
            // see the new time.
            _instance._npcFriendList[index] = data;

        });
    }

    //呼叫此方法來get FriendInfoData
    public static bool GetFriendInfoData(ulong friendID, out FriendInfoData data)
    {
        if (_instance._friendTable.ContainsKey(friendID))
        {
            data = _instance._friendTable[friendID];
            return true;
        }

        // On a miss, data is a new default FriendInfoData, a warning is logged and false is
        // returned.
        data = new FriendInfoData();
        Zenlebex.Framework.Logging.CommonLogger.Warn("[FriendManager.GetFriendInfoData] don't exist in table on ID : " + friendID);
        return false;
    }

    private void OnReceiveCurrentTime(DateTime time)
    {
        GameNetwork.DeInit();

        // Callbacks read CurrentTime, so it is set before they run.
        CurrentTime = time;
        _getCurrentTimeCallback();
        _getCurrentTimeCallback = () => { };
    }

    private void OnAcceptFriendCallback(bool isSuccess, ulong friendID)
    {
        if (isSuccess)
        {
            GetFriendListFromServer(null);
        }
        else
        {
            Zenlebex.Framework.Logging.CommonLogger.Debug("[FriendManager.OnAcceptFriendCallback] Accept Friend Fail.");
        }
    }

    private void OnDeleteFriendCallback(bool isSuccess, ulong friendID)
    {
        if (isSuccess)
        {
            GetFriendListFromServer(null);
        }
        else
        {
            Zenlebex.Framework.Logging.CommonLogger.Debug("[FriendManager.OnDeleteFriendCallback] Delete Friend Fail.");
        }
    }

    private void OnInviteFriendCallback(bool isSuccess, ulong friendID)
    {
        if (isSuccess)
        {
            // A successful invite reloads recommendations rather than friends.
            GetRecommandFriendsFromServer(null);
        }
        else
        {
            Zenlebex.Framework.Logging.CommonLogger.Debug("[FriendManager.OnInviteFriendCallback] Invite Friend Fail.");
        }
    }

    private void OnReceiveRecommandList(RecommendPlayerInfoData[] playerArray)
    {
        //避免timeout一直接收不到資料的情形發生
        GameNetwork.DeInit();

        _recommendList.Clear();
        _recommendList.AddRange(playerArray);
        _recommandFriendsCallback();
        _recommandFriendsCallback = () => { };

        OnFriendRecommandChange();
    }

    private void OnReceiveFriendList(FriendInfoData[] friendArray)
    {
        //避免timeout一直接收不到資料的情形發生
        GameNetwork.DeInit();

        // All three collections are rebuilt from the array, so entries absent from the server's
        // answer disappear.
        _friendTable.Clear();
        _friendList.Clear();
        _applyList.Clear();
        for (int i = 0; i < friendArray.Length; i++)
        {
            //IsFromFriend && !IsAccepted == 好友申請中,有人想加我,
            //但我還沒同意此玩家好友邀請
            //(註. A同時要求加B&C好友,若A先發出需要B再發出)
            //所以A會接受到兩筆A/B不為好友但IsFromFriend == true的實體.

            if (friendArray[i].IsFromFriend && !friendArray[i].IsAccepted)
            {
                _applyList.Add(friendArray[i]);
            }
            //朋友
            else if (friendArray[i].IsAccepted)            
                _friendList.Add(friendArray[i]);          

            // The first entry for an ID is kept in the table, while duplicates still reach the
            // lists above.
            if (!_friendTable.ContainsKey(friendArray[i].FriendID))
                _friendTable.Add(friendArray[i].FriendID, friendArray[i]);       
        }

        // Per-request callbacks run before the general change event.
        _friendsCallback();
        _friendsCallback = () => { };

        OnFriendListChange();
    }
}
