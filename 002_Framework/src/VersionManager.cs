/*
 * Keeps the version-check result reported through OnReceiveCheckVersion, lets callers ask whether
 * that result allows them to go on, passes scene-change requests to a replaceable static handler,
 * and builds the update-version UI from a Resources prefab placed under the common canvas.
 */
using UnityEngine;
using System;
using Zenlebex.Framework;

public class VersionManager : MonoBehaviour
{
    #region Variable
    private const string _infoObjPath = "Prefabs/UIPrefab/CH/Login/UpdateVersion";

    /// <summary>
    /// Starts at -1, so CanVersionCheckGo stays false until a result arrives; only the value 0 lets
    /// it pass.
    /// </summary>
    private static int _matchVersionState = -1;
    #endregion

    #region Method
    /// <summary>
    /// Starts as an empty delegate, so OnChangeScene can invoke it before any handler is assigned.
    /// </summary>
    public static System.Action ChangeSceneHandler = delegate { };

    public static bool CanVersionCheckGo
    {
        get
        {
            if (_matchVersionState == 0)
            {
                return true;
            }
            return false;
        }
    }

    public static int MatchVersionState
    {
        set
        {
            _matchVersionState = value;
        }
    }

    public static void OnReceiveCheckVersion(int matchVersionState)
    {
        Zenlebex.Framework.Logging.CommonLogger.Debug(string.Format("<color=lime>[OnReceiveCheckVersion] iMatchVersion={0}</color>", matchVersionState));
        _matchVersionState = matchVersionState;
    }

    public static void OnChangeScene()
    {
        ChangeSceneHandler();
    }

    public static GameObject CreatUpdateVersionUI()
    {
        GameObject obj = GameObject.Instantiate(Resources.Load(_infoObjPath)) as GameObject;

        // The `as` cast yields null when the loaded object is not a GameObject, and the caller
        // then gets null back.
        if (obj != null)
        {
            obj.transform.SetParent(Singleton<GameSystem>.Instance.CommonCanvasTransform, false);
            obj.transform.localPosition = Vector3.zero;
        }

        return obj;
    }
    #endregion
}
