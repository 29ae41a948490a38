/*
 * Loads a scene's spawn layout, creates its mobs, destructibles and timed bullets, and tracks what
 * is alive so the stage can end. LoadSceneSpawnPoint resets the singleton and sorts the points of
 * the scene, or of the current wave, into start, goal, random-player, bullet and named
 * collections. Spawn then places immediate points and starts timers for delayed ones. Timers call
 * SpawnDelayObject, which uses the same SpawnObject path and counts down toward
 * OnSpwanPointsFinish. RemoveMob and RemoveDestructibleObject run as things die, and when nothing
 * is left they advance the wave or reveal the goal.
 */
using System;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;
using UnityEngine;

public class SpawnManager
{
    public delegate void SpawenedBoss();
    /// <summary>
    /// Raised from the Boss setter only when a non-null mob is assigned, so Reset clearing the boss
    /// does not raise it.
    /// </summary>
    public SpawenedBoss OnSpawnedBoss;

    private static SpawnManager _instance = null;
    public static SpawnManager Instance
    {
        get {
            if (_instance == null) {
                _instance = new SpawnManager();
            }

            return _instance;
        }
    }

    public Dictionary<string, SpawnPoint> SpawnPoints = new Dictionary<string, SpawnPoint>();

    public Dictionary<int, SpawnPointGroup> WaveSpawnPoints = new Dictionary<int, SpawnPointGroup>();
    public List<SpawnPoint> PlayerSpawnPoints = new List<SpawnPoint>();

    public SpawnPoint StartPoint;
    public SpawnPoint FriendStartPoint;
    private SpawnPoint _goalPont;

    private Mob _boss;

    /// <summary>
    /// Spawn reads this before placing this load's mobs, so the goal object is built only if no mob
    /// is recorded at that moment.
    /// </summary>
    public SpawnPoint GoalPoint {
        get {
            // 所有的怪物都死光了才出现
            if (SpawnMobs.Count == 0) {
                return _goalPont;
            }

            return null;
        }
    }

    public Mob Boss {
        get { return _boss; }
        set {
            _boss = value;

            if (OnSpawnedBoss != null && value != null) {
                OnSpawnedBoss();
            }
        }
    }

    private GameObject _goalPointObj;

    // 地圖上记录的怪物
    private Dictionary<uint, MobComponent> SpawnMobs = new Dictionary<uint, MobComponent>();

    // 地图上记录的可破坏物件
    private Dictionary<uint, DestructibleObject> SpawnDestructibleObjects = new Dictionary<uint, DestructibleObject>();

    /// <summary>
    /// Pending delayed spawns of non-bullet points, keyed by point; an entry is removed once its
    /// point spawns, and RemoveMob waits for this to be empty.
    /// </summary>
    private Dictionary<SpawnPoint, Timer> _waitingSpawnPoints = new Dictionary<SpawnPoint, Timer>();

    private List<SpawnPoint> _interactSpawnPoints = new List<SpawnPoint>();

    /// <summary>
    /// Bullet timers are only added here, one per shot, and are released by ClearWaitForSpawnList.
    /// </summary>
    private List<Timer> _waittingBuffTimers = new List<Timer>();


    public Action OnSpwanPointsFinish = () => {};

    public static void LoadSceneSpawnPoint(string path) {
        // Reset empties the point collections but not SpawnMobs or SpawnDestructibleObjects.
        Instance.Reset();

        Instance._spawnGroup = new SpawnPointGroup(path);

        List<SpawnPoint> spawnData = new List<SpawnPoint>();

        if (Instance._spawnGroup.Mode == SpawnModeType.Wave) {
            for (int i = 0; i < Instance._spawnGroup.WaveData.Count; i++) {
                // Waves are keyed 0 to WaveData.Count - 1; a CurrentWaveIndex outside these keys
                // makes the next lookup throw KeyNotFoundException.
                Instance.WaveSpawnPoints.Add(i, Instance._spawnGroup.WaveData[i]);
            }
            spawnData = Instance.WaveSpawnPoints[StageManager.Instance.CurrentWaveIndex].Data;
        } else {
            spawnData = Instance._spawnGroup.Data;
        }

        for (int i = 0; i < spawnData.Count; ++i) {
            if (spawnData[i].Type == SpawnType.Player) {
                // 设置玩家起始点
                Instance.StartPoint = spawnData[i];
            } else if (spawnData[i].Type == SpawnType.Friend) {
                // 设置NPC 起始点
                Instance.FriendStartPoint = spawnData[i];
            } else if (spawnData[i].Type == SpawnType.Goal) {
                // 设置终点
                Instance._goalPont = spawnData[i];
            } else if (spawnData[i].Type == SpawnType.RandomPlayer) {
                if (Instance.PlayerSpawnPoints == null) {
                    Instance.PlayerSpawnPoints = new List<SpawnPoint>();
                }

                Instance.PlayerSpawnPoints.Add(spawnData[i]);
            } else if (spawnData[i].Type == SpawnType.Bullet) {
                Instance._interactSpawnPoints.Add(spawnData[i]);
            } else {
                // Every type not matched above ends up here, keyed by name; a repeated
                // SpawnPointName makes Add throw.
                if (Instance.SpawnPoints == null) {
                    Instance.SpawnPoints = new Dictionary<string, SpawnPoint>();
                }

                // 怪物
                Instance.SpawnPoints.Add(spawnData[i].SpawnPointName, spawnData[i]);
            }
        }

        Instance.Spawn();
    }

