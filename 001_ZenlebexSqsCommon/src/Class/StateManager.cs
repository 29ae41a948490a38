/*
 * Tracks the active states of one actor in three groups: single reusable timer states for death,
 * motion, move and waiting, buffs keyed by ID, and a list of effect states. Timer and buff objects
 * live in dictionaries while the index lists record which are active and in what order; only
 * listed entries are updated or left. Set and Add methods configure a state and call OnEnterState,
 * and Update, meant to run once per frame, advances active states and calls OnLeaveState on those
 * whose EndTime has passed.
 */
using System;
using System.Collections.Generic;

namespace Zenlebex.Sqs.Common.Class
{
    public class StateManager
    {
        private Actor _actor;

        /// <summary>
        /// Motion ID held by the motion state before any SetMotionState call.
        /// </summary>
        private MotionIDType _initDefaultType = MotionIDType.LastType;
        /// <summary>
        /// 单??状态
        /// </summary>
        private Dictionary<TimerState.STATE_TYPE, TimerState> _timerStates = new Dictionary<TimerState.STATE_TYPE, TimerState>();

        /// <summary>
        /// These four instances are created once in Init and reused; Set methods only change their
        /// fields.
        /// </summary>
        private MotionState _motionState;
        private WaitingState _waitingState;
        private DeathState _deathState;
        private MoveState _moveState;
        private List<EffectState> _effectStates = new List<EffectState>();

        /// <summary>
        /// BUFF状态
        /// </summary>
        private Dictionary<int, BuffState> _buffStates = new Dictionary<int, BuffState>();

		/// <summary>
		/// Returns the live dictionary, not a copy; changes made through it are not reflected in
		/// _buffStateIndices.
		/// </summary>
		public Dictionary<int, BuffState> BuffStatesIter{
			get{return _buffStates;}
		}

        /// <summary>
        /// Active timer state types and buff IDs in activation order; a type or ID counts as active
        /// only while it is in these lists.
        /// </summary>
        private List<TimerState.STATE_TYPE> _timerStateIndices = new List<TimerState.STATE_TYPE>();
        private List<int> _buffStateIndices = new List<int>();

        public StateManager(Actor actor)
        {
            _actor = actor;
            Init();
        }

        private void Init()
        {
            // Effect states are not registered here; they live only in _effectStates.
            _motionState = new MotionState(_actor, _initDefaultType, 0);
            _waitingState = new WaitingState(0, false, false);
            _deathState = new DeathState(0, false);
            _moveState = new MoveState(MoveState.MoveType.Sprint, 0.0f, 0.0f);

            _timerStates.Add(TimerState.STATE_TYPE.Death, _deathState);
            _timerStates.Add(TimerState.STATE_TYPE.Motion, _motionState);
            _timerStates.Add(TimerState.STATE_TYPE.Move, _moveState);
            _timerStates.Add(TimerState.STATE_TYPE.Waiting, _waitingState);
        }

        /// <summary>
        /// 打??槐准???
        /// </summary>
        public void InterruptStates()
        {
            // Waiting always ends; motion ends only when its ID's integer value is 10 or less, so
            // motion 12, for example, keeps playing.
            if (_timerStateIndices.Contains(TimerState.STATE_TYPE.Waiting))
            {
                _timerStateIndices.Remove(TimerState.STATE_TYPE.Waiting);
                _waitingState.OnLeaveState(_actor);
            }
            if (_timerStateIndices.Contains(TimerState.STATE_TYPE.Motion) &&
                (int)(_motionState.MotionID) <= 10)
            {
                _motionState.OnLeaveState(_actor);
                _timerStateIndices.Remove(TimerState.STATE_TYPE.Motion);
            }
        }

        /// <summary>
        /// 死亡???재??
        /// </summary>
        public void ClearAllStates()
        {
            // Leaves every active timer state, death included, then all buffs and effects.
            int size = _timerStateIndices.Count;
            for (int i = 0; i < size; i++)
            {
                _timerStates[_timerStateIndices[i]].OnLeaveState(_actor);
            }
            _timerStateIndices.Clear();

            ClearAllBuffState();
            ClearAllEffectState();
        }

