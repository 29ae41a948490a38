/*
 * Behavior-tree action and condition handlers for characters in combat, each taking the node's
 * BehaviorTreeStatus and Action and returning Success, Failed or Running. Node settings come from
 * behaviorStatus.Parameters, and most handlers act on Context.Controller cast to a character type.
 * Handlers that span several ticks do their setup only when action.RunningID is 0, then poll the
 * Waiting timer on the ActorStateManager and return Running until it clears. Per-run data lives in
 * action.TemporaryParams, a running skill tree in Tree.SubBehaviorTrees, and flags and timestamps
 * in tree global params. Some pairs depend on order: SetTime must run before CheckTime, and
 * ResetCDTime sets the cooldown that CheckCDTime reads.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.AI;
using Zenlebex.Sqs.Common;

public static class BehaviorHandler
{
    /// <summary>
    /// Buff ID that CheckSkillDistance adds and removes on the team leader's player while it closes
    /// in on a target.
    /// </summary>
    private const int TraceBUFF = 10000999;
    /// <summary>
    /// Only CheckSkillDistance removes this TemporaryParams key, and only on its failure path.
    /// </summary>
    private const string TracingKey = "Tracing";
    /// <summary>
    /// SubBehaviorTrees key for the skill tree UseSkill runs. A tree has one slot, so a second
    /// UseSkill on the same tree replaces the first one's skill.
    /// </summary>
    private const string SkillSubNodeKey = "Skill";

    //顺序检查目标距离，如果不适合则返回失败，让selector继续尝试其他节点
    public static BehaviorResult CheckSkillDistance( BehaviorTreeStatus behaviorStatus, Action action )
    {
        // This stays false when there is no target, so the cleanup at the end only runs when a
        // target existed but no skill data was found.
        bool hasTracingBuff = false;
        Character self = (Character)behaviorStatus.Context.Controller;
        if (self.Target != null)
        {
            hasTracingBuff = self.HasBuffState(TraceBUFF);
            float distance = (self.Position - self.Target.Position).magnitude;
            // Both CollisionParam2 values are subtracted from the distance between centers. For
            // example, centers 6 apart with values 0.5 and 1 leave 4.5 to compare with
            // SkillDistance.
            distance -= self.CollisionAttribute.CollisionParam2 + self.Target.CollisionAttribute.CollisionParam2;
            SkillAttributeData sd = SkillAttributeData.GetSkillAttribute(behaviorStatus.Context.SkillID);
            if (sd != null)
            {
                BehaviorResult result = BehaviorResult.Success;
                // An attached message handler can hold the node at Running before any distance
                // check. Any other result it returns is ignored and the check below still runs.
                if (self.OnBehaviourTreeMessage != null)
                {
                    result = self.OnBehaviourTreeMessage(Character.BehaviourTreeMsgType.CheckSkillDistance, behaviorStatus, action);
                }
                if (result == BehaviorResult.Running)
                {
                    return BehaviorResult.Running;
                }
                // The check is strict. With SkillDistance 3, an adjusted distance of 3.0 still
                // counts as out of range and the character keeps tracing.
                if (distance < sd.SkillDistance)
                {
                    if (hasTracingBuff)
                    {
                        self.RemoveBuffID(TraceBUFF);
                    }
                    return BehaviorResult.Success;
                }//加入客户端的追击buff,只有在大于攻击距离，并且目标在攻击范围外才会追击，其他loop加上这个buff可能会因为小boss偶尔的移动造成目标离开攻击范围后因为其他BUFF导致无法移动而表现为怪在某个范围来回抽搐
                else if( hasTracingBuff == false && distance < 5f && self is Player && self == GameNetwork.PVETeam.ClientPlayers[GameNetwork.PVETeam.LeaderIndex] )
                {
                    self.Buff( TraceBUFF );
                }
                // The character keeps moving toward the target while out of range, and the node
                // reports Running so the tree ticks it again next frame.
                self.TraceTarget();
                return BehaviorResult.Running;
            }
        }
        // This is reached when there is no target or no skill data for Context.SkillID.
        if (hasTracingBuff)
        {
            action.TemporaryParams.Remove(TracingKey);
            self.RemoveBuffID(TraceBUFF);
        }
        return BehaviorResult.Failed;
    }

    public static BehaviorResult CheckCDTime( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Character self = (Character)behaviorStatus.Context.Controller;
        int skill = behaviorStatus.Context.SkillID;
        CDTimeState cdState = self.GetSkillCDTime( skill );
        // The node fails while any cooldown remains. Zero or a negative value means the skill is
        // ready.
        if( cdState.CD > 0 )
        {
            return BehaviorResult.Failed;
        }
        return BehaviorResult.Success;
    }

    public static BehaviorResult FacingTarget( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Character self = (Character)behaviorStatus.Context.Controller;

        // Setup runs only when RunningID is 0. Later ticks only poll the Waiting timer.
        if( action.RunningID == 0 )
        {
            float time = (float)behaviorStatus.Parameters.GetValue( "Duration" );

            if( self.Target != null )
            {
                // Movement is stopped before turning so the turn is not combined with a move.
                self.StopMove( true, true );
                // When FacingTarget returns false, the node succeeds at once and no wait is set.
                if( self.FacingTarget( self.Target.Position, time ) == false )
                {
                    return BehaviorResult.Success;
                }

                bool lockMove = (bool)behaviorStatus.Parameters.GetValue( "LockMove" );
                // The wait lasts as long as the turn, so the node stays Running until the turn's
                // time has passed.
                self.ActorStateManager.SetWaitingState( time, lockMove, true );
            }
        }

        TimerState ts = null;
        // If there was no target at setup, no wait was set. The result then depends only on
        // whether some other Waiting timer is active.
        if( self.ActorStateManager.GetTimerState( TimerState.STATE_TYPE.Waiting, out ts ) )
        {
            return BehaviorResult.Running;
        }
        return BehaviorResult.Success;
    }
    public static BehaviorResult ResetCDTime( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Character self = (Character)behaviorStatus.Context.Controller;
        int skill = behaviorStatus.Context.SkillID;
        // This sets the cooldown for the context skill, which CheckCDTime reads through
        // GetSkillCDTime.
        self.SetSkillCDTime( skill );
        return BehaviorResult.Success;
    }
    public static BehaviorResult SpawnMob( BehaviorTreeStatus behaviorStatus, Action action )
    {
        string spawnPoint = (string)behaviorStatus.Parameters.GetValue( "SpawnPoint" );
        // The parameter is boxed as int, so it is unboxed as int first. Unboxing straight to uint
        // would throw InvalidCastException.
        int mobID = (int)behaviorStatus.Parameters.GetValue( "MobID" );
        SpawnManager.Instance.SpawnMob( spawnPoint, (uint)mobID );
        // Success is returned whatever SpawnMob does with the point and ID.
        return BehaviorResult.Success;
    }

    public static BehaviorResult DelayTime( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Character self = (Character)behaviorStatus.Context.Controller;

        if( action.RunningID == 0 )
        {
            float duration = (float)behaviorStatus.Parameters.GetValue( "Duration" );
            bool lockMove = (bool)behaviorStatus.Parameters.GetValue( "LockMove" );
            // The node stays Running for Duration seconds. LockMove is passed through to the
            // waiting state.
            self.ActorStateManager.SetWaitingState( duration, lockMove, true );
        }

        TimerState ts = null;
        if( self.ActorStateManager.GetTimerState( TimerState.STATE_TYPE.Waiting, out ts ) )
        {
            return BehaviorResult.Running;
        }
        return BehaviorResult.Success;
    }

    public static BehaviorResult Project( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Character self = (Character)behaviorStatus.Context.Controller;
        // Only Mob controllers have a mob GameObject to attach the projector to.
        if( !(self is Mob) )
        {
            CommonLogger.Debug( "[BehaviorHandler.Project] Only Mob Can Use This Action." );
            return BehaviorResult.Failed;
        }
        // These parameters are read with the indexer, unlike the GetValue calls in other handlers.
        string anchorName = (string)behaviorStatus.Parameters["TargetAnchor"];
        string materialPath = (string)behaviorStatus.Parameters["ProjectorMaterial"];
        float duration = (float)behaviorStatus.Parameters["Duration"];
        float size = (float)behaviorStatus.Parameters["Size"];
        Vector3 positionOffset = CommonUtility.ParseStringToVector3( (string)behaviorStatus.Parameters["PositionOffset"] );
        Vector3 rotationOffset = CommonUtility.ParseStringToVector3( (string)behaviorStatus.Parameters["RotationOffset"] );
        // The anchor is looked up through SpawnManager by the mob's ID. If that object is missing,
        // the node logs and fails.
        GameObject anchorObj = SpawnManager.GetMob( self.ID ).GameObject;
        if( anchorObj != null )
        {
            // The named child of the mob's object becomes the anchor for the projector.
            anchorObj = Utility.GetChildGameObject( anchorObj, anchorName );
        }
        else
        {
            CommonLogger.Debug( "[BehaviorHandler.Project]Mob is not exist. ID = " + self.ID + " Name = " + self.Name );
            return BehaviorResult.Failed;
        }
        ProjectorManager.CreateProjector( anchorObj, materialPath, size, duration, positionOffset, rotationOffset );
        return BehaviorResult.Success;
    }

    public static BehaviorResult Warning( BehaviorTreeStatus behaviorStatus, Action action )
    {
        float duration = (float)behaviorStatus.Parameters["Duration"];
        // The top-center UI warning is shown for Duration, and the node succeeds at once.
        InGameTopCenter.Instance.SetBossSkillWarning( true, duration );
        return BehaviorResult.Success;
    }
    public static BehaviorResult Shoot( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Character self = (Character)behaviorStatus.Context.Controller;
        BulletCommon.SpawnParams sp = new BulletCommon.SpawnParams();
        // The parameter is unboxed as int and then converted to uint, the same as MobID in
        // SpawnMob.
        sp.BulletID = (uint)(int)behaviorStatus.Parameters.GetValue( "BulletID" );
        sp.OptionalParams = (Dictionary<string, object>)behaviorStatus.Parameters.GetValue( "OptionalParams" );
        sp.Slot = (string)behaviorStatus.Parameters.GetValue( "SlotName" );
        // Position and rotation are left null. Only the slot name and the AttachSpawner flag
        // describe placement here.
        sp.InitPostion = null;
        sp.InitRotation = null;
        sp.AttachSpawner = (bool)behaviorStatus.Parameters.GetValue( "AttachSpawner" );
        sp.SkillID = behaviorStatus.Context.SkillID;
        self.SpawnBullet( sp );
        return BehaviorResult.Success;
    }
    public static BehaviorResult SpawnBulletAtTarget( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Character self = (Character)behaviorStatus.Context.Controller;
        // The target is checked on every tick. Losing it between spawns stops the sequence with
        // Failed, and the remaining bullets are not spawned.
        if( self.Target != null )
        {
            if( action.RunningID == 0 )
            {
                int spawnCount = (int)behaviorStatus.Parameters.GetValue( "SpawnCount" );
                float range = (float)behaviorStatus.Parameters.GetValue( "Radius" );
                float cellSize = (float)behaviorStatus.Parameters.GetValue( "CellSize" );

                // The square around the target is split into an rSize-by-rSize grid. For example,
                // Radius 2 and CellSize 1 give rSize 4 and 16 cells, and a SpawnCount of 20 is
                // clamped to 16. If Radius*2 is smaller than CellSize, rSize and spawnCount are
                // both 0, and the first spawn tick succeeds without firing.
                int rSize = (int)(range * 2 / cellSize);
                int size = rSize * rSize;
                spawnCount = spawnCount > size ? size : spawnCount;
                int[] cells = new int[size];
                // This is a partial shuffle. A cell value of 0 means untouched, and touched cells
                // hold index+1. Each pass swaps slot i with a random later slot s, drawn from i+1
                // up to size-2 because Unity's integer Range excludes its upper bound.
                for( int i = 0; i < spawnCount - 1; i++ )
                {
                    if( cells[i] == 0 )
                        cells[i] = i + 1;
                    int v = cells[i];
                    int s = UnityEngine.Random.Range( i + 1, (size - 1) );
                    if( cells[s] == 0 )
                        cells[s] = s + 1;
                    cells[i] = cells[s];
                    cells[s] = v;
                }
                // The setup values are saved so later ticks read the same grid, shuffle and target
                // position.
                action.TemporaryParams.Add( "SpawnCount", spawnCount );
                action.TemporaryParams.Add( "rSize", rSize );
                action.TemporaryParams.Add( "Cells", cells );
                action.TemporaryParams.Add( "TargetPos", self.Target.Position );
            }

            TimerState ts = null;
            if( self.ActorStateManager.GetTimerState( TimerState.STATE_TYPE.Waiting, out ts ) )
            {
                return BehaviorResult.Running;
            }
            // Remaining spawns are counted down, and each spawn uses the slot at the new count. So
            // slots are used from the end of the array toward the front.
            int count = (int)action.TemporaryParams["SpawnCount"];
            if( count > 0 )
            {
                count -= 1;
                BulletCommon.SpawnParams sp = new BulletCommon.SpawnParams();
                sp.BulletID = (uint)(int)behaviorStatus.Parameters.GetValue( "BulletID" );
                sp.OptionalParams = (Dictionary<string, object>)behaviorStatus.Parameters.GetValue( "OptionalParams" );
                float height = (float)behaviorStatus.Parameters.GetValue( "BulletHeight" );
                float range = (float)behaviorStatus.Parameters.GetValue( "Radius" );
                float cellSize = (float)behaviorStatus.Parameters.GetValue( "CellSize" );
                int[] cells = (int[])action.TemporaryParams["Cells"];
                int rSize = (int)action.TemporaryParams["rSize"];
                // A slot never reached by the shuffle still holds 0, so its own index is used.
                // Otherwise the stored value minus 1 is the cell index. For example, a value of 7
                // gives index 6.
                int index = cells[count] == 0 ? count : cells[count] - 1;
                // A cell value is read back as column x = index % rSize and row y = index / rSize.
                // Because values are stored as index+1, a value of 5 on a 4-wide grid maps to x 0,
                // y 1.
                int x = index % rSize;
                int y = index / rSize;
                Vector3 targetPos = (Vector3)action.TemporaryParams["TargetPos"];
                //---------------------考虑到技能释放完之后目标角色可能已经死亡，所以不要检测目标了，直接目标的位置
                sp.InitPostion = targetPos + new Vector3( ( x + 0.5f ) * cellSize - range, height, ( y + 0.5f ) * cellSize - range );
                // This rotates the bullet 90 degrees about the X axis.
                sp.InitRotation = Quaternion.AngleAxis( 90, Vector3.right );
                sp.SkillID = behaviorStatus.Context.SkillID;
                self.SpawnBullet( sp );
            }

            // When the last bullet is spawned, the saved values are cleared so a later setup can
            // add them again, and the node succeeds.
            if( count == 0 )
            {
                action.TemporaryParams.Remove( "SpawnCount" );
                action.TemporaryParams.Remove( "rSize" );
                action.TemporaryParams.Remove( "Cells" );
                action.TemporaryParams.Remove( "TargetPos" );
                return BehaviorResult.Success;
            }

            float cd = (float)behaviorStatus.Parameters.GetValue( "SpawnTime" );
            // The next bullet waits SpawnTime seconds. The updated count is written back so the
            // next tick after the wait carries on from here.
            self.ActorStateManager.SetWaitingState( cd, true, true );
            action.TemporaryParams["SpawnCount"] = count;
            return BehaviorResult.Running;
        }
        // With no target, the same keys are cleared and the node fails.
        action.TemporaryParams.Remove( "SpawnCount" );
        action.TemporaryParams.Remove( "rSize" );
        action.TemporaryParams.Remove( "Cells" );
        action.TemporaryParams.Remove( "TargetPos" );
        return BehaviorResult.Failed;
    }


    public static BehaviorResult Sprint( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Character self = (Character)behaviorStatus.Context.Controller;
        if( action.RunningID == 0 )
        {
            float duration = (float)behaviorStatus.Parameters.GetValue( "Duration" );
            float distance = (float)behaviorStatus.Parameters.GetValue( "Distance" );
            // Convert.ToBoolean accepts boolean parameters stored as types other than bool. The
            // other handlers use a direct cast instead.
            bool closeCollider = System.Convert.ToBoolean( behaviorStatus.Parameters.GetValue( "CloseCollider" ) );
            bool forward = System.Convert.ToBoolean( behaviorStatus.Parameters.GetValue( "Forward" ) );
            if( forward )
            {
                self.Sprint( distance, duration, closeCollider );
            }
            else
            {
                self.SprintBack( distance, duration, closeCollider );
            }
            // The wait matches the sprint duration, so the node reports Running until the sprint's
            // time has passed. Unlike DelayTime, both flags are false here.
            self.ActorStateManager.SetWaitingState( duration, false, false );
        }

        TimerState ts = null;
        if( self.ActorStateManager.GetTimerState( TimerState.STATE_TYPE.Waiting, out ts ) )
        {
            return BehaviorResult.Running;
        }

        return BehaviorResult.Success;
    }
    public static BehaviorResult PlayMotionEffect( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Character self = (Character)behaviorStatus.Context.Controller;

        string motionID = (string)behaviorStatus.Parameters.GetValue( "MotionID" );
        string effectID = (string)behaviorStatus.Parameters.GetValue( "EffectID" );
        float duration = (float)behaviorStatus.Parameters.GetValue( "Duration" );
        bool stopEffectWhenLeave = (bool)behaviorStatus.Parameters.GetValue( "StopEffectWhenLeave" );
        try
        {
            // A null MotionID skips the motion and only plays the effect.
            if( motionID != null )
            {
                // Enum.Parse throws ArgumentException for a name that is not in MotionIDType. That
                // error is logged, and the effect below is still added.
                MotionIDType to = (MotionIDType)System.Enum.Parse( typeof( MotionIDType ), motionID );
                self.ActorStateManager.SetMotionState( to, duration );
            }
        }
        catch( System.ArgumentException ae )
        {
            CommonLogger.Error( ae );
        }

        EffectState es = new EffectState( effectID, duration, stopEffectWhenLeave );
        self.ActorStateManager.AddEffectState( es );

        // Success is returned even when the motion name failed to parse.
        return BehaviorResult.Success;
    }

    public static BehaviorResult CheckTarget( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Character self = (Character)behaviorStatus.Context.Controller;
        if( self.Target != null )
        {
            if( self.Target.IsDead )
            {
                // Clearing a dead target lets target-finding nodes that return early on a non-null
                // Target choose a new one.
                self.Target = null;
                return BehaviorResult.Failed;
            }
            return BehaviorResult.Success;
        }
        return BehaviorResult.Failed;
    }

    public static BehaviorResult CheckTargetPos( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Character self = (Character)behaviorStatus.Context.Controller;
        if( self.Target != null )
        {
            // This uses the raw distance between centers, with no collision adjustment as in
            // CheckSkillDistance. Exactly equal to Range counts as out of range.
            float distance = Vector3.Distance( self.Position, self.Target.Position );
            float range = (float)behaviorStatus.Parameters.GetValue( "Range" );
            if( distance < range )
            {
                return BehaviorResult.Success;
            }
        }

        return BehaviorResult.Failed;

    }
    public static BehaviorResult TraceTarget( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Character self = (Character)behaviorStatus.Context.Controller;
        // The bool from the character's TraceTarget is mapped directly to Success or Failed.
        if( self.TraceTarget() )
        {
            return BehaviorResult.Success;
        }
        return BehaviorResult.Failed;
    }

    public static BehaviorResult BuffUpToLowestHP( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Character self = (Character)behaviorStatus.Context.Controller;
        int buffID = (int)behaviorStatus.Parameters.GetValue( "BuffID" );
        bool isFollower = ( behaviorStatus.Context.Controller is ClientFollower );
        int lowestHP = 0;
        int lowestPlayer = 0;
        for( int i = 0; i < GameNetwork.PVETeam.ClientPlayers.Length; ++i )
        {
            if( GameNetwork.PVETeam.ClientPlayers[i] != null )
            {
                // A lowestHP of 0 means nothing has been picked yet, so a player at 0 HP is
                // replaced by the next non-null player. For example, HPs of null, 300, 120 and 500
                // select index 2.
                if( ( lowestHP == 0 ) || ( GameNetwork.PVETeam.ClientPlayers[i].HP < lowestHP ) )
                {
                    lowestPlayer = i;
                    lowestHP = GameNetwork.PVETeam.ClientPlayers[i].HP;
                }
            }
        }
        // The result follows whether the chosen player accepted the buff.
        if( GameNetwork.PVETeam.ClientPlayers[lowestPlayer].Buff( buffID ) )
        {
            return BehaviorResult.Success;
        }
        return BehaviorResult.Failed;
    }

    public static BehaviorResult BuffUp( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Character self = (Character)behaviorStatus.Context.Controller;
        int buffID = (int)behaviorStatus.Parameters.GetValue( "BuffID" );
        bool group = (bool)behaviorStatus.Parameters.GetValue( "Group" );
        // The group spread only happens after the buff lands on self. The node's result depends
        // only on that first buff.
        if( self.Buff( buffID ) )
        {
            if( group )
            {
                if( GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.PVP )
                {
                    for( int i = 0; i < StageManager.Instance.PVPPlayerComps.Length; ++i )
                    {
                        // In PVP, every player component in the same camp as self gets the buff.
                        if( self.Camp == StageManager.Instance.PVPPlayerComps[i].Character.Camp )
                        {
                            StageManager.Instance.PVPPlayerComps[i].Character.Buff( buffID );
                        }
                    }
                }
                else
                {
                    for( int i = 0; i < GameNetwork.PVETeam.ClientPlayers.Length; ++i )
                    {
                        // ClientPlayers and PlayerComps are read at the same index. A non-null
                        // client player at i means the buff goes to PlayerComps[i].Character.
                        if( GameNetwork.PVETeam.ClientPlayers[i] != null )
                        {
                            GameNetwork.PVETeam.PlayerComps[i].Character.Buff( buffID );
                        }
                    }
                    // The follower's presence is checked on ClientFollower, but the buff goes to
                    // followeComp.Character.
                    if( StageManager.Instance.ClientFollower != null )
                    {
                        StageManager.Instance.followeComp.Character.Buff( buffID );
                    }
                }
            }

            return BehaviorResult.Success;
        }
        return BehaviorResult.Failed;
    }

    public static BehaviorResult Probability( BehaviorTreeStatus behaviorStatus, Action action )
    {
        // Range is a chance compared against Random.value, which lies between 0 and 1. For
        // example, 0.3 succeeds about 30% of the time, and any value of 1 or more always succeeds.
        float v = (float)behaviorStatus.Parameters.GetValue( "Range" );
        if( v >= UnityEngine.Random.value )
        {
            return BehaviorResult.Success;
        }
        else
        {
            return BehaviorResult.Failed;
        }
    }

    public static BehaviorResult UseSkill( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Character self = (Character)behaviorStatus.Context.Controller;
        if( action.RunningID == 0 )
        {
            int skillID = (int)behaviorStatus.Parameters.GetValue( "SkillID" );
            // The skill tree and its cooldown are set up on demand the first time the skill is
            // used. If the tree still cannot be found, the node fails.
            BehaviorTree skill = self.GetSkillBehavior( skillID );
            if( skill == null )
            {
                self.InitSkillBT( skillID );
                self.InitSkillCDTime( skillID );
                skill = self.GetSkillBehavior( skillID );
                if( skill == null )
                {
                    return BehaviorResult.Failed;
                }
            }
            // Resetting makes each use start the skill tree from its root. The tree is then stored
            // under the shared key so later ticks can find it.
            skill.Reset();
            behaviorStatus.Tree.SubBehaviorTrees[SkillSubNodeKey] = skill;
        }

        if( behaviorStatus.Tree.SubBehaviorTrees.ContainsKey( SkillSubNodeKey ) )
        {
            BehaviorTree skill = behaviorStatus.Tree.SubBehaviorTrees[SkillSubNodeKey];
            if( skill != null )
            {
                // The skill tree is advanced once per tick of this node, and its result becomes
                // this node's result.
                skill.ForceUpdate();
                BehaviorResult result = skill.GetResult();
                if( result != BehaviorResult.Running )
                {
                    // A finished skill is removed, so without a new setup pass the next tick fails
                    // at the end of the method.
                    behaviorStatus.Tree.SubBehaviorTrees.Remove( SkillSubNodeKey );
                }
                return result;
            }
        }

        return BehaviorResult.Failed;
    }

    public static BehaviorResult GetPVPTarget( BehaviorTreeStatus behaviorStatus, Action action )
    {
        // A direct cast throws for a controller that is not a ClientPVPPlayer. It is null only
        // when the controller itself is null.
        ClientPVPPlayer self = (ClientPVPPlayer)behaviorStatus.Context.Controller;
        if( self != null )
        {
            // An existing target is kept as it is, with no check that it is still alive.
            if( self.Target != null )
            {
                return BehaviorResult.Success;
            }

            Actor target = null;
            //拿到所有敌对角色，按照不同的优先级逻辑顺序找出满足条件的目标角色
            List<Actor> actorList = AggroManager.Instance.GetOtherDifferentCamp( self.Camp );
            if( actorList != null )
            {
                // Defence and Support pick the living enemy with the lowest MaxHP, not the lowest
                // current HP.
                if( self.AIType == Zenlebex.Sqs.Common.AITypeEnum.Defence || self.AIType == Zenlebex.Sqs.Common.AITypeEnum.Support )//找最大血量最低的对象
                {
                    // Strict comparisons keep the first enemy found when several tie.
                    int hp = int.MaxValue;
                    for( int i = 0; i < actorList.Count; ++i )
                    {
                        ClientPVPPlayer player = actorList[i] as ClientPVPPlayer;

                        if( player == null || player.IsDead )
                        {
                            continue;
                        }

                        if( player != null )
                        {
                            if( player.MaxHP < hp )
                            {
                                hp = player.MaxHP;
                                target = player;
                            }
                        }
                    }
                    if( target != null )
                    {
                        self.Target = target;
                        return BehaviorResult.Success;
                    }
                }
                else if( self.AIType == Zenlebex.Sqs.Common.AITypeEnum.Attack )//找ATK最高的角色
                {
                    // Starting from 0 means enemies with ATK of 0 or less are never chosen here,
                    // and the search falls through to the nearest enemy.
                    int attack = 0;
                    for( int i = 0; i < actorList.Count; ++i )
                    {
                        ClientPVPPlayer player = actorList[i] as ClientPVPPlayer;

                        if( player == null || player.IsDead )
                        {
                            continue;
                        }

                        if( player != null )
                        {
                            if( player.ATK > attack )
                            {
                                attack = player.ATK;
                                target = player;
                            }
                        }
                    }
                    if( target != null )
                    {
                        self.Target = target;
                        return BehaviorResult.Success;
                    }
                }
                //找最近的对象
                float distance = float.MaxValue;
                for( int i = 0; i < actorList.Count; ++i )
                {
                    // This pass casts directly, so it expects every entry in the list to be a
                    // ClientPVPPlayer.
                    ClientPVPPlayer player = (ClientPVPPlayer)actorList[i];
                    if( player.IsDead )
                    {
                        continue;
                    }
                    float dis = Vector3.Distance( self.Position, player.Position );
                    if( dis < distance )
                    {
                        distance = dis;
                        target = player;
                    }
                }
                if( target != null )
                {
                    self.Target = target;
                    return BehaviorResult.Success;
                }
            }
        }

        return BehaviorResult.Failed;
    }

    public static BehaviorResult GetNearestTarget( BehaviorTreeStatus behaviorStatus, Action action )
    {
        Actor self = (Actor)behaviorStatus.Context.Controller;

        if( self is Player )//player
        {
            Character cPlayer = (Character)self;
            if( cPlayer.Target != null )
            {
                return BehaviorResult.Success;
            }

            // Outside PVP, a player that is not the leader follows the team target, picking the
            // nearest enemy only if no team target is set yet.
            if( GameNetwork.ConnectionStatus != GameNetwork.ConnectStatus.PVP )
            {

                ClientPVEPlayer c = (ClientPVEPlayer)self;
                if( c.IsLeader == false )
                {
                    Actor teamTarget;
                    if( GameNetwork.PVETeam.TeamTarget == null )
                    {
                        teamTarget = AggroManager.Instance.GetNearestTarget( cPlayer );
                    }
                    else
                    {
                        teamTarget = GameNetwork.PVETeam.TeamTarget;
                    }
                    if( teamTarget != null )
                    {
                        // This path sets only the team target and not cPlayer.Target, and it
                        // reports success.
                        GameNetwork.PVETeam.SetTeamTarget( teamTarget );
                        return BehaviorResult.Success;
                    }
                }
            }
            // Leaders, PVP players, and followers that found no team target fall back to the
            // nearest enemy as their own target.
            Actor target = AggroManager.Instance.GetNearestTarget( cPlayer );
            if( target != null )
            {
                cPlayer.Target = target;
                return BehaviorResult.Success;
            }
        }
        else//Mob
        {
            Actor target = AggroManager.Instance.GetAggroTarget( self );
            //通知群混
            AggroManager.Instance.TriggerGroupTarget( self.GroupID, target );
            // Success depends on self.Target after these calls, not on the value GetAggroTarget
            // returned.
            if( self.Target != null )
            {
                return BehaviorResult.Success;
            }
        }

        return BehaviorResult.Failed;
    }

    public static BehaviorResult CheckFlag( BehaviorTreeStatus behaviorStatus, Action action )
    {
        string flag = (string)behaviorStatus.Parameters.GetValue( "Flag" );
        bool Active = (bool)behaviorStatus.Parameters.GetValue( "Active" );
        object value = behaviorStatus.Tree.GetGlobalParam( flag );
        // A flag that was never set counts as false. So Active false succeeds both for a missing
        // flag and for a stored false.
        if( value != null )
        {
            // The stored value is unboxed as bool and must have been stored as one.
            bool v = (bool)value;
            if( v == Active )
            {
                return BehaviorResult.Success;
            }
        }
        else
        {
            if( !Active )
            {
                return BehaviorResult.Success;
            }
        }
        return BehaviorResult.Failed;
    }

    public static BehaviorResult SetFlag( BehaviorTreeStatus behaviorStatus, Action action )
    {
        string flag = (string)behaviorStatus.Parameters.GetValue( "Flag" );
        bool Active = (bool)behaviorStatus.Parameters.GetValue( "Active" );
        // SetFlag stores the value as a boxed bool, which is what CheckFlag reads.
        behaviorStatus.Tree.SetGlobalParam( flag, Active );
        return BehaviorResult.Success;
    }

    public static BehaviorResult ReturnTrue( BehaviorTreeStatus behaviorStatus, Action action )
    {
        // This is a node that always succeeds.
        return BehaviorResult.Success;
    }

    public static BehaviorResult SetTime( BehaviorTreeStatus behaviorStatus, Action action )
    {
        // The current game time is stored under the tree's "_Time" for CheckTime to measure from.
        behaviorStatus.Tree.SetGlobalParam( "_Time", TimeService.CurrentGameTime );
        return BehaviorResult.Success;
    }

    public static BehaviorResult CheckTime( BehaviorTreeStatus behaviorStatus, Action action )
    {
        float diff = (float)behaviorStatus.Parameters.GetValue( "Time" );
        // SetTime must have run on this tree first, because unboxing a missing value throws.
        float start = (float)behaviorStatus.Tree.GetGlobalParam( "_Time" );
        float now = TimeService.CurrentGameTime;
        float actual = now - start;
        // The node succeeds once at least Time seconds have passed. For example, a start of 12.0,
        // now at 15.5 and Time 3 give 3 <= 3.5, so it succeeds.
        if( diff <= actual )
        {
            return BehaviorResult.Success;
        }
        return BehaviorResult.Failed;
    }
}
