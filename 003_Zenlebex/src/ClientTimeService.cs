/*
 * Client-side TimeService that reads Unity's unscaled clock for real time and Time.time for game
 * time, and estimates server time from the last server reply. GetTimeFromServer subscribes to the
 * server's time response on its first call, queues the caller's callback and sends a request.
 * OnGetServerTime records the server time together with the local real time at arrival, fires the
 * persistent delegate, then runs and clears the queued callbacks.
 */
using System;
using Zenlebex.Sqs.Common;
using UnityEngine;
using Zenlebex.Framework.Logging;

public class ClientTimeService : TimeService
{
  public Action OnServerTimeResetDelegate = () => { };
  private Action _onServerTimeReset = () => { };
  protected bool _isFirst = true;

  protected static float LastUpdateClientTime { get; set; }
  protected static DateTime LastUpdateServerTime { get; set; }
  /// <summary>
  /// Server time is extrapolated from the last reply: if the server replied 12:00:00 when
  /// CurrentRealTime was 100, then at CurrentRealTime 130 this returns 12:00:30.
  /// </summary>
  public static DateTime CurrentServerTime { get { return ClientTimeService.LastUpdateServerTime.AddSeconds(TimeService.CurrentRealTime - ClientTimeService.LastUpdateClientTime); } }

  public ClientTimeService()
  {
  }

  /// <summary>
  /// 從Server取得時間
  /// </summary>
  /// <param name="callBack">回傳</param>
  public static void GetTimeFromServer(Action callBack)
  {
    // When the active TimeService is not a ClientTimeService, nothing is requested and the
    // callback is not queued or run.
    if (TimeService.Instance is ClientTimeService)
    {
      ClientTimeService localTime = TimeService.Instance as ClientTimeService;
      if (localTime._isFirst)
      {
        localTime._isFirst = false;
        Server.Agent.OnGetCurrentTime += new Action<DateTime>(localTime.OnGetServerTime);
      }
      if (callBack != null)
      {
        localTime._onServerTimeReset += callBack;
      }

      Server.Agent.ReqCurrentTime();
    }
  }

  #region Override Mehtod
  protected override float GetCurrentRealTime
  {
    get { return Time.unscaledTime; }
  }

  protected override float GetRealDeltaTime
  {
    get { return Time.unscaledDeltaTime; }
  }

  protected override void OnInit()
  {
    if (!_isInit)
    {
      // GameTime and RealTime are two different time system.
      _currentGameTime = Time.time;

      _isInit = true;
    }

  }

  protected override void OnUpdate()
  {
    // To Reduce overhead.
    _currentGameTime = Time.time;
    _gameDeltaTime = _currentGameTime - _lastGameUpdateTime;
    _lastGameUpdateTime = _currentGameTime;
  }
  #endregion

  protected void OnGetServerTime(DateTime dateTime)
  {
    LastUpdateServerTime = dateTime;
    LastUpdateClientTime = TimeService.CurrentRealTime;
    this.OnServerTimeResetDelegate();
    // The queue is swapped out before it runs, so a callback that asks for the time again waits
    // for the next reply rather than joining this one.
    Action pending = this._onServerTimeReset;
    this._onServerTimeReset = () => { };
    pending();
  }
}
