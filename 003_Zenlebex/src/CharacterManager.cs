/*
 * Keeps the local player's characters in step with the lobby server through a two-step request: an
 * ID array is requested first, and its reply triggers a request for the matching character info
 * array. The handler for that second reply is added to a one-shot delegate when the ID array
 * arrives and cleared after it runs, so each round trip applies the data once. The first reply
 * fills the local account's character dictionary; later replies add, refresh and remove entries
 * and refetch missions when the set changed. Queued per-account callbacks and the static refresh
 * delegate fire after the data is applied.
 */
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using System;
using System.Collections.Generic;

public class CharacterManager : CharacterSystemManager
{
    #region Public Data and Delegate
    /// <summary>
    /// Starts as a no-op so it can be invoked when nobody has subscribed; it receives the local
    /// account ID after every refresh.
    /// </summary>
    public static Action<ulong> PlayerCharacterRefreshDelegate = (a) => { };
    #endregion

    #region Private Data
    /// <summary>
    /// 本地玩家角色CharacterID数组
    /// </summary>
    private ulong[] _localCharIDArray;

    /// <summary>
    /// 玩家更新角色Callback
    /// </summary>
    private Dictionary<ulong, Action> _refreshPlayerCharacterCallbacks = new Dictionary<ulong, Action>();

    /// <summary>
    /// 本地玩家角色刷新的Callback
    /// </summary>
    private Action<CharInfoData[]> _refreshLocalPlayerCharacterCallbacks = (a) => { };

    #endregion

    #region Constructor
    public CharacterManager()
        : base()
    {
        // The three handlers form the refresh chain; OnGetCharInfo also accepts single-character
        // pushes for any owner.
        Server.LobbyView.Agent.OnGetCharInfo += OnReceiveCharInfo;
        Server.LobbyView.Agent.OnGetCharIDArray += OnReceiveCharIDArray;
        Server.LobbyView.Agent.OnGetCharInfoArray += OnReceiveCharInfoArray;
    }

    #endregion

    #region Public Static Method

    /// <summary>
    /// 从Server更新当前玩家的所有角色数据
    /// </summary>
    /// <param name="callback">刷新完毕调用的Callback</param>
    public static void GetLocalPlayerCharactersFromServer(Action callback = null)
    {
        var self = (CharacterManager)Instance;
        // The local account's dictionary must exist before the reply is handled, because
        // InitCharacterData and UpdateCharacterData index it directly and would throw
        // KeyNotFoundException.
        if (!self._playerCharacterList.ContainsKey(GameNetwork.LocalPlayer.AccountID))
        {
            self._playerCharacterList.Add(GameNetwork.LocalPlayer.AccountID, new Dictionary<ulong, PlayerCharacter>());
        }
        self.RefreshLocalPlayerCharacters(callback);
    }

    public static PlayerCharacter GetLocalPlayerCharacter(ulong charID)
    {
        return GetPlayerCharacter(GameNetwork.LocalPlayer.AccountID, charID);
    }

    public static ulong[] GetLocalPlayerCharacterIDArray()
    {
        // Null until the first ID array reply has arrived.
        return ((CharacterManager)Instance)._localCharIDArray;
    }
    #endregion

    protected void RefreshLocalPlayerCharacters(Action callback)
    {
        if (callback != null)
        {
            // Callbacks are chained per account, starting from a no-op, so each of several
            // requests made before the reply gets its callback run once when the reply arrives.
            if (!_refreshPlayerCharacterCallbacks.ContainsKey(GameNetwork.LocalPlayer.AccountID))
            {
                _refreshPlayerCharacterCallbacks.Add(GameNetwork.LocalPlayer.AccountID, () => { });
            }
            _refreshPlayerCharacterCallbacks[GameNetwork.LocalPlayer.AccountID] += callback;
        }
        Server.LobbyView.Agent.ReqCharIDArray();
    }

    #region Private Methods
    /// <summary>
    /// 主动请求之后的回调，数据整理后应返回待处理Object中。
    /// </summary>
    /// <param name="charInfo"></param>
    private void OnReceiveCharInfo(CharInfoData charInfo)
    {
        Dictionary<ulong, PlayerCharacter> playerCharacterDic = null;
        // Creates the owner's dictionary on demand, then either adds a new character or resets the
        // existing one in place so references to it stay valid.
        if (!_playerCharacterList.TryGetValue(charInfo.OwnerMemberID, out playerCharacterDic))
        {
            _playerCharacterList.Add(charInfo.OwnerMemberID, new Dictionary<ulong, PlayerCharacter>());
            playerCharacterDic = _playerCharacterList[charInfo.OwnerMemberID];
        }
        PlayerCharacter playerCharacter = null;
        if (!playerCharacterDic.TryGetValue(charInfo.CharID, out playerCharacter))
        {
            playerCharacter = new PlayerCharacter(charInfo);
            playerCharacterDic.Add(playerCharacter.CharacterID, playerCharacter);
        }
        else
        {
            playerCharacter.ResetInfos(charInfo);
        }
    }

