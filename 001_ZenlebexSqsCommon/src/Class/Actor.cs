/*
 * Base game object that holds transform, camp, group, target and collision settings and routes its
 * behaviour through two channels. One is a StateManager created per actor in the constructor,
 * which owns buff and other states and is ticked from OnUpdate. The other is a set of public
 * delegate fields that a host assigns to carry out motions, bullets, hits, targeting, death and
 * destruction. Each forwarding method calls its delegate only when one is assigned and otherwise
 * does nothing or returns a fixed default.
 */
using System;
using System.Linq;
using Zenlebex.Sqs.Common.AttributeDatas;
using UnityEngine;

namespace Zenlebex.Sqs.Common.Class
{
    public class Actor : IBehavioral
    {
        #region event
        public delegate void EventDelegate();
        public EventDelegate OnDestroy;
        public EventDelegate OnDeSpawnHandler;
        public PlayMotionDelegate PlayMotionHandle;
        public EventDelegate StopMotionHandle;
        public CharacterStateDelegate EnterStateHandle;
        public CharacterStateDelegate LeaveStateHandle;
        public SpawnBulletDelgate SpawnBulletHandler;
        public DeSpawnBulletDelgate DeSpawnBulletHandler;
        public OnHitDelgate OnHitHandler;
        public OnHitBuffDelegate OnHitBuffHandler;
        public DeathDelegate DeathHandler;
        public TargetedHandle OnTargetedHandler;
        public TargetedHandle OnDisTargetedHandler;
        #endregion
        
        public uint AttributeID { get; protected set; }

        /// <summary>
        /// Static, so one generator is shared by every Actor and subclass.
        /// </summary>
        protected static GUidGenerator _guids = new GUidGenerator();

        #region Collosion
        private byte _collisionType;
        private CollisionAttributeData _collisionAttribute;
        public byte CollisionType
        {
            get
            {
                return _collisionType;
            }
            // Assigning the current value does nothing, so with the initial value 0, assigning 0
            // never loads an attribute and CollisionAttribute stays null. An ID missing from
            // CollisionAttributeData is logged and leaves CollisionType unchanged.
            set
            {
                if (_collisionType != value)
                {
                    if (!CollisionAttributeData.Data.TryGetValue(value, out _collisionAttribute))
                    {
                        Zenlebex.Framework.Logging.CommonLogger.Error("CollisionAttributeData have no key. ID: " + value);
                        return;
                    }
                    _collisionType = value;
                }
            }
        }

        public CollisionAttributeData CollisionAttribute
        {
            get
            {
                return _collisionAttribute;
            }
        }
        #endregion

        #region transform
        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
        public float Scale { get; set; }
        #endregion

        public virtual bool IsDead { get; set; }

        public virtual Actor Target { get; set; }

        public int Camp { get; set; }

        public int GroupID { get; set; }

        public StateManager ActorStateManager { get; private set; }
        public Actor()
        {
            // Created here with a back reference to this actor, so the buff and state calls below
            // work from construction on.
            ActorStateManager = new StateManager(this);
        }

        public virtual void SetAttribute(uint attrID)
        {
        }

        public bool IsMotionPlaying { get; set; }

        public delegate void PlayMotionDelegate(MotionIDType motionID);

        /// <summary>
        /// IsMotionPlaying is set before the handler runs, so the handler already sees true;
        /// StopMotion clears it the same way before its handler.
        /// </summary>
        public void PlayMotion(MotionIDType motionID)
        {
            IsMotionPlaying = true;
            if (PlayMotionHandle != null)
            {
                PlayMotionHandle(motionID);
            }
        }

        public void StopMotion()
        {
            IsMotionPlaying = false;
            if (StopMotionHandle != null)
            {
                StopMotionHandle();
            }
        }

        public delegate Actor SpawnBulletDelgate(BulletCommon.SpawnParams spawnParams);

        /// <summary>
        /// Without a handler no bullet is created and null is returned.
        /// </summary>
        public virtual Actor SpawnBullet(BulletCommon.SpawnParams spawnParams)
        {
            if (SpawnBulletHandler != null)
            {
                return SpawnBulletHandler(spawnParams);
            }
            return null;
        }

