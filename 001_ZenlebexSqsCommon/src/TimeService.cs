/*
 * Keeps one TimeService instance behind static members. Init installs it and runs OnInit, Update
 * forwards each call to OnUpdate, and the static properties read the instance's real-time and
 * game-time fields. The base OnUpdate is empty, so the values stay at zero unless a subclass
 * assigns the protected fields there.
 */
using UnityEngine;


namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// Time service abstract.
    /// </summary>
    public class TimeService
    {
        /// <summary>
        /// Every static member dereferences this. Before Init it is null, and any static access
        /// throws NullReferenceException.
        /// </summary>
        static TimeService _instance;

        protected bool _isInit;

        // Real Time:
        protected float _currentRealTime;
        protected float _realDeltaTime;

        // Game Time:
        protected float _currentGameTime;
        protected float _gameDeltaTime;
        protected float _lastGameUpdateTime;

        protected static TimeService Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Virtual, so a subclass can supply real time itself. The game-time static properties read
        /// the fields directly instead.
        /// </summary>
        protected virtual float GetCurrentRealTime
        {
            get { return _currentRealTime; }
        }

        public static float CurrentRealTime
        {
            get { return Instance.GetCurrentRealTime; }
        }

        protected virtual float GetRealDeltaTime
        {
            get { return _realDeltaTime; }
        }

        public static float RealDeltaTime
        {
            get { return Instance.GetRealDeltaTime; }
        }

        public static float CurrentGameTime
        {
            get { return Instance._currentGameTime; }
        }

        public static float GameDeltaTime
        {
            get { return Instance._gameDeltaTime; }
        }

        public static float LastGameUpdateTime
        {
            get { return Instance._lastGameUpdateTime; }
        }

        /// <summary>
        /// A later Init replaces the instance outright and runs OnInit on the new one.
        /// </summary>
        public static void Init(TimeService instance)
        {
            _instance = instance;
            _instance.OnInit();
        }

        public static void Update()
        {
            Instance.OnUpdate();
        }

        protected virtual void OnInit()
        {
            if (!_isInit)
            {
                _isInit = true;
            }
        }

        protected virtual void OnUpdate()
        {
        }
    }
}