    private static int _spawnPoint;

    private void Spawn() {
        if (GoalPoint != null) {
            // If the goal prefab cannot be loaded, Spawn returns after logging, so no point of
            // this load is spawned.
            _goalPointObj = ResourceManager.Spawn("Prefabs/Goal Point");

            if (_goalPointObj != null) {
                _goalPointObj.transform.position = GoalPoint.Position;
                _goalPointObj.transform.rotation = Quaternion.Euler(GoalPoint.Rotation);
                _goalPointObj.SetActive(false);
            } else {
                CommonLogger.Error("Cant find goal Point Prefab");
                return ;
            }
        }

        // Counts down as each point is spawned at once, or when its delayed spawn fires;
        // OnSpwanPointsFinish runs on reaching zero. With no points the loop never runs, so it is
        // not raised here.
        _spawnPoint = SpawnPoints.Count;
        foreach (SpawnPoint point in SpawnPoints.Values) {
            if (point.DelayTime <= 0f) {
                SpawnObject(point);
            } else {
                WaitForSpawn(point);
            }

            // An inactive delayed point never gets a timer, so it counts as done here. For
            // example, points [immediate, inactive delayed, active delayed] take the counter 3, 2,
            // 1, and the last timer brings it to 0.
            if (point.DelayTime <= 0f || !point.Active) {
                --_spawnPoint;
            }
            // The counter reaches zero only on the last iteration and only when no active delayed
            // point remains, so this loop raises the callback at most once.
            if (_spawnPoint <= 0 && OnSpwanPointsFinish != null) {
                OnSpwanPointsFinish();
            }
        }

        // Bullet points spawn or wait like the others. Each bullet spawn schedules the next, so
        // they keep firing until MaxSpawn runs out or their timers are destroyed.
        if (Instance._interactSpawnPoints.Count > 0) {
            for (int i = 0; i < Instance._interactSpawnPoints.Count; i++) {
                if (Instance._interactSpawnPoints[i].DelayTime <= 0) {
                    Instance.SpawnObject(Instance._interactSpawnPoints[i]);
                } else {
                    Instance.WaitForSpawn(Instance._interactSpawnPoints[i]);
                }
            }
        }
    }

    public static void SpawnWaveMobs(int waveIndex) {
        // Indexes past the last wave return silently; a negative index is not caught, and the
        // lookup throws.
        if (waveIndex >= Instance.WaveSpawnPoints.Count) {
            return ;
        }
                
        SpawnPointGroup spawn = Instance.WaveSpawnPoints[waveIndex];
                
        // Wave points go straight to SpawnObject without being sorted, so types other than Mob,
        // Destructible and Bullet simply do nothing there.
        foreach (SpawnPoint point in spawn.Data) {
            if (point.DelayTime <= 0f) {
                Instance.SpawnObject(point);
            } else {
                Instance.WaitForSpawn(point);
            }
        }
    }

    private SpawnPointGroup _spawnGroup;

    public static MobComponent GetMob(uint mobID) {
        if (Instance.SpawnMobs.ContainsKey(mobID)) {
            return Instance.SpawnMobs[mobID];
        } 

        return null;
	}