        public delegate bool DeSpawnBulletDelgate(Actor actor);
        /// <summary>
        /// Without a handler this reports true.
        /// </summary>
        public virtual bool DeSpawnBullet(Actor actor)
        {
            if (DeSpawnBulletHandler != null)
            {
                return DeSpawnBulletHandler(actor);
            }
            return true;
        }

        public delegate void OnHitDelgate(BulletCommon bullet);

        public virtual void OnHit(BulletCommon bullet)
        {
            if (OnHitHandler != null)
            {
                OnHitHandler(bullet);
            }
        }

        public delegate void OnHitBuffDelegate(BulletCommon bullet);
        public virtual void OnHitBuff(BulletCommon bullet)
        {
            if (OnHitBuffHandler != null)
            {
                OnHitBuffHandler(bullet);
            }
        }
        public virtual void DeSpawn()
        {
            if (OnDeSpawnHandler != null)
            {
                OnDeSpawnHandler();
            }
        }

        #region Targeted
        public delegate void TargetedHandle(Actor source);


        #endregion

        public virtual void OnTargeted(Actor source)
        {
            if (OnTargetedHandler != null)
            {
                OnTargetedHandler(source);
            }
        }
        public virtual void OnDisTargeted(Actor source)
        {
            if (OnDisTargetedHandler != null)
            {
                OnDisTargetedHandler(source);
            }
        }

        /// <summary>
        /// Buff and the removal methods below pass straight through to this actor's StateManager;
        /// the returned flag comes from AddBuffState.
        /// </summary>
        public virtual bool Buff(int buffID)
        {
            return ActorStateManager.AddBuffState(buffID);
        }

        public virtual bool Buff(int buffID, BulletCommon bullet)
        {
            return ActorStateManager.AddBuffState(buffID, bullet);
        }

        public virtual void ClearAllBuff()
        {
            ActorStateManager.ClearAllBuffState();
        }

        public virtual void RemoveBuffID(int buffID)
        {
            ActorStateManager.ClearBuffState(buffID);
        }

        public virtual void RemoveBuffByPurify(int purify)
        {
            ActorStateManager.ClearBuffStateByPurify(purify);
        }

        #region state
        public delegate void CharacterStateDelegate(BaseState state);

        public virtual void EnterState(BaseState state)
        {
            if (EnterStateHandle != null)
            {
                EnterStateHandle(state);
            }
        }

        public virtual void LeaveState(BaseState state)
        {
            if (LeaveStateHandle != null)
            {
                LeaveStateHandle(state);
            }
        }

        /// <summary>
        /// Looks only at the keys of the state manager's buff map, so a buff counts as present
        /// while its state is held there.
        /// </summary>
        public bool HasBuffState(int buffID)
        {
            if (ActorStateManager.BuffStatesIter.Keys.Contains(buffID))
            {
                return true;
            }
            return false;
        }

        #endregion

        public virtual void StopBehavior()
        {
            ActorStateManager.InterruptStates();
        }

        //自己销毁
        public virtual void Destroy()
        {
            if (OnDestroy != null)
            {
                OnDestroy();
            }
        }

        #region framework

        /// <summary>
        /// deltaTime is not passed on; the state manager is updated without it.
        /// </summary>
        public virtual void OnUpdate(float deltaTime)
        {
            ActorStateManager.Update();
        }

        public delegate void DeathDelegate(Actor source, Actor target);
        /// <summary>
        /// States are interrupted on every call, but DeathHandler fires at most once, since IsDead
        /// gates it and is set just before the call. Without a handler IsDead is not set here, so
        /// repeated calls only interrupt states again.
        /// </summary>
        public virtual void OnDeath(Actor source, Actor target)
        {
            //本身的结束，动作的持续与否用状态控制
            StopBehavior();
            if (DeathHandler != null && !IsDead)
            {
                IsDead = true;
                DeathHandler(source, target);
            }
        }
        #endregion

        /// <summary>
        /// Clears all states, camp and target; IsDead, transform, GroupID and the delegate fields
        /// keep their values.
        /// </summary>
        protected virtual void Reset()
        {
            ActorStateManager.ClearAllStates();
            Camp = 0;
            Target = null;
        }
    }
}
