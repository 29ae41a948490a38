/*
 * Wraps the client's server traffic behind static calls: login and its data loading, entering and
 * ending PVE, world boss, infinite challenge and PVP stages, and publishing marquee messages. Most
 * requests first move the shared connection status; any non-playing status opens the connecting
 * panel and restarts a countdown timer. The request itself is stored as LastAction through
 * InitRetry or SetRetryCallBack. When a reply arrives, DeInit resets the timer, hides the panel
 * and clears the stored retry and timeout actions. If the timer runs out first, OnServerTimeOut
 * opens a confirm window whose answer replays LastAction through ReTryConnect.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Protocol;
using LitJson;
using SceneManager = Zenlebex.Framework.SceneManager;

// 對遊戲網路系統進行公開的功能封裝。
public static class GameNetwork
{
    /// <summary>
    /// ChangeConnectStatus keeps the connecting panel closed only for InLobby, PVE, PVP, Challenge
    /// and WordBoss; every other value opens it and restarts the timeout countdown.
    /// </summary>
    public enum ConnectStatus
    {
        WaitingConnect = 0,
        Connecting,
        Connected,
        Disconnected,
        Joining,
        Resulting,
        Leaving,
        InLobby,
        PVE,
        PVP,
        Challenge,
        WordBoss,
    }

    /// <summary>
    /// Appended to the account id and the joined marquee parameters before hashing in
    /// SendMarqueeToServer; the hash is sent as the ts query value.
    /// </summary>
    private const string MD5_SALT = "<marquee-salt>";

    /// <summary>
    /// Starts as a no-op so it can be invoked without a null check. Login adds callbacks to it, and
    /// LoginFailed or WaitForDatas invoke it once and then reset it to a new no-op.
    /// </summary>
    private static Action<bool> _loginDelegate = new Action<bool>(a => { });

    // 等待Server回應的時間(秒數)
    private static int _serverTimeOutT = 5;
    /// <summary>
    /// Counts down _serverTimeOutT seconds and calls OnServerTimeOut on expiry.
    /// ChangeConnectStatus, SetRetryCallBack and ReTryConnect restart it, and OnServerCallBacked
    /// calls ResetTimer with no arguments when a reply arrives.
    /// </summary>
    private static Timer _networkTimeOutTimer = new Timer(Timer.TimerType.Reciprocal, _serverTimeOutT, OnServerTimeOut);

    /// <summary>
    /// 客戶端代表隊清單。
    /// </summary>
    public static ClientTeamManager<PVEPlayerComponent, ClientPVEPlayer> PVETeam;

    /// <summary>
    /// 本機玩家戰鬥元件。
    /// </summary>
    public static PlayerComponent LocalPlayerComponent;

    /// <summary>
    /// 本機玩家客戶端模型。
    /// </summary>
    public static ClientPlayer LocalPlayer;

    /// <summary>
    /// 本機關卡操作系統。
    /// </summary>
    private static LMOGameSystem _gameSystem;
    
    // 連線等待中的重試函式。
    private static Action _initAction;
    /// <summary>
    /// Collects actions registered through InitTimeOut. OnServerTimeOut runs them once, and both it
    /// and OnServerCallBacked replace the delegate with a fresh no-op, so a registration lasts only
    /// until the next reply or timeout.
    /// </summary>
    private static Action _onTimeOut = new Action(() => { });

    // 記錄遊戲狀態
    private static ConnectStatus _ConnectionStatus;
    public static ConnectStatus ConnectionStatus
    {
        get { return _ConnectionStatus; }
    }

    // 記錄上一個動作
    private static Action LastAction;

    // 記錄自己的陣型資訊
    private static ClientPlayer.TroopInfo _troopInfo = new ClientPlayer.TroopInfo(0);

    /// <summary>
    /// 本機登入後，玩家是否已收到要給伺服器的事件旗標?
    /// </summary>
    private static bool _eventFlagReady = false;

    /// <summary>
    /// Runs before any other static member of the class is used, so the status handler is attached
    /// before Login can send anything.
    /// </summary>
    static GameNetwork()
    {
        // 處理Server狀態改變跟逾時的Delegate
        Server.OnStatusChanged += OnServerStatusChanged;
    }

    /// <summary>
    /// 處理登入失敗的情況。
    /// </summary>
    /// <param name="errCode">登入失敗的錯誤碼。</param>
    public static void OnLoginFailed(LoginResponseContract.ResponseCode errCode)
    {
        // 清空所有事件回呼。
        GameNetwork.DeInit();
    }

    /// <summary>
    /// 開始進行登入作業。
    /// </summary>
    public static void Login(string account, AccountType accountType, string passwd, string nickName, Action<bool> loginCallBack)
    {
        // The credentials go onto Server's static fields instead of being passed as arguments to
        // the login call.
        Server.Account = account;
        Server.AccountType = accountType;
        Server.Password = passwd;
        Server.NickName = nickName;

        // 記錄登入回呼函式、改變連線狀態。
        ChangeConnectStatus(ConnectStatus.Connecting);
        // Callbacks are added, not replaced, so calling Login twice before a result leaves both
        // callbacks to fire together.
        _loginDelegate += loginCallBack;

        // Stores the same login call as LastAction so a timeout can replay it through
        // ReTryConnect. It is registered before the first attempt, so the countdown is already
        // running when the request goes out.
        SetRetryCallBack(() =>
        {
            Singleton<Server>.Instance.Login(LoginSucceed, LoginFailed);
        });

        Singleton<Server>.Instance.Login(LoginSucceed, LoginFailed);
    }

    public static bool BePveExpBonus { get; private set; }

    public static bool BePveGoldBonus { get; private set; }

    /// <summary>
    /// 開始進入PVE關卡遊戲。
    /// </summary>
    /// <param name="levelIndex">進入的關卡編號。</param>
    /// <param name="callback">進入遊戲完成時的回呼函式。</param>
    public static void EnterGame(int levelIndex, ulong gamePoint, ulong assistFriendID, Action<bool> callback = null)
    {
        // Only the lobby and the result screen allow a new entry; while Joining or inside a stage,
        // the request is logged and dropped.
        if (_ConnectionStatus != ConnectStatus.InLobby && _ConnectionStatus != ConnectStatus.Resulting)
        {
            CommonLogger.Debug("You can't join two game in the same time.");

            return;
        }

        // Kept so a refused entry goes back to where it started. For example, starting from
        // Resulting, a false result sets the status back to Resulting rather than InLobby.
        var priviousStatus = _ConnectionStatus;

        ChangeConnectStatus(ConnectStatus.Joining);

        InitRetry(() =>
        {
            Server.LobbyView.Agent.ReqEnterGame(levelIndex, gamePoint, assistFriendID, (bool result, bool beGoldBonus, bool beExpBonus) =>
                {
                    // Any reply, success or not, ends the wait: the timer is reset and the
                    // connecting panel is hidden.
                    GameNetwork.DeInit();

                    // 設定玩家客戶端
                    PVETeam.SetPVEPlayer(GameNetwork.LocalPlayer);
                    BePveGoldBonus = beGoldBonus;
                    BePveExpBonus = beExpBonus;

                    // Missions are refreshed before the stage loads. The callback, the stage entry
                    // and the status change all wait for that response.
                    MissionSystem.GetMissionFromServer(() =>
                    {
                        if (callback != null)
                        {
                            // The callback is cleared before it is invoked, so it runs at most
                            // once even if this handler is reached again. It receives the raw
                            // server result, before the level check below.
                            var temp = callback;
                            callback = null;
                            temp(result);
                        }
                        if (result)
                        {
                            // A level missing from the local level table leaves the status at its
                            // earlier value, even when the server accepted the entry.
                            if (BaseData<int, LevelModeAttributeData>.Data.ContainsKey(levelIndex))
                            {
                                // 進入新的關卡。
                                StageManager.EnterGame(levelIndex);
                                ChangeConnectStatus(ConnectStatus.PVE);
                            }
                            else
                            {
                                ChangeConnectStatus(priviousStatus);
                            }
                        }
                        else
                        {
                            ChangeConnectStatus(priviousStatus);
                        }
                    });
                });
        });
    }

    /// <summary>
    /// 開始進入PVE關卡遊戲。
    /// </summary>
    /// <param name="levelIndex">進入的關卡編號。</param>
    /// <param name="callback">進入遊戲完成時的回呼函式。</param>
    public static void EnterWorldBoss(int levelIndex, ulong roundID, ulong gamePoint, Action<bool> callback = null)
    {
        // Same entry guard as EnterGame: only InLobby or Resulting may start the world boss.
        if (_ConnectionStatus != ConnectStatus.InLobby && _ConnectionStatus != ConnectStatus.Resulting)
        {
            CommonLogger.Debug("You can't join two game in the same time.");

            return;
        }

        var priviousStatus = _ConnectionStatus;

        ChangeConnectStatus(ConnectStatus.Joining);

        InitRetry(() =>
        {
            Server.Agent.ReqStartWorldBoss(roundID, gamePoint, 
                (ulong rid, bool success, string errMsg, bool beFinished, int curBossHP) =>
            {
                GameNetwork.DeInit();

                // 設定玩家客戶端
                PVETeam.SetPVEPlayer(GameNetwork.LocalPlayer);

                // There are three outcomes. A failed request logs errMsg, and a boss already
                // killed (beFinished) returns without loading. Otherwise the stage loads with the
                // boss HP the server reported.
                if (!success)
                {
                    CommonLogger.Error(errMsg);

                    ChangeConnectStatus(priviousStatus);
                }
                else if (beFinished)
                {
                    CommonLogger.Debug("Boss is dead!!");
                    ChangeConnectStatus(priviousStatus);
                }
                else
                {
                    MissionSystem.GetMissionFromServer(() =>
                    {
                        if (BaseData<int, LevelModeAttributeData>.Data.ContainsKey(levelIndex))
                        {
                            if (callback != null)
                            {
                                // Unlike EnterGame, the callback here fires only when the stage
                                // actually loads, never on a failed reply.
                                callback(success);
                            }

                            // 進入新的關卡。
                            StageManager.EnterWorldBoss(levelIndex, rid, curBossHP);

                            ChangeConnectStatus(ConnectStatus.WordBoss);
                        }
                        else
                        {
                            ChangeConnectStatus(priviousStatus);
                        }
                    });
                }
            });
        });
    }

    /// <summary>
    /// 開始進入無限關卡遊戲。
    /// </summary>
    /// <param name="levelIndex">進入的關卡編號。</param>
    /// <param name="callback">進入遊戲完成時的回呼函式。</param>
    public static void EnterChallenge(int levelIndex, int startWave, ulong gamePoint, Action<bool> callback = null)
    {
        if (_ConnectionStatus != ConnectStatus.InLobby && _ConnectionStatus != ConnectStatus.Resulting)
        {
            CommonLogger.Debug("You can't join two game in the same time.");
            
            return;
        }

        var priviousStatus = _ConnectionStatus;

        ChangeConnectStatus(ConnectStatus.Joining);

        // The response handler is set on the agent before the request goes out. Assigning it
        // replaces any handler left from an earlier challenge entry.
        Server.Agent.OnResStartInfChl = (success) =>
        {
            GameNetwork.DeInit();

            // 設定玩家客戶端
            PVETeam.SetPVEPlayer(GameNetwork.LocalPlayer);

            if (success)
            {
                MissionSystem.GetMissionFromServer(() =>
                {
                    if (BaseData<int, LevelModeAttributeData>.Data.ContainsKey(levelIndex))
                    {
                        if (callback != null)
                        {
                            callback(success);
                        }

                        // 進入新的關卡。
                        StageManager.EnterChallenge(levelIndex, startWave);

                        ChangeConnectStatus(ConnectStatus.Challenge);

                        // The wave-end reward handler is only wired once the challenge stage has
                        // loaded. EndChallenge clears it after a successful end.
                        Server.Agent.OnResEndWaveInfChl = (lvlID, wave) =>
                        {
                            OnReceiveChallengeReward(lvlID, wave);
                        };
                    }
                    else
                    {
                        ChangeConnectStatus(priviousStatus);
                    }
                });
            }
            else
            {
                ChangeConnectStatus(priviousStatus);
            }
        };

        InitRetry(() =>
        {
            Server.Agent.ReqStartInfChl(levelIndex, gamePoint);
        });
    }

    /// <summary>
    /// 開始進入PVP關卡遊戲。
    /// </summary>
    /// <param name="beRankChallenge">true對手是否是藍圖武將；false對手是否是好友或蛋洞抓到的隊友。</param>
    /// <param name="levelIndex">進入的關卡編號。</param>
    /// <param name="opponentMemberID">有值，為藍圖的對手ID。否則為好友ID或蛋洞對戰員ID。</param>
    /// <param name="callback">進入遊戲完成時的回呼函式。有成功的回呼函式。</param>
    public static void EnterPVP(bool beRankChallenge, int levelIndex, ulong opponentMemberID, Action<bool> callback = null)
    {
        if (_ConnectionStatus != ConnectStatus.InLobby && _ConnectionStatus != ConnectStatus.Resulting)
        {
            CommonLogger.Debug("You can't join two game in the same time.");

            return;
        }

        var priviousStatus = _ConnectionStatus;
        ChangeConnectStatus(ConnectStatus.Joining);

        // The callback at the end of this handler receives the server's success flag, whether or
        // not the level check later loads the stage.
        Server.Agent.OnResPvPStart = (success, errmsg) =>
        {
            GameNetwork.DeInit();

            if (success)
            {
                MissionSystem.GetMissionFromServer(() =>
                {
                    if (BaseData<int, LevelModeAttributeData>.Data.ContainsKey(levelIndex))
                    {
                        // 進入新的關卡。
                        StageManager.EnterPVP(levelIndex);

                        ChangeConnectStatus(ConnectStatus.PVP);

                        // Makes the next return to the lobby open the PVP main panel.
                        UICommon.Instance.ReturnLobbyWillOpenUI = UIManager.UIPanelType.Lobby_PVPMainFunction;
                    }
                    else
                    {
                        ChangeConnectStatus(priviousStatus);
                    }
                });
            }
            else
            {
                ChangeConnectStatus(priviousStatus);
            }

            if (callback != null)
            {
                var t = callback;
                callback = null;
                t(success);
            }
        };

        InitRetry(() =>
        {
            Server.Agent.ReqPvPStart(beRankChallenge, opponentMemberID);
        });        
    }

    /// <summary>
    /// 離開遊戲。
    /// </summary>
    public static void EndGame()
    {
        // Resulting keeps the connecting panel up. It is also one of the two states from which the
        // entry calls accept a new request.
        ChangeConnectStatus(ConnectStatus.Resulting);

        InitRetry(() =>
            {
                // The request reports StageManager.Complete along with the player's stage exp and
                // points. Complete also decides which result screen opens below.
                Server.LobbyView.Agent.ReqEndGame(StageManager.Complete, GameNetwork.LocalPlayer.StageExp, GameNetwork.LocalPlayer.StagePoint,
                    (bool ok, LootInfoData lootInfo, LootInfoData[] remainItems, TimeSpan gameTime) =>
                    {
                        GameNetwork.DeInit();
                        // Achievement and mission sync runs as a strict chain: push dirty
                        // achievements, push dirty missions, reload achievements, check
                        // completions, then reload missions. Each step starts only in the previous
                        // step's callback, and the same chain runs after PVP, challenge and world
                        // boss ends.
                        AchievementSystem.UpdateDirtyAchievementToServer(() => {
                            MissionSystem.UpdateDirtyMissionToServer(()=> {
                                AchievementSystem.GetAchievementFromServer(() => {
                                    MissionSystem.CheckCompleteMission(() => {
                                        MissionSystem.GetMissionFromServer(null);
                                    });
                                });
                            });
                        });

                        // A cleared stage plays the loot box cutscene with the loot and remaining
                        // items, while a failed one opens the PVE result panel directly. In both
                        // cases the result data is filled next.
                        if (StageManager.Complete)
                        {
                            DrawingBoxHandle.Instance.SetData(lootInfo, remainItems);

                            DrawingBoxHandle.Instance.PlayCutscene();
                        }
                        else
                        {
                            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVEResult, true);
                        }

                        PVEResultHandle.Instance.SetPVEResultData(StageManager.Complete, gameTime, GameNetwork.LocalPlayer.StagePoint, lootInfo, remainItems);

                        // Only the inventory that matches the loot's item type is reloaded.
                        RefreshInfo(lootInfo.Type);

                        // 離開戰場、回到大廳。
                        StageManager.EndGame();
                    });
            });
    }

    /// <summary>
    /// Picks which server store to reload from the item type: characters for Char, equipment for
    /// the four gear types, and materials for Item and Materials. Any other type reloads nothing.
    /// </summary>
    public static void RefreshInfo(ItemType type)
    {
        switch (type)
        {
            case ItemType.Char:
                CharacterManager.GetLocalPlayerCharactersFromServer();
                break;
            case ItemType.Weapons:
            case ItemType.Armor:
            case ItemType.Necklace:
            case ItemType.Rings:
                ItemManager.GetEquipsFromServer();
                break;
            case ItemType.Item:
            case ItemType.Materials:
                ItemManager.GetMaterialFromServer();
                break;
        }
    }

    /// <summary>
    /// 離開PVP遊戲。
    /// </summary>
    /// <param name="isWin">是否勝利。</param>
    public static void EndPVP(bool isWin)
    {
        // The PVP AI is disabled and the match timer paused as soon as the end is requested,
        // before any reply arrives. The timer is destroyed once the reply comes, whether it
        // succeeded or not.
        ChangeConnectStatus(ConnectStatus.Resulting);

        StageManager.Instance.DisablePVPPlayerAI();
        PVPBattleTopInfoHandle.Instance.Timer.PauseTimer();

        Server.Agent.OnResPvPEnd = (success, msg, data) =>
        {
            GameNetwork.DeInit();
            AchievementSystem.UpdateDirtyAchievementToServer(() => {
                MissionSystem.UpdateDirtyMissionToServer(() => {
                    AchievementSystem.GetAchievementFromServer(() => {
                        MissionSystem.CheckCompleteMission(() => {
                            MissionSystem.GetMissionFromServer(null);
                        });
                    });
                });
            });

            if (success)
            {
                // The win or loss animation plays first, and the PVP result window opens in its
                // callback with the server's data. A failed reply only logs msg.
                InGameResultHandle.Instance.PlayResult(isWin, () =>
                {
                    // 離開遊戲，回到大廳
                    PVPBattleResultHandle.Instance.OpenPVPBattleResultUI(isWin, data);
                });
            }
            else
            {
                CommonLogger.Debug(msg);
            }

            // 關閉倒數計時了。
            PVPBattleTopInfoHandle.Instance.Timer.Destroy();
        };

        InitRetry(() =>
        {
            Server.Agent.ReqPvPEnd(isWin);
        });
    }

    /// <summary>
    /// 結束無限戰。
    /// </summary>
    /// <param name="endWave">玩家此次遊戲役到了第幾波。</param>
    public static void EndChallenge(int endWave)
    {
        // Does not change the connection status, but InitRetry still opens the waiting panel and
        // starts the countdown.
        Server.Agent.OnResEndInfChl = (success, during) =>
        {
            GameNetwork.DeInit();
            AchievementSystem.UpdateDirtyAchievementToServer(() => {
                MissionSystem.UpdateDirtyMissionToServer(() => {
                    AchievementSystem.GetAchievementFromServer(() => {
                        MissionSystem.CheckCompleteMission(() => {
                            MissionSystem.GetMissionFromServer(null);
                        });
                    });
                });
            });
            if (success)
            {
                // On success, the result UI gets the server's duration and the end wave and the
                // stage closes. The wave reward handler set by EnterChallenge is removed, and
                // materials and equipment are reloaded.
                InfiniteChallengeResultHandle.Instance.OpenInfiniteChallengeResultUI(during, endWave);
                StageManager.EndChallenge();
                Server.Agent.OnResEndWaveInfChl = null;
                ItemManager.GetMaterialFromServer();
                ItemManager.GetEquipsFromServer();
            }

            CommonLogger.Debug("end inifinite game success: " + success + "Time: " + during + "Wave: " + endWave);
        };

        InitRetry(() =>
        {
            Server.Agent.ReqEndInfChl(endWave);
        });
    }

    /// <summary>
    /// 離開世界補遊戲。
    /// </summary>
    public static void EndWorldBoss()
    {
        InitRetry(() =>
        {
            // The second argument is TotalAtkBossHPOfMinute multiplied by -1, so a value of 500 is
            // sent as -500.
            Server.Agent.ReqEndWorldBoss(StageManager.Instance.WorldBossRoundID, StageManager.Instance.TotalAtkBossHPOfMinute * -1,
                    (rid, success, errMsg, beFinished, curBossHP, realDamage, lastHit) =>
                    {
                        GameNetwork.DeInit();

                        // When the server reports this player's hit as the last one, a
                        // ClearWorldBoss marquee carrying the player's name is published.
                        if (lastHit)
                        {
                            SendMarqueeToServer(MarqueeTypes.ClearWorldBoss, LocalPlayer.Name);
                        }

                        AchievementSystem.UpdateDirtyAchievementToServer(() => {
                            MissionSystem.UpdateDirtyMissionToServer(() => {
                                AchievementSystem.GetAchievementFromServer(() => {
                                    MissionSystem.CheckCompleteMission(() => {
                                        MissionSystem.GetMissionFromServer(null);
                                    });
                                });
                            });
                        });

                        CommonLogger.Debug("End world boss game.");
                    });
        });

        // The result UI opens and the stage closes right after the request is sent, without
        // waiting for the reply. The reply only handles the marquee, the sync chain and DeInit.
        InfiniteChallengeResultHandle.Instance.OpenInfiniteChallengeResultUI();

        // 離開世界補。
        StageManager.EndWorldBoss();
    }

    /// <summary>
    /// 強制離開遊戲、不記錄任何遊戲歷程。
    /// </summary>
    public static void BackToLobby()
    {
        // InLobby keeps the panel closed. DeInit then drops any pending retry, timeout action and
        // countdown, so no timeout fires after leaving the stage.
        ChangeConnectStatus(ConnectStatus.InLobby);

        GameNetwork.DeInit();

        StageManager.BackToLobby();
    }

    /// <summary>
    /// 在連線等待視窗中註冊所有初始化重試函式。
    /// </summary>
    /// <param name="retry">要執行的函式。</param>
    public static void InitRetry(Action retry)
    {
        // _initAction only wraps retry. SetRetryCallBack opens the waiting panel and stores a
        // clone of retry as LastAction before the first send, so a timeout during this first
        // attempt can already replay it.
        _initAction = () =>
        {
            retry();
        };

        // 設定重連的Action和總時間上限。
        SetRetryCallBack(retry);

        // 執行所有Action
        _initAction();
    }

    /// <summary>
    /// 在連線等待視窗中註冊逾時的執行函式。
    /// </summary>
    /// <param name="timeout">要執行的函式。</param>
    public static void InitTimeOut(Action timeout)
    {
        // Null is skipped so the combined delegate stays callable. Passing null to
        // SetRetryCallBack keeps the current LastAction while still opening the panel and
        // restarting the countdown.
        if (timeout != null)
        {
            _onTimeOut += timeout;
        }
        SetRetryCallBack(null);
    }
    /// <summary>
    /// Called when a server reply arrives, and also on login failure, lobby return and the end of
    /// login loading.
    /// </summary>
    public static void DeInit()
    {
        OnServerCallBacked();
    }

    /// <summary>
    /// 使用者登入成功。
    /// </summary>
    static void LoginSucceed()
    {
        // 計算登入所需時間
        Server.LobbyView.Agent.ReqLog("Login");
        // Records the moment login finished, in seconds since the app started.
        Server.GameStartTime = Time.realtimeSinceStartup;
        ChangeConnectStatus(ConnectStatus.Connected);
        CommonLogger.Debug("[GameNetwork.LoginSucceed] LoginSucceed. ");

        // 初始化遊戲基礎系統
        ItemSystemManager.Init(new ItemManager());
        // Each game system is created and handed to its manager's Init before any of the data
        // requests below.
        CharacterSystemManager.Init(new CharacterManager());
        WorldBossManager.Init(new WorldBossManager());
        LotteryManager.Init(new LotteryManager());
        FriendManager.Init(new FriendManager());

        // 關卡、玩家系統。
        GameNetwork.PVETeam = new ClientTeamManager<PVEPlayerComponent, ClientPVEPlayer>();
        // The local player is built from the lobby agent's member id, nickname and current troop.
        // It is therefore only set after a successful login, yet the stage, result and marquee
        // code here reads it directly.
        GameNetwork.LocalPlayer = new ClientPlayer(Server.LobbyView.Agent.MemberID, Server.LobbyView.Agent.Nickname, 
            Server.LobbyView.Agent.CurrentTroopIndex, Server.Agent.VIPLv, FBManager.IsUseFB);

        FBManager.ReportInstall();
        // The tracking start call is made only when both an app id and a non-empty key are
        // configured.
        if (ConfigManager.PartytrackAndroidAppID != 0 && ConfigManager.PartytrackAndroidKey != string.Empty)
        {
            Partytrack.start(ConfigManager.PartytrackAndroidAppID, ConfigManager.PartytrackAndroidKey);
        }

        // 取得時間，再開始讀取服務器資料。
        ClientTimeService.GetTimeFromServer(() =>
        {
            // 讀取服務器陣型資訊。
            Server.LobbyView.Agent.ReqTroopInfo(LocalPlayer.CurrentTroopIndex, (troopIndex, char0, char1, char2)=>
            {
                // The troop is only stored here. WaitForDatas applies it to LocalPlayer after all
                // other data has arrived.
                _troopInfo.TroopIndex = troopIndex;
                _troopInfo.FirstChar = char0;
                _troopInfo.SecondChar = char1;
                _troopInfo.ThirdChar = char2;
                // 讀取服務器武將資訊。
                ItemManager.GetEquipsFromServer(()=>
                {
                    CharacterManager.GetLocalPlayerCharactersFromServer();
                    Server.LobbyView.Agent.ReqCharBook();

                    // 請求、設定玩家可觸發的事件旗標到Server上。
                    Server.Agent.OnGetEventFlag += OnGetEventFlag;
                    Server.Agent.ReqGetEventFlag();

                    ItemManager.GetMaterialFromServer();
                });

                MissionSystem.GetMissionFromServer();

                // 啟動LMOGameSystem的關卡系統設定掛鉤。
                _gameSystem = GameObject.Find("GameSystem").GetComponent<LMOGameSystem>();
                // WaitForDatas runs as a coroutine on the scene object named GameSystem, which
                // must carry an LMOGameSystem component.
                _gameSystem.StartCoroutineDelegate(WaitForDatas);
            });
        });

        DepositManager.Init();
    }

    /// <summary>
    /// 使用者登入失敗。
    /// </summary>
    static void LoginFailed(Server.UnreadyReason reason)
    {
        // WaitingConnect is not a playing state, so it reopens the panel and restarts the
        // countdown until DeInit below clears them.
        ChangeConnectStatus(ConnectStatus.WaitingConnect);

        if (_loginDelegate != null)
        {
            // 通知登入視窗需把狀態還原成可登入的狀態。
            _loginDelegate(false);
            // The login screen is told false once, and then the delegate is replaced so later
            // results cannot reach the same callbacks.
            _loginDelegate = new Action<bool>(a => { });
        }

        GameNetwork.DeInit();
        CommonLogger.Debug("[GameNetwork.LoginFailed] Login Failed, Reason : " + reason);
    }

    static void OnGetEventFlag(bool[] flags)
    {
        // Sets the player's flags before the ready flag, so WaitForDatas never sees ready without
        // flags.
        GameNetwork.LocalPlayer.RefreshEventFlag(flags);
        _eventFlagReady = true;
        Server.Agent.OnGetEventFlag -= OnGetEventFlag;
    }

    /// <summary>
    /// 在登入階段等待所有其餘的連線動作、確認遊戲已可進行操作。
    /// </summary>
    static IEnumerator WaitForDatas()
    {
        // Reports true to the login screen straight away so it shows the second stage of progress,
        // then replaces the delegate.
        if (_loginDelegate != null)
        {
            // 通知登入頁進入第二段登入進度。
            _loginDelegate(true);
            _loginDelegate = new Action<bool>(a => { });
        }

        // 檢查服務器提供的所有資料、是否都已經下載完成。
        while (GameNetwork.LocalPlayer.CharBag == null ||
               GameNetwork.LocalPlayer.CharBook == null ||
               ItemSystemManager.IsInit == false ||
               CharacterSystemManager.IsInit == false ||
               _eventFlagReady == false || MissionSystem.IsInit == false ||
               LoginCenterHandle.IsAllCutsceneFinished == false)
        {
            // Checks once per frame until the character bag and book, item and character systems,
            // event flags, missions and login cutscenes are all ready.
            yield return null;
        }

        // Only after the loop: the troop info saved during login replaces the player's, the status
        // becomes InLobby and the lobby scene loads.
        GameNetwork.LocalPlayer.ReplaceTroopInfo(_troopInfo);
        ChangeConnectStatus(ConnectStatus.InLobby);
        LoadingManager.SetLoadingTexture();
        SceneManager.ChangeScene("LobbyScene_Controller", "Lobby", "Loading");

        // 把自己預設加入EG到EventMonitor上
        EventSystem.AddEventGroup(LocalPlayer.ID, "Global");

        // Clears the waiting panel, timer and stored retry left over from the login requests.
        DeInit();        
    }

    /// <summary>
    /// 改變目前本機與連線伺服器的連線狀態。
    /// </summary>
    static void ChangeConnectStatus(ConnectStatus status)
    {
        // The status is stored first, so playing states are recorded too. Only non-playing states
        // go on to open the panel and restart the countdown.
        _ConnectionStatus = status;

        if (status == ConnectStatus.InLobby || status == ConnectStatus.PVE || status == ConnectStatus.PVP ||
            status == ConnectStatus.Challenge || status == ConnectStatus.WordBoss)
        {
            return;
        }

        // 遊戲進入任何動作中，將連線等待視窗開啟來等待Server回應。
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Connecting_Panel, true);

        if (_networkTimeOutTimer == null)
        {
            _networkTimeOutTimer.StartTimer();
        }
        else
        {
            // Restarts the countdown with the full _serverTimeOutT, so each status change gives
            // the server another five seconds.
            _networkTimeOutTimer.ResetTimer(Timer.TimerType.Reciprocal, _serverTimeOutT, OnServerTimeOut);
        }
    }


    /// <summary>
    /// 處理Server連線成功或是失敗，進行連線等待視窗的關閉跟呼叫主要通訊。
    /// </summary>
    /// <param name="status">Server連線狀態doc.field name=Status</param>
    static void OnServerStatusChanged(Server.Status status)
    {
        DebugLog.Log = "[GameNetwork.OnServerStatusChanged] status = " + status;

        // 創號(Account == null) or 未創號並決定在其它區創號時，只會連線第一次，所以不需要等到第二次連線 
        if (status == Server.Status.NotReady
            && _ConnectionStatus == ConnectStatus.Connecting)
        {
            // Only a NotReady report while Connecting is handled. It sets WaitingConnect, which
            // also opens the panel and restarts the countdown.
            CommonLogger.Error("Connect faild, server is NotReady.");
            ChangeConnectStatus(ConnectStatus.WaitingConnect);
        }
    }
    private static void OnReceiveChallengeReward(int levelID, int wave)
    {
        InfiniteChallengeRewardHandle.Instance.SetRewardCallBack(levelID, wave);
    }
    /// <summary>
    /// Opens the waiting panel and restarts the countdown. A non-null action becomes LastAction as
    /// a cloned delegate, while null leaves the previous one in place.
    /// </summary>
    private static void SetRetryCallBack(Action action)
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Connecting_Panel, true);

        if (GameNetwork._networkTimeOutTimer == null)
        {
            GameNetwork._networkTimeOutTimer.StartTimer();
        }
        else
        {
            GameNetwork._networkTimeOutTimer.ResetTimer(Timer.TimerType.Reciprocal, GameNetwork._serverTimeOutT, GameNetwork.OnServerTimeOut);
        }

        if (action != null)
        {
            GameNetwork.LastAction = (Action)action.Clone();
        }
            
    }
    /// <summary>
    /// Hides the panel. If a request is stored, a warning window asks whether to keep connecting
    /// and routes the answer to ReTryConnect. In every case the server's retry count and connect
    /// queue are cleared, and the registered timeout actions run once and are replaced.
    /// </summary>
    private static void OnServerTimeOut(object[] param)
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Connecting_Panel, false);

        if (GameNetwork.LastAction != null)
        {
            ConfirmWindowsHandle.ContentFormat content = new ConfirmWindowsHandle.ContentFormat(
                UIUtil.GetUILocalizeMsg(UILocalize.ID.CONTENT_NOTICE_CONNECT_FAIL),
                UIUtil.GetUILocalizeMsg(UILocalize.ID.CONTENT_IS_CONTINUE_CONNECT),
                null, null, null, null, null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, content, ReTryConnect);
            // Resets the lobby's stage request state to 0 and raises the window to the NGUI4
            // layer; ReTryConnect puts it back to NGUI3.
            LobbyUIManager.StageRequestState = 0;
            ConfirmWindowsHandle.ChangeLayer(ConfirmWindowsHandle.Layer.NGUI4);
        }
        Singleton<Server>.Instance.ClearReTryTimes();
        Singleton<Server>.Instance.ClearConnectQuene();
        _onTimeOut();

        // 執行並清除逾時執行函式
        _onTimeOut = new Action(() => { });
    }
    /// <summary>
    /// Shared reply handler behind DeInit. It stops the countdown, hides the panel, and forgets the
    /// stored retry and timeout actions, so a late timeout has nothing to replay.
    /// </summary>
    private static void OnServerCallBacked()
    {
        if (_networkTimeOutTimer != null)
        {
            _networkTimeOutTimer.ResetTimer();
        }
        
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Connecting_Panel, false);

        _initAction = null;
        LastAction = null;

        // 清除逾時執行函式
        _onTimeOut = new Action(() => { });
    }
    /// <summary>
    /// The connected argument is not read. If a request is stored, the window is hidden and a clone
    /// of the request is stored again and resent, with the panel shown and the countdown restarted.
    /// </summary>
    private static void ReTryConnect(bool connected)
    {
        if (LastAction != null)
        {
            ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
            Action resendAction = (Action)GameNetwork.LastAction.Clone();
            SetRetryCallBack(resendAction);
            resendAction();
            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Connecting_Panel, true);
            _networkTimeOutTimer.ResetTimer(Timer.TimerType.Reciprocal, _serverTimeOutT, GameNetwork.OnServerTimeOut);
        }

        // Runs even without a stored request, returning the confirm window to NGUI3.
        ConfirmWindowsHandle.ChangeLayer(ConfirmWindowsHandle.Layer.NGUI3);
    }

    /// <summary>
    /// Each parameter is followed by a comma, so {"a","b"} gives "a,b,". That plain string is
    /// hashed with the account id and MD5_SALT into ts. The value and the nickname are both sent as
    /// base64 of their UTF-8 bytes, URL-escaped.
    /// </summary>
    public static void SendMarqueeToServer(MarqueeTypes type, params string[] param)
    {
        string nickName = WWW.EscapeURL(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(
            LocalPlayer.Name)));

        var builder = "";

        for (var i = 0; i < param.Length; i++)
        {
            builder += param[i] + ",";
        }
        
        string toBase64 = builder;

        builder = WWW.EscapeURL(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(builder)));

        string ts = CommonUtility.GetMD5(LocalPlayer.AccountID.ToString() + toBase64 + MD5_SALT);
               
        Singleton<EasyWWW>.Instance.Get("main/?class=marquee&op=publish&memberID=" + LocalPlayer.AccountID +
            "&nickName=" + nickName + "&type=" + (int)type + "&value=" + builder + "&ts=" + ts,
            (ok, rs) =>
            {
                // Only a reply that parses as true is logged as a success. A false reply is
                // ignored, and a body that bool.Parse rejects is logged as a warning.
                if (ok)
                {
                    try
                    {
                        if (bool.Parse(rs))
                        {
                            CommonLogger.Debug("insert marquee success");

                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonLogger.Warn("Failed to parse json format. ex = " + ex.Message + " result = " + rs);
                    }
                }
            });
    }
}
