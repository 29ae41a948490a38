/*
 * Timed state base: setting Duration records Time.time as StartTime and StartTime + Duration as
 * EndTime, and entering or leaving calls back into the actor's EnterState and LeaveState.
 * TimerState marks negative durations as looping.
 */
using UnityEngine;

namespace Zenlebex.Sqs.Common.Class
{
    public class BaseState
    {
        private float _duration;
        /// <summary>
        /// 设置状态时长
        /// </summary>
        public virtual float Duration
        {
            get { return _duration; }
            // Every assignment restarts the clock, so changing Duration later moves both StartTime
            // and EndTime.
            set
            {
                _duration = value;
                _startTime = Time.time;
                _endTime = _startTime + _duration;
            }
        }

        private float _startTime;

        public float StartTime
        {
            get { return _startTime; }
        }

        private float _endTime;
        public float EndTime
        {
            get { return _endTime; }
        }

        public BaseState(float duration)
        {
            // This goes through the virtual setter, so a subclass override such as TimerState's
            // runs during construction and sets IsLoop.
            Duration = duration;
        }

        public virtual void OnEnterState(Actor actor)
        {
            actor.EnterState(this);
        }

        public virtual void OnUpdateState(Actor actor, float delta)
        {

        }

        public virtual void OnLeaveState(Actor actor)
        {
            actor.LeaveState(this);
        }
    }

	/// <summary>
	/// 计时状态
	/// </summary>
	public class TimerState : BaseState
	{
		public enum STATE_TYPE{
			Waiting,
			Death,
			Motion,
			Move,
		}

		public STATE_TYPE StateType{ get; protected set; }

		/// <summary>
		/// 设置状态时长
		/// 时长采用负数时，代表无限循环状态
		/// </summary>
		public override float Duration 
		{
			set {
				base.Duration = value;
				// The getter is inherited from BaseState. A looping state's EndTime lies before
				// its StartTime: started at 10 with -1, EndTime is 9.
				IsLoop = value < 0? true : false;
			}
		}
		public bool IsLoop { get; protected set; }

		public TimerState (float duration) : base(duration)
		{
		}

	}
}
