/*
 * Tracks which pre-stage buffs the player has toggled for a challenge stage, fetches a random buff
 * from the server, and enters the stage charging the cost of the chosen buffs. State lives in a
 * lazily created instance behind static members. Its constructor subscribes to the server's
 * prepare-buff reply, so that reply is handled only once some static member has been touched.
 * Toggles persist between entries, except the random-buff slot, which is cleared after each
 * successful entry.
 */
using System;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.AttributeDatas;
using UnityEngine;

public class InfiniteManager
{
    public enum InfBuff
    {
        Atk,
        Def,
        AutoSkill,
        RandomBuff,
    }

    private bool _isBuyRandomBuff;

    /// <summary>
    /// Holds one flag per InfBuff value, indexed by its int: Atk 0, Def 1, AutoSkill 2, RandomBuff
    /// 3.
    /// </summary>
    private bool[] _buffStatus = new bool[4];

    private int _currentChallengeStage;

    /// <summary>
    /// Holds callbacks queued by GetInfRandomBuffFromServer. They run together, and the delegate is
    /// reset to empty when a known buff arrives.
    /// </summary>
    private Action _InfRandomBuffCallback = () => { };

    private static InfiniteManager _instance;

    public InfiniteManager()
    {
        Server.Agent.OnGetPrepareLevelBuff += OnGetPrepareLevelBuff;
    }

    private static InfiniteManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new InfiniteManager();
            }
            
            return _instance;
        }
    }

    public static int CurrentChallengeStage
    {
        get
        {
            return Instance._currentChallengeStage;
        }
        set
        {
            Instance._currentChallengeStage = value;
        }
    }

    public static ItemAttributeData RandomBuff { get; private set; }

    public static void GetInfRandomBuffFromServer(Action callback)
    {
        if(callback != null)
        {
            // Callbacks from several requests made before a reply all accumulate and fire on that
            // same reply.
            Instance._InfRandomBuffCallback += callback;
        }

        Instance._isBuyRandomBuff = true;
        GameNetwork.InitTimeOut(null);
        Server.Agent.ReqPrepareLevelBuff();
    }

    public static bool GetBuffStatus(int buffIndex)
    {
        if (buffIndex < Instance._buffStatus.Length)
        {
            return Instance._buffStatus[buffIndex];
        }
        else
        {
            CommonLogger.Warn("[InfiniteManager.GetBuffStatus] over pve buff length : " + buffIndex);
            return false;
        }
    }

    public static void ChangeBuffStatus(int index, Action<bool> callback)
    {
        if (index < Instance._buffStatus.Length)
        {
            // Flips the flag rather than setting it, and reports the new value to the callback.
            Instance._buffStatus[index] = !Instance._buffStatus[index];

            if (callback != null)
            {
                callback(Instance._buffStatus[index]);
            }
        }
        else
        {
            CommonLogger.Warn("[InfiniteManager.ChangeBuffStatus] over pve buff length : " + index);
        }
    }

    public static void EnterGame()
    {
        // The cost is computed from the current toggles and the stage's attribute data before the
        // request is sent.
        ulong cost = UICommon.Instance.CountBuffConsumeMoney(Instance._buffStatus, LevelModeAttributeData.GetLevelModeAttribute(CurrentChallengeStage));
        GameNetwork.EnterChallenge(CurrentChallengeStage, UICommon.Instance.NowChallengeLevelLastWave, cost, Instance.OnEnterGame);
    }

    private void OnEnterGame(bool isEnterGamddeSuccess)
    {
        if (isEnterGamddeSuccess)
        {
            if (_buffStatus[(int)InfBuff.RandomBuff])
            {
                UICommon.Instance.ActivePVEBuff(_buffStatus, RandomBuff.BuffID, LevelModeAttributeData.GetLevelModeAttribute(CurrentChallengeStage));
            }
            else
            {
                UICommon.Instance.ActivePVEBuff(_buffStatus, 0, LevelModeAttributeData.GetLevelModeAttribute(CurrentChallengeStage));
            }

            // The random buff is spent on this entry, so its toggle and data are cleared while the
            // other toggles stay set. A failed entry clears nothing.
            _buffStatus[(int)InfBuff.RandomBuff] = false;
            RandomBuff = null;
        }
    }

    private void OnGetPrepareLevelBuff(uint itemIndex)
    {
        if (_isBuyRandomBuff)
        {
            GameNetwork.DeInit();

            ItemAttributeData data;
            // An unknown item index leaves the toggle off and keeps the queued callbacks waiting
            // for a later reply.
            if (BaseData<uint, ItemAttributeData>.Data.TryGetValue(itemIndex, out data))
            {
                RandomBuff = data;
                _buffStatus[(int)InfBuff.RandomBuff] = true;
                _InfRandomBuffCallback();

                _InfRandomBuffCallback = () => { };
            }
            else
            {
                CommonLogger.Warn("[InfiniteManager.OnGetPrepareLevelBuff] can't find attribute data : " + itemIndex);
            }
        }
    }
}