        /// <summary>
        /// 增加BUFF状態
        /// </summary>
        /// <param name="buffID"></param>
        /// <returns></returns>
        public bool AddBuffState(int buffID)
        {
            // Reapplying an active buff leaves the old instance and replaces it with a new one, so
            // its duration starts over.
            if (_buffStateIndices.Contains(buffID))
            {//正在作用中的BUFF重新産生時
                _buffStates[buffID].OnLeaveState(_actor);
            }
            else
            {
                _buffStateIndices.Add(buffID);
            }

            AttributeDatas.BuffsAttributeData buffData;
            // Without table data the ID is removed from both collections; a reapplied buff is then
            // gone entirely, since its old instance was already left.
            if (!Framework.BaseData<int, AttributeDatas.BuffsAttributeData>.Data.TryGetValue(buffID, out buffData))
            {
                Framework.Logging.CommonLogger.Error("BuffsAttributeData have no key. ID: " + buffID);
                _buffStateIndices.Remove(buffID);
                _buffStates.Remove(buffID);
                return false;
            }
            BuffState buffState = new BuffState(buffID, buffData.Duration);
            _buffStates[buffID] = buffState;
            buffState.OnEnterState(_actor);
            return true;
        }

        /// <summary>
        /// 增加BUFF状態
        /// </summary>
        /// <param name="buffID"></param>
        /// <param name="bullet"></param>
        /// <returns></returns>
        public bool AddBuffState(int buffID, BulletCommon bullet)
        {
            // Same as the overload above, except the new BuffState also receives the bullet.
            if (_buffStateIndices.Contains(buffID))
            {//正在作用中的BUFF重新産生時
                _buffStates[buffID].OnLeaveState(_actor);
            }
            else
            {
                _buffStateIndices.Add(buffID);
            }

            AttributeDatas.BuffsAttributeData buffData;
            if (!Framework.BaseData<int, AttributeDatas.BuffsAttributeData>.Data.TryGetValue(buffID, out buffData))
            {
                Framework.Logging.CommonLogger.Error("BuffsAttributeData have no key. ID: " + buffID);
                _buffStateIndices.Remove(buffID);
                _buffStates.Remove(buffID);
                return false;
            }
            BuffState buffState = new BuffState(buffID, buffData.Duration, bullet);
            _buffStates[buffID] = buffState;
            buffState.OnEnterState(_actor);
            return true;
        }

        public void ClearBuffStateByPurify(int purify)
        {
            int size = _buffStateIndices.Count;
            for (int i = 0; i < size; i++)
            {
                BuffState buffState = _buffStates[_buffStateIndices[i]];
                if (buffState.BuffsAttributes.Purify == purify)
                {
                    buffState.OnLeaveState(_actor);
                    _buffStates.Remove(_buffStateIndices[i]);
                    // Stepping i back and shrinking size keeps the loop on the element that moved
                    // into the removed slot.
                    _buffStateIndices.RemoveAt(i--);
                    size--;
                }
            }
        }

        /// <summary>
        /// BUFF状態銷??
        /// </summary>
        /// <returns></returns>
        public void ClearBuffState(int buffID)
        {
            BuffState state;
            if (_buffStates.TryGetValue(buffID, out state))
            {
                state.OnLeaveState(_actor);
                _buffStates.Remove(buffID);
            }
            // The index entry is removed even when the dictionary held no state for the ID.
            _buffStateIndices.Remove(buffID);
        }

        /// <summary>
        /// BUFF状態銷??
        /// </summary>
        /// <returns></returns>
        public void ClearAllBuffState()
        {
            int size = _buffStateIndices.Count;
            for (int i = 0; i < size; i++)
            {
                _buffStates[_buffStateIndices[i]].OnLeaveState(_actor);
            }
            _buffStates.Clear();
            _buffStateIndices.Clear();
        }

        public bool SetMotionState(MotionIDType motionID, float duration)
        {
            if (_timerStateIndices.Contains(TimerState.STATE_TYPE.Motion))
            {//動作状態中
                // A motion with an equal or higher ID leaves the current one first; a lower ID
                // replaces it without OnLeaveState.
                if (motionID >= _motionState.MotionID)
                {//動作??유굶
                    _motionState.OnLeaveState(_actor);
                }
            }
            else
            {
                _timerStateIndices.Add(TimerState.STATE_TYPE.Motion);
            }
            // The MotionID setter already plays the motion through OnEnterState before Duration is
            // set; the explicit call below plays it again with the new Duration.
            _motionState.MotionID = motionID;
            _motionState.Duration = duration;
            _motionState.OnEnterState(_actor);
            return true;
        }

        public void ClearMotionState()
        {
            if (_timerStateIndices.Contains(TimerState.STATE_TYPE.Motion))
            {//動作状態中
                _motionState.OnLeaveState(_actor);
                _timerStateIndices.Remove(TimerState.STATE_TYPE.Motion);
            }
        }

        /// <summary>
        /// Restarts waiting when it is already active; always returns true.
        /// </summary>
        public bool SetWaitingState(float duration, bool lockMove, bool lockRot)
        {
            if (_timerStateIndices.Contains(TimerState.STATE_TYPE.Waiting))
            {//移動状態中
                _timerStates[TimerState.STATE_TYPE.Waiting].OnLeaveState(_actor);
            }
            else
            {
                _timerStateIndices.Add(TimerState.STATE_TYPE.Waiting);
            }
            _waitingState.Duration = duration;
            _waitingState.LockMove = lockMove;
            _waitingState.LockRot = lockRot;
            _waitingState.OnEnterState(_actor);
            return true;
        }