    /// <summary>
    /// Overwrites the point's ID, so later spawns from that point use the new mob. Does nothing,
    /// and logs nothing, when the name is unknown, the ID is not in the mob table or the point is
    /// not a Mob point.
    /// </summary>
    public void SpawnMob(string spawnPointName, uint mobID) {
        SpawnPoint aPoint = null;
        if ( SpawnPoints.TryGetValue(spawnPointName, out aPoint) && 
            BaseData<uint, MobsAttributeData>.Data.ContainsKey(mobID) &&
            aPoint.Type == SpawnType.Mob) {
            aPoint.ID = mobID;
            SpawnObject(aPoint);
        }
    }

    /// <summary>
    /// Unlike SpawnObject, this ignores Active and IsBoss and returns the new Mob, or null after
    /// logging; an unknown name returns null with no log.
    /// </summary>
    public Mob SpawnMob(string spawnPointName) {
        SpawnPoint aPoint = null;
        if (SpawnPoints.TryGetValue(spawnPointName, out aPoint)) {
            if (aPoint.Type == SpawnType.Mob) {
                if (BaseData<uint, MobsAttributeData>.Data.ContainsKey(aPoint.ID)) {
                    GameObject objPrefab = ResourceManager.Spawn(
                        PoolType.Mob
                        , "Prefabs/Characters/MobController"
                        , null
                        , aPoint.Position
                        , Quaternion.Euler(aPoint.Rotation));


                    if (objPrefab != null) {
                        objPrefab.name = aPoint.ID.ToString();

                        MobComponent newMob = objPrefab.GetComponent<MobComponent>();
                        newMob.SetAttribute(aPoint.ID);
                        newMob.Mob.GroupID = aPoint.GroupID;

                        AddMobToList(newMob.Mob.ID, newMob);
                        AggroManager.Instance.AddActorInStage(newMob.Mob);

                        NavMeshAgent agent = objPrefab.GetComponent<NavMeshAgent>();
                        agent.enabled = true;

                        return newMob.Mob;
                    } else {
                        CommonLogger.Error("Cant find model with mobID : " + aPoint.ID + " Model: " + 
                                                  BaseData<uint, MobsAttributeData>.Data[aPoint.ID].Model.ToString());
                    }
                } else {
                    CommonLogger.Error("Cant find mob with mobID : " + aPoint.ID);
                }
            } else {
                CommonLogger.Error("[SpawnManager.SpawnMob] " + spawnPointName + " is NOT mob type point.");
            }
        }

        return null;
    }