    private void OnReceiveCharIDArray(ulong[] charIDArray)
    {
        _localCharIDArray = charIDArray;
        // Each ID array reply adds the handler once more; if two such replies arrive before an
        // info array, the handler runs twice on it.
        _refreshLocalPlayerCharacterCallbacks += OnRrefreshLocalPlayerCharacter;
        Server.LobbyView.Agent.ReqCharInfoArray(charIDArray);
    }

    private void OnReceiveCharInfoArray(CharInfoData[] charInfoArray)
    {
        // Reset right after invoking, so an info array that arrives without a preceding ID array
        // reply does nothing.
        _refreshLocalPlayerCharacterCallbacks(charInfoArray);
        _refreshLocalPlayerCharacterCallbacks = (a) => { };
    }

    private void OnRrefreshLocalPlayerCharacter(CharInfoData[] charInfoArray)
    {
        // The first reply only adds or resets characters; later replies also remove characters the
        // server no longer lists.
        if (_isInit)
        {
            UpdateCharacterData(charInfoArray);
        }
        else
        {
            InitCharacterData(charInfoArray);
        }

        if (_refreshPlayerCharacterCallbacks.ContainsKey(GameNetwork.LocalPlayer.AccountID))
        {
            // The queued callbacks run only after the data is applied, then are replaced by a
            // no-op so they do not fire again on the next refresh.
            _refreshPlayerCharacterCallbacks[GameNetwork.LocalPlayer.AccountID]();
            _refreshPlayerCharacterCallbacks[GameNetwork.LocalPlayer.AccountID] = () => { };
        }

        PlayerCharacterRefreshDelegate(GameNetwork.LocalPlayer.AccountID);
    }

    private void InitCharacterData(CharInfoData[] charInfoArray)
    {
        var characterDic = _playerCharacterList[GameNetwork.LocalPlayer.AccountID];
        PlayerCharacter playerCharacter = null;
        for (int i = 0; i < charInfoArray.Length; i++)
        {
            playerCharacter = null;
            if (!characterDic.TryGetValue(charInfoArray[i].CharID, out playerCharacter))
            {
                playerCharacter = new PlayerCharacter(charInfoArray[i]);
                characterDic.Add(playerCharacter.CharacterID, playerCharacter);
            }
            else 
			{
                playerCharacter.ResetInfos(charInfoArray[i]);
            }
        }

        if (!_isInit)
        {
            _isInit = true;
        }
    }

    private void UpdateCharacterData(CharInfoData[] charInfoArray)
    {
        var characterDic = _playerCharacterList[GameNetwork.LocalPlayer.AccountID];
        // Snapshot of the current IDs; every ID found in the reply is struck off, and those left
        // at the end are characters missing from the server's list. Example: stored 1, 2, 3 and
        // received 2, 3, 4 gives 4 added, 2 and 3 reset, 1 removed.
        ulong[] charIDTempArray = new ulong[characterDic.Count];
        characterDic.Keys.CopyTo(charIDTempArray, 0);
        var charIDTempList = new List<ulong>(charIDTempArray);

        var isDirty = false;            // 脏数据

        for (int i = 0; i < charInfoArray.Length; i++)
        {
            if (!characterDic.ContainsKey(charInfoArray[i].CharID))
            {
                var playerCharacter = new PlayerCharacter(charInfoArray[i]);
                characterDic.Add(playerCharacter.CharacterID, playerCharacter);
                if (!isDirty)
                {
                    isDirty = true;
                }
            }
            else
            {
                var playerCharacter = characterDic[charInfoArray[i].CharID];
                playerCharacter.ResetInfos(charInfoArray[i]);

                charIDTempList.Remove(charInfoArray[i].CharID);
            }
        }

        for (int i = 0; i < charIDTempList.Count; i++)
        {
            characterDic.Remove(charIDTempList[i]);

            if (!isDirty)
            {
                isDirty = true;
            }
        }

        // Missions are refetched only when a character was added or removed; resetting existing
        // characters leaves isDirty false.
        if (isDirty)
        {
            MissionSystem.GetMissionFromServer(null);
        }
    }

    #endregion
}
