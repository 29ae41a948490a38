/*
 * Second-based timer that counts up to a target or down to zero and then runs a callback with
 * stored parameters. The constructor subscribes Update to UpdateManager's per-frame event, but the
 * timer stays paused until StartTimer. Update moves the count by one whenever the whole-second
 * value of TimeService.CurrentGameTime changes. When the count hits its limit, the next tick runs
 * the callback and stops the timer. Destroy must be called to unsubscribe; otherwise Update keeps
 * being invoked.
 */
using UnityEngine;
using System;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common;

/// <summary>
/// 方便btnControl使用的
/// </summary>
public class Timer {
    public enum TimerStatus {
        Start,
        Stop,
        Pause

    }

    public enum TimerType {
        Cumulative,
        Reciprocal,
    }




    public TimerStatus Status;


    private object[] _param;
    private Action<object[]> _timeOutAction;
    /// <summary>
    /// Cumulative counts _time up from zero to _targetTime; Reciprocal counts _time down from the
    /// set value to zero.
    /// </summary>
    private TimerType _type;

    private float _time;
    private float _targetTime;
    /// <summary>
    /// The original duration, kept so ResetTimer can restore the count after StopTimer zeroes it.
    /// </summary>
    private float _setTime;
    /// <summary>
    /// Whole game-second of the last step; a step happens only when the current whole second is
    /// greater than this value.
    /// </summary>
    private int _serviceTime;

    public Timer(TimerType type, float time, Action<object[]> timeOutAction = null , params object[] param) {
        Init(type, time, timeOutAction, param);
        UpdateManager.Instance.OnUpdateEvent += Update;
    }

    /// <summary>
    /// 取得目前時間
    /// </summary>
    public float CurrentTime {
        get { return _time; }
    }

    private void Init(TimerType type, float time, Action<object[]> timeOutAction = null , params object[] param) {
        // For Cumulative _time is not touched here, so it keeps whatever value it had; the
        // ResetTimer overload zeroes it first with StopTimer.
        if (type == TimerType.Cumulative) {
            _targetTime = time;
        }
        else {
            _time = time;
        }
        _setTime = time;
        _type = type;
        _timeOutAction = timeOutAction;
        _param = param;
        Status = TimerStatus.Pause;
    }

    /// <summary>
    /// timer status控制，確認有無計時，有則update時間
    /// </summary>
    /// <param name="delta"></param>
    private void Update(float delta) {
        // Frame delta is ignored; progress is tied to game-time seconds, and only one step is
        // taken per frame however many seconds passed.
        if (Status == TimerStatus.Start && _serviceTime < (int)TimeService.CurrentGameTime){
            if (_type == TimerType.Cumulative && _time < _targetTime) {
                _time++;
            }
            else if (_type == TimerType.Reciprocal && _time > 0) {
                _time--;
            }
            else {
                // The limit is checked before a step, so a Reciprocal timer of 3 goes 3, 2, 1, 0
                // and fires its callback on the fourth second tick.
                DeInit();
            }
            _serviceTime = (int)TimeService.CurrentGameTime;
        } 
    }

    private void DeInit() {
        _targetTime = 0;
        _time = 0;
        _serviceTime = 0;
        if (_timeOutAction != null) {
            // The callback runs before StopTimer, so code in the callback that restarts the timer
            // is followed by this stop.
            _timeOutAction(_param);
        }
        StopTimer();
    }

    /// <summary>
    /// 開始計時
    /// </summary>
    public void StartTimer() {
        // Using the current second as the baseline means the first step comes on the next whole
        // second, not at once.
        _serviceTime = (int)TimeService.CurrentGameTime;
        Status = TimerStatus.Start;
    }

    /// <summary>
    /// 暫停計時
    /// </summary>
    public void PauseTimer() {
        Status = TimerStatus.Pause;
    }

    /// <summary>
    /// 結束計時
    /// </summary>
    public void StopTimer() {
        _targetTime = 0;
        _time = 0;
        _serviceTime = 0;
        Status = TimerStatus.Stop;
    }

    public void Destroy() {
        UpdateManager.Instance.OnUpdateEvent -= Update;
        _targetTime = 0;
        _time = 0;
        _serviceTime = 0;
        _param = null;
        if (_timeOutAction != null) {
            _timeOutAction = null;
        }
    }

    public void ResetTimer() {
        // Status is left at Stop, so StartTimer must be called again to resume counting.
        StopTimer();
        if (_type == TimerType.Cumulative) {
            _targetTime = _setTime;
        }
        else {
            _time = _setTime;
        }
    }

    public void ResetTimer(TimerType type, float time, Action<object[]> timeOutAction = null, params object[] param) {
        StopTimer();
        // Init would set Status to Pause, so StartTimer is called straight after to start counting
        // at once.
        Init(type, time, timeOutAction, param);
        StartTimer();
    }




}
