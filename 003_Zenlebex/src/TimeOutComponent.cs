/*
 * Counts game time after SetTimeOut. Once elapsed time reaches the limit, it invokes the
 * registered handlers with this GameObject and then replaces them with a no-op, so each one fires
 * only once.
 */
using System;
using Zenlebex.Sqs.Common;
using UnityEngine;

public class TimeOutComponent : MonoBehaviour
{
    private float _time;
    private Action<GameObject> _OnTimeOutHandler;

    private float _processTime;

    public void RegisterTimeOutHandler(Action<GameObject> callback)
    {
        _OnTimeOutHandler += callback;
    }

    public void SetTimeOut(float time)
    {
        _time = time;
        _processTime = 0f;
    }

    public void RemoveTimeoutComponent()
    {
        Destroy(this);
    }

    void Update()
    {
        if (_processTime >= _time)
        {
            _OnTimeOutHandler(this.gameObject);
            // Earlier callbacks are dropped here, so a new timeout needs RegisterTimeOutHandler
            // again.
            _OnTimeOutHandler = (a => { });
        }
        else
        {
            _processTime += TimeService.GameDeltaTime;
        }
    }
}