        public bool SetDeathState(float duration, bool revive)
        {
            // ClearAllStates empties the timer list, so the check below always passes and death is
            // always entered afresh.
            ClearAllStates();//??槐準???

            _deathState.Duration = duration;
            _deathState.ReviveWhenLeave = revive;
            if (!_timerStateIndices.Contains(TimerState.STATE_TYPE.Death))
            {
                _timerStateIndices.Add(TimerState.STATE_TYPE.Death);
                _deathState.OnEnterState(_actor);
            }
            return true;
        }

        /// <summary>
        /// Refuses to start a move while one is active and returns false; otherwise returns true.
        /// </summary>
        public bool SetMoveState(MoveState.MoveType type, float distance, float duration, bool isCloseCollider = true)
        {
            if (_timerStateIndices.Contains(TimerState.STATE_TYPE.Move))
            {//移動状態中
                return false;
            }
            _moveState.Duration = duration;
            _moveState.Distance = distance;
            _moveState.IsCloseCollider = isCloseCollider;
            _moveState.Type = type;
            _timerStateIndices.Add(TimerState.STATE_TYPE.Move);
            _moveState.OnEnterState(_actor);
            return true;
        }

        /// <summary>
        /// ???재??獲燲창禮?
        /// </summary>
        /// <param name="stateID"></param>
        /// <param name="timerState"></param>
        /// <returns></returns>
        public bool GetTimerState(TimerState.STATE_TYPE stateID, out TimerState timerState)
        {
            // Returns false and null for an inactive state even though its instance still exists
            // in _timerStates.
            timerState = null;
            if (!_timerStateIndices.Contains(stateID))
            {//動作状態아寧
                return false;
            }
            return _timerStates.TryGetValue(stateID, out timerState);
        }

        /// <summary>
        /// No duplicate check: the same instance added twice is entered twice and updated twice per
        /// frame.
        /// </summary>
        public bool AddEffectState(EffectState state)
        {
            _effectStates.Add(state);
            state.OnEnterState(_actor);
            return true;
        }

        public void ClearAllEffectState()
        {
            foreach (var effectState in _effectStates)
            {
                effectState.OnLeaveState(_actor);
            }
            _effectStates.Clear();
        }

        public void Update()
        {
            // EndTime is compared with Unity's game time in seconds, and states advance by the
            // frame's deltaTime.
            float currTime = UnityEngine.Time.time;
            float delta = UnityEngine.Time.deltaTime;
            //更新BUFF???
            int size = _buffStateIndices.Count;
            for (int i = 0; i < size && i >= 0 && size >= 0; i++)
            {
                int buffID = _buffStateIndices[i];
                BuffState state = _buffStates[buffID];
                // Buffs are updated before the expiry check, so a buff still gets an update on the
                // frame it ends.
                state.OnUpdateState(_actor, delta);
                if (state.EndTime <= currTime)
                {
                    state.OnLeaveState(_actor);
                    _buffStates.Remove(buffID);
                    // Removal is skipped if the list has already shrunk below i.
                    if (i < _buffStateIndices.Count)
                    {
                        _buffStateIndices.RemoveAt(i--);
                        size--;
                    }
                }
            }
            //单??状态
            size = _timerStateIndices.Count;
            for (int i = 0; i < size && i >= 0 && size >= 0; i++)
            {
                TimerState.STATE_TYPE stateID = _timerStateIndices[i];
                TimerState state = _timerStates[stateID];
                // Looping states never expire here; expired ones are left without a final update,
                // unlike buffs.
                if (!state.IsLoop && state.EndTime <= currTime)
                {
                    //循??或状態端了
                    state.OnLeaveState(_actor);
                    if (i < _timerStateIndices.Count)
                    {
                        _timerStateIndices.RemoveAt(i--);
                        size--;
                    }
                }
                else
                {
                    state.OnUpdateState(_actor, delta);
                }
            }
            //效果状態
            size = _effectStates.Count;
            for (int i = 0; i < size && i >= 0 && size >= 0; i++)
            {
                // Effects follow the same rule as timer states: expired ones are left and removed,
                // the rest are updated.
                if (_effectStates[i].EndTime <= currTime)
                {
                    _effectStates[i].OnLeaveState(_actor);
                    if (i < _effectStates.Count)
                    {
                        _effectStates.RemoveAt(i--);
                        size--;
                    }
                }
                else
                {
                    _effectStates[i].OnUpdateState(_actor, delta);
                }
            }

        }
    }
}