    private void SpawnObject(SpawnPoint point) {
        if (point.Active) {
            
            if (point.Type == SpawnType.Mob) {
                if (BaseData<uint, MobsAttributeData>.Data.ContainsKey(point.ID)) {
                    GameObject objPrefab = ResourceManager.Spawn(
                        PoolType.Mob
                        , "Prefabs/Characters/MobController"
                        , null
                        , point.Position
                        , Quaternion.Euler(point.Rotation));


                    if (objPrefab != null) {
                        objPrefab.name = point.ID.ToString();

                        MobComponent newMob = objPrefab.GetComponent<MobComponent>();
                        newMob.SetAttribute(point.ID);
                        newMob.Mob.IsBoss = point.IsBoss;
                        newMob.Mob.GroupID = point.GroupID;

                        AddMobToList(newMob.Mob.ID, newMob);
                        AggroManager.Instance.AddActorInStage(newMob.Mob);

                        NavMeshAgent agent = objPrefab.GetComponent<NavMeshAgent>();
                        // Assigning Boss raises OnSpawnedBoss. In world-boss connections the HP
                        // comes from StageManager and hurt and death are routed to it, while
                        // avoidance priority 0 makes this agent the most important in Unity's
                        // avoidance.
                        if (point.IsBoss) {
                            Boss = newMob.Mob;

                            if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.WordBoss) {
                                newMob.Mob.HP = StageManager.Instance.WorldBossHP;
                                newMob.Mob.OnHurtHandler += StageManager.Instance.OnWorldBossHurt;
                                newMob.Mob.DeathHandler += StageManager.Instance.OnWorldBossDeath;

                                agent.avoidancePriority = 0;
                            }
                        }

                        agent.enabled = true;
                    } else {
                        CommonLogger.Error("Cant find model with mobID : " + point.ID + " Model: " + 
                                                  BaseData<uint, MobsAttributeData>.Data[point.ID].Model.ToString());
                        return ;
                    }
                } else {
                    CommonLogger.Error("Cant find mob with mobID : " + point.ID);
                }
            } else if (point.Type == SpawnType.Destructible) {
                // 开始实例化 可破坏物
                DestructibleObject destructibleObj = new DestructibleObject(point.ID, point.Gold);

                destructibleObj.Camp = (int) point.Camp;
                destructibleObj.Position = point.Position;
                destructibleObj.Rotation = Quaternion.Euler(point.Rotation);

                GameObject destructibleObject = ResourceManager.Spawn(
                    PoolType.Mob
                    , "Prefabs/Characters/DestructibleController"
                    , null
                    , point.Position
                    , Quaternion.Euler(point.Rotation));

                destructibleObject.name = point.ID.ToString();

                DestructibleComponent destructibleComp = destructibleObject.GetComponent<DestructibleComponent>();
                destructibleComp.DestructibleObj = destructibleObj;


                // A second destructible with the same ID makes Add throw.
                SpawnDestructibleObjects.Add(destructibleObj.ID, destructibleObj);
                AggroManager.Instance.AddActorInStage(destructibleObj);
            } else if (point.Type == SpawnType.Bullet) {
                // MaxSpawn -1 means unlimited, while 0 or any other negative value stops the
                // point. For example, MaxSpawn 2 fires and drops to 1, fires and drops to 0, and
                // the next timer returns here.
                if (point.MaxSpawn <= 0 && point.MaxSpawn != -1) {
                    return ;
                }

                BulletCommon.SpawnParams spawnParam = new BulletCommon.SpawnParams();
                // Random.Range with ints excludes the upper bound, so any ID in the list can be
                // picked; an empty list makes the indexer throw.
                int index = UnityEngine.Random.Range(0, point.BulletIDs.Count);
                spawnParam.BulletID = point.BulletIDs[index];
                spawnParam.InitPostion = point.Position;
                spawnParam.InitRotation = Quaternion.Euler(point.Rotation);

                BulletManager.SpawnBullet(spawnParam, null, null);
                // Each shot schedules the next one DelayTime later through WaitForSpawn.
                WaitForSpawn(point);

                if (point.MaxSpawn > 0) {
                    point.MaxSpawn--;
                }
            }

            // Drops the point from the pending set once it has spawned, which RemoveMob checks
            // before ending the stage.
            if (_waitingSpawnPoints.ContainsKey(point)) {
                _waitingSpawnPoints.Remove(point);
            }
        } else {
            return ;
        }
    }

    private void WaitForSpawn(SpawnPoint point) {
        if (point.Active) {
            // A Reciprocal timer with the point's DelayTime that passes the point to
            // SpawnDelayObject.
            Timer tmpTimer = new Timer(Timer.TimerType.Reciprocal, point.DelayTime, Instance.SpawnDelayObject, new object[] {point});
            tmpTimer.StartTimer();

            if (point.Type != SpawnType.Bullet) {
                // Add throws if the same point is already waiting, for example when SpawnWaveMobs
                // runs twice for a wave before its timers fire.
                _waitingSpawnPoints.Add(point, tmpTimer);
            } else {
                _waittingBuffTimers.Add(tmpTimer);
            }
        }
    }

    /// <summary>
    /// Reset時清空需要的東西
    /// </summary>
    public static void ClearWaitForSpawnList() {
        // Each pending timer is destroyed before the collections are emptied, whereas Reset only
        // empties them.
        if (Instance._waittingBuffTimers.Count > 0) {
            for (int i = 0; i < Instance._waittingBuffTimers.Count; i++) {
                Instance._waittingBuffTimers[i].Destroy();
            }

            Instance._waittingBuffTimers.Clear();
        }

        if (Instance._waitingSpawnPoints.Count > 0) {
            foreach (Timer tmpTimer in Instance._waitingSpawnPoints.Values) {
                tmpTimer.Destroy();
            }
            Instance._waitingSpawnPoints.Clear();
        }
    }

    public static void AddMobToList(uint key, MobComponent mobCom) {
        // A repeated key is logged, and the first mob is kept.
        if (!Instance.SpawnMobs.ContainsKey(key)) {
            Instance.SpawnMobs.Add(key, mobCom);
        } else {
            CommonLogger.Error("Have the same key in SpawnMobs, try to fix it.");
        }
    }

    public static void RemoveMobList() {
        Instance.SpawnMobs.Clear();
    }

    public static void RemoveMob(uint key) {
        if (Instance.SpawnMobs.ContainsKey(key)) {
            Instance.SpawnMobs.Remove(key);
        }

        //需要判斷所有的點位是否都已經清空
        if (Instance.SpawnMobs.Count == 0 && 
            Instance.SpawnDestructibleObjects.Count == 0 &&
            Instance._waitingSpawnPoints.Count == 0) {
            // The stage counts as cleared when no mob, destructible or pending non-bullet delayed
            // spawn remains, even if the key was never recorded. Wave mode stops the local player
            // and moves to the next wave. Otherwise, outside the last scene, the goal object is
            // shown and the end gate plays its Die motion.
            if (Instance._spawnGroup.Mode == SpawnModeType.Wave) {
                GameNetwork.LocalPlayer.StopMotion();
                StageManager.NextWave();
            } else if (!StageManager.IsLastScene && Instance._goalPointObj != null) {
                Instance._goalPointObj.SetActive(true);
                if (StageManager.EndGateName != null) {
                    InteractionManager.ActInteractiveObject(
                        StageManager.EndGateName,
                        InteractionManager.InteractiveAction.PlayMotion,
                        new object[] {MotionIDType.Die});
                }
            }
        }
    }

    public static void RemoveDestructibleObject(uint key) {
        if (Instance.SpawnDestructibleObjects.ContainsKey(key)) {
            Instance.SpawnDestructibleObjects.Remove(key);
        }

        // Unlike RemoveMob, this check ignores pending delayed spawns and wave mode, and it shows
        // the goal outside the last scene whenever no mob or destructible is left.
        if (Instance.SpawnMobs.Count == 0 && 
            Instance.SpawnDestructibleObjects.Count == 0 && !StageManager.IsLastScene &&
            Instance._goalPointObj != null) {
            
            Instance._goalPointObj.SetActive(true);
            if (StageManager.EndGateName != null) {
                InteractionManager.ActInteractiveObject(
                    StageManager.EndGateName,
                    InteractionManager.InteractiveAction.PlayMotion,
                    new object[] {MotionIDType.Die});
            }
        }
    }

    public static void RemoveDestructibleObjectList() {
        Instance.SpawnDestructibleObjects.Clear();
    }

    public static int CountMobs {
        get {
            // Instance creates the singleton on first read, so this effectively returns the
            // recorded mob count.
            if (Instance == null || Instance.SpawnMobs == null) {
                return 0;
            }

            return Instance.SpawnMobs.Count;
        }
    }

    /// <summary>
    /// A maxMobCount of 0 or less visits every mob, while 2 visits the first two in dictionary
    /// order. Adding or removing mobs inside eachFn changes the dictionary during enumeration,
    /// which throws.
    /// </summary>
    public static void EachMobs(Action<MobComponent> eachFn, int maxMobCount = 0) {
        if (eachFn != null) {
            int cnt = 0;
            foreach (var mobItem in Instance.SpawnMobs) {
                eachFn(mobItem.Value);

                cnt++;
                if (maxMobCount > 0 && cnt >= maxMobCount) {
                    break;
                }
            }
        }
    }

    private void Reset() {
        // Start points become empty SpawnPoint objects rather than null, so a load without Player
        // or Friend points still leaves them non-null. Pending timers are not destroyed here.
        StartPoint = new SpawnPoint();
        FriendStartPoint = new SpawnPoint();
        _goalPont = null;

        SpawnPoints.Clear();
        PlayerSpawnPoints.Clear();
        WaveSpawnPoints.Clear();
        _waitingSpawnPoints.Clear();
        _interactSpawnPoints.Clear();
        _waittingBuffTimers.Clear();

        Boss = null;
    }

    private void SpawnDelayObject(object[] param) {
        // The timer passes the point as the first element of its argument array.
        SpawnPoint tmpSpawnPoint = param[0] as SpawnPoint;

        if (tmpSpawnPoint != null) {
            SpawnObject(tmpSpawnPoint);
        }

        // Only the stage's own mob points are counted; bullet points and later waves are not.
        if (tmpSpawnPoint == null || !SpawnPoints.ContainsValue(tmpSpawnPoint)) {
            return;
        }

        _spawnPoint--;
        if (_spawnPoint <= 0 && OnSpwanPointsFinish != null) {
            OnSpwanPointsFinish();
        }
    }

    public static void DestoryAllMobs() {
        // Non-boss mobs first take damage equal to their MaxHP, and every mob, bosses included,
        // then gets OnDeath.
        foreach (MobComponent mob in Instance.SpawnMobs.Values) {
            Mob mobComponent = mob.Mob;
            if (!mobComponent.IsBoss) {
                mobComponent.OnHurt((-1) * mobComponent.MaxHP, null, true);
            }

            mobComponent.OnDeath(mobComponent, null);
        }
    }
}
