/*
 * Spawns a projector prefab and attaches it to an object when one is given. It applies the
 * material, orthographic size and local offsets, then despawns the projector when its
 * TimeOutComponent fires. The singleton only keeps the list of live projectors, adding on creation
 * and removing on timeout.
 */
using System.Collections.Generic;
using UnityEngine;

using Zenlebex.Framework;

public class ProjectorManager
{
    private List<GameObject> _projectors = new List<GameObject>();

    private static ProjectorManager _instance = null;
    private static ProjectorManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProjectorManager();
            }

            return _instance;
        }
    }

    public ProjectorManager()
    {

    }

    /// <summary>
    /// The offsets are set as local values, so with an attachObj they are relative to that object.
    /// duration is handed to the new TimeOutComponent.
    /// </summary>
    public static void CreateProjector(GameObject attachObj, string material, float size, float duration, Vector3 positionOffset, Vector3 rotationOffset)
    {
        GameObject projectorObj = ResourceManager.Spawn(BulletComponent.BulletPrefabDir + "BulletProjector");
        if (attachObj != null)
        {
            Utility.Attach(attachObj, projectorObj);
        }

        projectorObj.transform.localPosition = positionOffset;
        projectorObj.transform.localRotation = Quaternion.Euler(rotationOffset);
        Material materialRes = ResourceManager.GetAsset(material, typeof(Material)) as Material;
        Projector projector = projectorObj.GetComponent<Projector>();
        projector.material = materialRes;
        projector.orthographicSize = size;

        TimeOutComponent timeOut = projectorObj.AddComponent<TimeOutComponent>();
        timeOut.SetTimeOut(duration);
        // The timeout goes to the singleton, which takes the object off the list and despawns it.
        timeOut.RegisterTimeOutHandler(Instance.OnProjectorTimeOut);

        Instance._projectors.Add(projectorObj);
    }

    #region private methods
    /// <summary>
    /// Removes the timer that CreateProjector added, because CreateProjector adds a new
    /// TimeOutComponent on every spawn.
    /// </summary>
    private void OnProjectorTimeOut(GameObject obj)
    {
        TimeOutComponent timeOut = obj.GetComponent<TimeOutComponent>();
        if (timeOut != null)
        {
            timeOut.RemoveTimeoutComponent();
        }
        Instance._projectors.Remove(obj);
        ResourceManager.Despawn(obj);
    }
    #endregion
}
