/*
 * Coordinates a three-member PVE team on the client. The constructor spawns a team controller and
 * three pooled player objects, and SetPVEPlayer later fills the matching ClientPlayers slots, so
 * PlayerComps[i] and ClientPlayers[i] describe one member. A leader index picks which member the
 * camera, team target and movement queries read, and it moves on when members die. Behaviour trees
 * report back through OnBehaviourTreeMessage, which spreads members around a shared mob and
 * briefly holds attacks while they reposition. Members that read the leader's ClientPlayers slot
 * need SetPVEPlayer to have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AI;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Common.AttributeDatas;
using Action = Zenlebex.Sqs.Common.AI.Action;

public class ClientTeamManager<TComponent, TCharacter> : Character where TComponent : CharacterComponent, new()where TCharacter : ClientCharacter, new()
{
    /// <summary>
    /// Seconds that attacks on a newly engaged mob are held back; used both to build and to reset
    /// _delayParam.
    /// </summary>
    private static readonly float TimeToWait = 0.5f;
    /// <summary>
    /// Timer state for that hold-back. One instance is shared by every member's behaviour tree, and
    /// its TargetID records the last mob the team has already waited for.
    /// </summary>
    private class DelayParam
    {
        public bool Starting { get; set; }

        public float During { get; set; }

        public float TimeToWait { get; set; }

        public UInt64 TargetID { get; set; }

        public DelayParam(float timeToWait)
            : base()
        {
            Reset(timeToWait);
        }

        public void Reset(float timeToWait)
        {
            Starting = false;
            During = 0f;
            TimeToWait = timeToWait;
            TargetID = 0;
        }

        public void StartDelay(ulong targetID)
        {
            Starting = true;
            TargetID = targetID;
        }
    }

    private DelayParam _delayParam = new DelayParam(TimeToWait);

    /// <summary>
    /// Both arrays hold three slots indexed by team position: PlayerComps are filled in the
    /// constructor, ClientPlayers by SetPVEPlayer, where unused slots stay null.
    /// </summary>
    public TComponent[] PlayerComps = new TComponent[3];
    public TCharacter[] ClientPlayers = new TCharacter[3];

    public TeamController TeamController;

    /// <summary>
    /// Finds the member by reference in ClientPlayers and returns the component at the same index;
    /// a member not on the team gives false, index -1 and a null component.
    /// </summary>
    public bool TryGetPlayerComp(TCharacter clientPlayer, out TComponent playerComp, out int index)
    {
        playerComp = null;
        index = Array.IndexOf(this.ClientPlayers, clientPlayer);
        if (index < 0)
            return false;

        playerComp = this.PlayerComps[index];
        return true;
    }

    GameObject _moveObj;
    /// <summary>
    /// Three-by-three grid of unit offsets on the XZ plane, row by row from z = -1 to z = 1;
    /// _teamTable picks one cell for each team index.
    /// </summary>
    Vector3[] _positionArray = new Vector3[]
    {
        new Vector3(-1,0,-1),
        new Vector3(0,0,-1),
        new Vector3(1,0,-1),

        new Vector3(-1,0,0),
        new Vector3(0,0,0),
        new Vector3(1,0,0),

        new Vector3(-1,0,1),
        new Vector3(0,0,1),
        new Vector3(1,0,1),
    };
    /// <summary>
    /// Maps team index to a grid cell: member 0 to (0,0,1), member 1 to (-1,0,-1), member 2 to
    /// (1,0,-1). Only keys 0 to 2 exist, so any other index throws in GetDeltaPosition.
    /// </summary>
    Dictionary<int, int> _teamTable = new Dictionary<int, int>()
    {
       { 0,7},
       { 1,0},
       { 2,2},
    };
    /// <summary>
    /// Scale applied to the grid offsets in GetDeltaPosition.
    /// </summary>
    float _followDistanceRate = 1.0f;
    /// <summary>
    /// 追隨導航距離差
    /// </summary>
    private float _pathRange = 2.0f;
    public float PathRange
    {
        get
        {
            return this._pathRange;
        }
        // Only the current leader receives the new range; followers keep the value SetPVEPlayer
        // gave them. The leader slot must be filled or this throws.
        set
        {
            this._pathRange = value;
            ClientPlayers[this._leaderIndex].PathRange = this._pathRange;
        }
    }
    /// <summary>
    /// 檢查是否使用PVE隊伍
    /// </summary>
    public bool IsUsePVETeam
    {
        get
        {
            // Reads only slot 0, which SetPVEPlayer fills from the first usable troop character.
            return ClientPlayers[0] != null ? true : false;
        }
    }

    public delegate void TeamAllDeadDelegate();

    /// <summary>
    /// Raised from CheckSurvivor each time it finds no living member.
    /// </summary>
    public TeamAllDeadDelegate TeamAllDeadHandle;

    /// <summary>
    /// The setter keeps this within 0 to 2, which is why it can read ClientPlayers[_leaderIndex]
    /// before checking the new value.
    /// </summary>
    private int _leaderIndex;
    public int LeaderIndex
    {
        get
        {
            return this._leaderIndex;
        }
        set
        {
            if (ClientPlayers[_leaderIndex] != null)
            {
                // 原隊長 不為隊長
                ClientPlayers[_leaderIndex].IsLeader = false;
            }

            // Any out-of-range value falls back to 0; CheckSurvivor relies on this to wrap its
            // LeaderIndex++ search, e.g. 2 + 1 = 3 becomes 0.
            if (value < 0 || value >= ClientPlayers.Length)
            {
                _leaderIndex = 0;
            }
            else
            {
                this._leaderIndex = value;
            }

            if (ClientPlayers[_leaderIndex] != null)
            {
                // 新隊長 為隊長
                ClientPlayers[_leaderIndex].IsLeader = true;
                // 設定當前隊長追隨範圍
                ClientPlayers[_leaderIndex].PathRange = this.PathRange;
                ClientPlayers[_leaderIndex].IsTracing = false;
            }

            // Every filled member loses this buff whenever the leader is assigned, even if the
            // index is unchanged.
            for (int i = 0; i < this.ClientPlayers.Length; i++)
            {
                if (this.ClientPlayers[i] != null)
                {
                    this.ClientPlayers[i].RemoveBuffID(10000994);
                }
            }
        }
    }

    /// <summary>
    /// 取得隊伍目標
    /// </summary>
    public Actor TeamTarget
    {
        get
        {
            // Throws when the leader slot is empty.
            return ClientPlayers[_leaderIndex].Target;
        }
    }

    /// <summary>
    /// 相機跟隨目標
    /// </summary>
    public Transform CameraFoucs
    {
        get
        {
            return this.PlayerComps[LeaderIndex].transform;
        }
    }

    /// <summary>
    /// 角色是否正在移動
    /// </summary>
    public bool IsMoving
    {
        get
        {
            return this.PlayerComps[LeaderIndex].IsMoving;
        }
    }

    /// <summary>
    /// Spawns from the RECYCLE pool and marks the objects DontDestroyOnLoad so the team outlives
    /// scene loads; player objects start inactive.
    /// </summary>
    public ClientTeamManager()
    {
        GameObject teamObj = ResourceManager.Spawn(PoolType.RECYCLE, "Prefabs/Characters/TeamPlayerController", null);
        TeamController = teamObj.GetComponent<TeamController>();

        GameObject.DontDestroyOnLoad(teamObj);

        for (int i = 0; i < this.PlayerComps.Length; i++)
        {
            GameObject player = ResourceManager.Spawn(PoolType.RECYCLE, "Prefabs/Characters/PVEPlayerController", null);
            player.SetActive(false);
            GameObject.DontDestroyOnLoad(player);

            this.PlayerComps[i] = player.GetComponent<TComponent>();
        }
    }

    public void SetSpawnPosition(int index)
    {
        // The length of the start point's Rotation vector serves as the spawn radius, its
        // direction as the facing.
        var forward = SpawnManager.Instance.StartPoint.Rotation.magnitude;

        this.PlayerComps[index].transform.rotation = Quaternion.LookRotation(SpawnManager.Instance.StartPoint.Rotation);
        var dir = SpawnManager.Instance.StartPoint.Rotation.normalized;
        // Turns the facing by 360/3 = 120 degrees per index, so members 0, 1 and 2 stand at 0, 120
        // and 240 degrees on a circle around the start point. ClientPlayers[index] must be filled,
        // since its Position is set too.
        dir = Quaternion.AngleAxis(360f / this.PlayerComps.Length * index, Vector3.up) * dir;
        var pos = SpawnManager.Instance.StartPoint.Position + (dir * forward);
        this.PlayerComps[index].transform.position = pos;

        this.ClientPlayers[index].Position = pos;
    }

    /// <summary>
    /// Marks the given member dead and returns true when no filled slot holds a living member.
    /// </summary>
    public bool CheckSurvivor(Character character)
    {
        bool allDead = true;
        for (int i = 0; i < ClientPlayers.Length; i++)
        {
            if (this.ClientPlayers[i] == character)
            {
                this.ClientPlayers[i].IsDead = true;
            }

            if (this.ClientPlayers[i] != null && this.ClientPlayers[i].IsDead == false)
            {
                allDead = false;
            }
        }
        if (allDead == false)
        {
            // Steps the leader forward until it lands on a living member; the loop ends because a
            // living member exists and the setter wraps 3 to 0. Example: leader 2 dies with member
            // 0 alive, so 3 becomes 0.
            while (ClientPlayers[LeaderIndex] == null || ClientPlayers[LeaderIndex].IsDead == true)
            {
                LeaderIndex++;
            }
        }
        else
        {
            // With everyone dead the leader resets to slot 0 before the handler runs.
            LeaderIndex = 0;

            if (TeamAllDeadHandle != null)
            {
                this.TeamAllDeadHandle();
            }
        }

        // Refocuses the camera in both branches so it follows the current leader.
        this.TeamController.CameraFoucs();

        return allDead;
    }

    /// <summary>
    /// 設置PVE玩家
    /// </summary>
    /// <param name="player">玩家隊伍</param>
    public void SetPVEPlayer(ClientPlayer player)
    {
        // Set first so the old occupant of slot 0 is marked leader and cleared of the buff before
        // the slots are replaced, and so the loop below sees 0 as leader.
        LeaderIndex = 0;

        // Non-zero IDs are collected in order, so gaps close up: CharList [0, A, B] fills slots 0
        // and 1 and leaves slot 2 null.
        List<PlayerCharacter> playerCharacters = new List<PlayerCharacter>();
        for (int i = 0; i < player.CurrentTroopInfo.CharList.Length; i++)
        {
            if (player.CurrentTroopInfo.CharList[i] != 0ul)
            {
                playerCharacters.Add(CharacterManager.GetLocalPlayerCharacter(player.CurrentTroopInfo.CharList[i]));
            }
        }

        for (int i = 0; i < ClientPlayers.Length; i++)
        {
            // Slots without a usable character are nulled, so members from an earlier troop do not
            // linger.
            if (i < playerCharacters.Count && playerCharacters[i] != null && playerCharacters[i].CharacterID > 0)
            {
                this.ClientPlayers[i] = new TCharacter();
                this.ClientPlayers[i].Init(playerCharacters[i], AITypeEnum.Normal);
                this.ClientPlayers[i].InitBehavior();
                this.ClientPlayers[i].IsEnemy = false;
                this.ClientPlayers[i].Camp = (int)CampType.Camp2;
                this.ClientPlayers[i].OnBehaviourTreeMessage = this.OnBehaviourTreeMessage;

                if (i == LeaderIndex)
                {
                    this.ClientPlayers[i].IsLeader = true;
                }
                else
                {
                    this.ClientPlayers[i].IsLeader = false;
                    // Followers take the team's PathRange; the leader gets its range from the
                    // LeaderIndex setter.
                    this.ClientPlayers[i].PathRange = this.PathRange;
                }
            }
            else
            {
                this.ClientPlayers[i] = null;
            }
        }
    }

    /// <summary>
    /// 監聽行為樹執行事件
    /// </summary>
    /// <param name="type"></param>
    /// <param name="behaviorStatus"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public BehaviorResult OnBehaviourTreeMessage(Character.BehaviourTreeMsgType type, BehaviorTreeStatus behaviorStatus, Action action)
    {
        // The controller is treated as a Character; the skill looked up is the one the tree is
        // checking.
        var character = behaviorStatus.Context.Controller as Character;
        var skillAttr = SkillAttributeData.GetSkillAttribute(behaviorStatus.Context.SkillID);

        // Only a distance check with both a target and skill data can return anything but Success;
        // every other message returns Success.
        if (type == Character.BehaviourTreeMsgType.CheckSkillDistance)
        {
            if (character.Target != null && skillAttr != null)
            {
                return this.OnBehaviourCheckSkillDistanceHandle(character, skillAttr);
            }
        }
        else if (type == Character.BehaviourTreeMsgType.TargetChanged)
        {
            // A member picking any target other than itself retargets the whole team.
            if (character.Target != character)
            {
                this.SetTeamTarget(character.Target);
            }
        }

        return BehaviorResult.Success;
    }

    /// <summary>
    /// 判斷Target是否在攻擊範圍內
    /// </summary>
    /// <param name="character"></param>
    /// <param name="skillAttr"></param>
    /// <returns></returns>
    private BehaviorResult OnBehaviourCheckSkillDistanceHandle(Character character, SkillAttributeData skillAttr)
    {
        if (character.Target == null)
        {
            return BehaviorResult.Success;
        }

        // Edge-to-edge distance: centre distance minus each side's CollisionParam2.
        var dist = Vector3.Distance(character.Position, character.Target.Position);
        dist = dist - character.CollisionAttribute.CollisionParam2 - character.Target.CollisionAttribute.CollisionParam2;

        // 玩家使用技能是會有兩次行為樹判斷
        // 第一次需要用SendTargetMsg,之後 client 會送 ReqSkillCharacter給 Server
        // 得到 Server 允許後(ResSkillCharacter)進入攻擊動畫,動畫會有 ReqReSkillCharacter 進行第二次行為樹判斷
        // 第二次是使用 SendSkillOutRangeMsg 直接攻擊
        // 故這邊需判斷是不是玩家+目標為 Mob 才需要 delay
        if (dist <= 1.5 * skillAttr.SkillDistance && character is ClientPVEPlayer && character.Target is Mob)
        {
            // Reached only by a ClientPVEPlayer facing a Mob within 1.5 times the skill distance.
            // Example: SkillDistance 2, centre distance 3.5 and CollisionParam2 0.5 on each side
            // give 2.5, within 3.
            var mob = (Mob)character.Target;

            if (!_delayParam.Starting)
            {
                // A mob equal to TargetID has already been waited for, so the check falls through
                // to Success and the attack proceeds.
                if (mob.ID != _delayParam.TargetID)
                {
                    // 重新分配隊伍
                    this.SplitByTarget();

                    // 開始 delay
                    _delayParam.StartDelay(mob.ID);
                    // Running keeps the tree on this step while the moves ordered by SplitByTarget
                    // play out.
                    return BehaviorResult.Running;
                }
            }
            else
            {
                // Each call from any member adds one frame's delta to the shared timer.
                _delayParam.During += TimeService.GameDeltaTime;

                // With TimeToWait 0.5 and frames of 0.1 seconds, the hold ends after five
                // accumulated deltas.
                if (_delayParam.During >= _delayParam.TimeToWait)
                {
                    // 移動時間已超過，清除並攻擊
                    _delayParam.Reset(TimeToWait);
                    // Reset cleared TargetID, so the mob ID is written back to stop a second delay
                    // for the same mob.
                    _delayParam.TargetID = mob.ID;
                }
                else
                {
                    // 繼續移動
                    return BehaviorResult.Running;
                }
            }
        }

        return BehaviorResult.Success;
    }

    /// <summary>
    /// Set target
    /// </summary>
    /// <param name="index">角色index</param>
    /// <param name="target">角色目標</param>
    public void SetTarget(int index, Actor target)
    {
        this.ClientPlayers[index].Target = target;
    }

    public bool EnableAutoSkill
    {
        set
        {
            for (int i = 0; i < this.ClientPlayers.Length; i++)
            {
                if (this.ClientPlayers[i] == null)
                {
                    continue;
                }

                this.ClientPlayers[i].EnableAutoSkill = value;
            }
        }
    }

    /// <summary>
    /// 設置隊伍目標
    /// </summary>
    /// <param name="target"></param>
    public void SetTeamTarget(Actor target)
    {
        for (int i = 0; i < ClientPlayers.Length; i++)
        {
            if (ClientPlayers[i] != null)
            {
                // A null target clears every member; otherwise only members not already on it are
                // touched.
                if (target == null || ClientPlayers[i].Target != target)
                {
                    this.SetTarget(i, target);
                }
            }            
        }
    }

    /// <summary>
    /// 隊伍復活
    /// </summary>
    public void ReviveAllChar()
    {
        // Works on GameNetwork.PVETeam's arrays rather than this instance's, then resets this
        // instance's leader.
        for (int i = 0; i < GameNetwork.PVETeam.ClientPlayers.Length; i++)
        {
            if (GameNetwork.PVETeam.ClientPlayers[i] != null )
            {
                // Members hidden while dead are reactivated before OnRevive runs.
                if (!GameNetwork.PVETeam.PlayerComps[i].gameObject.activeSelf)
                {
                    GameNetwork.PVETeam.PlayerComps[i].gameObject.SetActive(true);
                }

                GameNetwork.PVETeam.ClientPlayers[i].OnRevive();
            }
        }

        LeaderIndex = 0;
        this.TeamController.CameraFoucs();
    }

    /// <summary>
    /// 設置友方角色追隨隊長的移動位置
    /// </summary>
    /// <param name="targetPosition">隊長移動位置</param>
    /// <param name="targetRotation">隊長移動角度</param>
    /// <param name="IndexOfTroopMember">PVE隊伍第幾隻</param>
    public Vector3 GetDeltaPosition(Vector3 targetPosition, Quaternion targetRotation, int IndexOfTroopMember)
    {
        // Helper object created once and reused only to convert the leader-local offset into world
        // space.
        if (_moveObj == null)
        {
            _moveObj = new GameObject();
        }
        _moveObj.transform.position = targetPosition;
        _moveObj.transform.rotation = targetRotation;
        // Offset is leader cell minus member cell, in the leader's frame. Example: leader 0 at
        // (0,0,1) and member 2 at (1,0,-1) give (-1,0,2) times _followDistanceRate; a member equal
        // to the leader gets targetPosition itself.
        return _moveObj.transform.TransformPoint((_positionArray[_teamTable[LeaderIndex]] - _positionArray[_teamTable[IndexOfTroopMember]]) * _followDistanceRate);
    }

    /// <summary>
    /// 根據目標分配隊伍
    /// </summary>
    public void SplitByTarget()
    {
        Mob target = null;
        MobComponent targetComp = null;
        // Member 0's target is the reference, so nothing is split without a member in slot 0.
        if (ClientPlayers[0] == null)
        {
            return;
        }

        if (ClientPlayers[0].Target is Mob)
        {
            target = (Mob)ClientPlayers[0].Target;
            targetComp = SpawnManager.GetMob(target.ID);
        }        

        // Snapshots of all three bodies are taken before any move, so every check below uses the
        // starting positions.
        var srcUnit1 = new CrowdSplitUnit(PlayerComps[0].Transform.position, PlayerComps[0].Transform.rotation, PlayerComps[0].Radius);
        var srcUnit2 = new CrowdSplitUnit(PlayerComps[1].Transform.position, PlayerComps[1].Transform.rotation, PlayerComps[1].Radius);
        var srcUnit3 = new CrowdSplitUnit(PlayerComps[2].Transform.position, PlayerComps[2].Transform.rotation, PlayerComps[2].Radius);

        // Member 1 on the same mob as member 0 is turned counter-clockwise around it when the two
        // overlap.
        if (ClientPlayers[1] != null 
            && target != null 
            && targetComp != null
            && ClientPlayers[0].Target == ClientPlayers[1].Target)
        {
            Vector3 newTargetPosition;
            var result = CrowdManager.Instance.SplitByTarget(srcUnit1, srcUnit2, new CrowdSplitUnit(targetComp.Transform.position, targetComp.Transform.rotation, targetComp.Radius), false, out newTargetPosition);
            if (result == true)
            {
                PlayerComps[1].MoveTo(newTargetPosition, 0);
            }
        }

        if (ClientPlayers[2] != null 
            && target != null 
            && targetComp != null
            && ClientPlayers[0].Target == ClientPlayers[2].Target)
        {
            Vector3 newTargetPosition;
            // Member 2 sharing member 0's mob is turned the other way, with isClockwise true.
            var result = CrowdManager.Instance.SplitByTarget(srcUnit1, srcUnit3, new CrowdSplitUnit(targetComp.Transform.position, targetComp.Transform.rotation, targetComp.Radius), true, out newTargetPosition);
            if (result == true)
            {
                PlayerComps[2].MoveTo(newTargetPosition, 0);
            }
        }

        // Member 2 is then checked against member 1 on any shared mob, whatever member 0 targets;
        // a success here replaces member 2's earlier move order.
        if (ClientPlayers[1] != null && ClientPlayers[2] != null && ClientPlayers[1].Target == ClientPlayers[2].Target && ClientPlayers[1].Target is Mob)
        {
            target = (Mob)ClientPlayers[1].Target;
            targetComp = SpawnManager.GetMob(target.ID);
            if (targetComp == null)
            {
                return;
            }

            Vector3 newTargetPosition;
            var result = CrowdManager.Instance.SplitByTarget(srcUnit2, srcUnit3, new CrowdSplitUnit(targetComp.Transform.position, targetComp.Transform.rotation, targetComp.Radius), true, out newTargetPosition);
            if (result == true)
            {
                PlayerComps[2].MoveTo(newTargetPosition, 0);
            }
        }
    }

    /// <summary>
    /// 檢查角色是否有正在移動中
    /// </summary>
    /// <returns></returns>
    public bool IsSomeOneMoving()
    {
        bool result = false;
        for (int i = 0; i < this.PlayerComps.Length; i++)
        {
            // Counts inactive members too; true if any of the three components reports moving.
            result |= this.PlayerComps[i].IsMoving;
        }
        return result;
    }
}
