using System;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// The world boss round as the server reports it, the local player's rating in it, and the boosts
/// chosen before a fight: slots 0 and 1 are the level's boosts, slot 3 a bought random one.
/// </summary>
public class WorldBossManager
{
    private static WorldBossManager _instance;

    private bool[] _buffStatus = new bool[4];
    private bool _isBuyRandomBuff;
    private Action _worldBossInfoCallback = () => { };
    private Action _playerInfoCallback = () => { };
    private Action _randomBuffCallback = () => { };

    public static WBInfoData CurrentWBInfoData { get; private set; }

    public static WBPlayerInfoData CurrentWBPlayerInfoData { get; private set; }

    public static ItemAttributeData RandomBuff { get; private set; }

    /// <summary>
    /// The instance listens to the agent of the login that made it.
    /// </summary>
    public WorldBossManager()
    {
        Server.Agent.OnResWorldBossInfo += OnResWorldBossInfo;
        Server.Agent.OnResCurWBPlayerInfo += OnResWBPlayerInfo;
        Server.Agent.OnResWBPlayerInfo += OnResWBPlayerInfo;
        Server.Agent.OnGetPrepareLevelBuff += OnGetPrepareLevelBuff;
    }

    /// <summary>
    /// Called at each login with that login's instance.
    /// </summary>
    public static void Init(WorldBossManager instance)
    {
        _instance = instance;
    }

    public static void GetWorldBossInfo(Action callback)
    {
        _instance._worldBossInfoCallback += callback;
        GameNetwork.InitRetry(() => { Server.Agent.ReqWorldBossInfo(); });
    }

    /// <summary>
    /// The local player's info in the current round.
    /// </summary>
    public static void GetWorldBossPlayerInfo(Action callback)
    {
        _instance._playerInfoCallback += callback;
        GameNetwork.InitRetry(() => { Server.Agent.ReqWBCurrentPlayerInfo(); });
    }

    /// <summary>
    /// The local player's info in the given round.
    /// </summary>
    public static void GetSpecifyWaveWBPlayerInfo(ulong roundID, Action callback)
    {
        _instance._playerInfoCallback += callback;
        GameNetwork.InitRetry(() => { Server.Agent.ReqWBPlayerInfo(roundID); });
    }

    public static void GetWBRandomBuffFromServer(Action callback)
    {
        _instance._randomBuffCallback += callback;
        _instance._isBuyRandomBuff = true;
        GameNetwork.InitTimeOut(null);
        Server.Agent.ReqPrepareLevelBuff();
    }

    public static bool GetBuffStatus(int buffIndex)
    {
        return _instance._buffStatus[buffIndex];
    }

    /// <summary>
    /// Flips the boost; the callback gets its new state.
    /// </summary>
    public static void ChangeBuffStatus(int index, Action<bool> callback)
    {
        _instance._buffStatus[index] = !_instance._buffStatus[index];
        callback(_instance._buffStatus[index]);
    }

    /// <summary>
    /// Starts a fight in the current round, paying for the chosen boosts.
    /// </summary>
    public static void EnterGame()
    {
        LevelModeAttributeData levelData = LevelModeAttributeData.GetLevelModeAttribute(CurrentWBInfoData.LevelIndex);
        ulong cost = UICommon.Instance.CountBuffConsumeMoney(_instance._buffStatus, levelData);
        GameNetwork.EnterWorldBoss(CurrentWBInfoData.LevelIndex, CurrentWBInfoData.RoundID, cost, _instance.OnEnterGame);
    }

    /// <summary>
    /// The chosen boosts take effect; a random boost is used up.
    /// </summary>
    private void OnEnterGame(bool success)
    {
        LevelModeAttributeData levelData = LevelModeAttributeData.GetLevelModeAttribute(CurrentWBInfoData.LevelIndex);
        UICommon.Instance.ActivePVEBuff(_buffStatus, _buffStatus[3] ? RandomBuff.BuffID : 0, levelData);
        _buffStatus[3] = false;
        RandomBuff = null;
    }

    private void OnResWorldBossInfo(WBInfoData data)
    {
        GameNetwork.DeInit();
        CurrentWBInfoData = data;
        Action callback = _worldBossInfoCallback;
        _worldBossInfoCallback = () => { };
        callback();
    }

    private void OnResWBPlayerInfo(WBPlayerInfoData data)
    {
        GameNetwork.DeInit();
        CurrentWBPlayerInfoData = data;
        Action callback = _playerInfoCallback;
        _playerInfoCallback = () => { };
        callback();
    }

    /// <summary>
    /// Only a boost this manager asked for is taken.
    /// </summary>
    private void OnGetPrepareLevelBuff(uint itemIndex)
    {
        if (_isBuyRandomBuff)
        {
            _isBuyRandomBuff = false;
            GameNetwork.DeInit();
            ItemAttributeData itemData;
            if (ItemAttributeData.Data.TryGetValue(itemIndex, out itemData))
            {
                RandomBuff = itemData;
                _buffStatus[3] = true;
                Action callback = _randomBuffCallback;
                _randomBuffCallback = () => { };
                callback();
            }
            else
            {
                CommonLogger.Warn("[WorldBossManager.OnGetPrepareLevelBuff] can't find attribute data : " + itemIndex);
            }
        }
    }
}
