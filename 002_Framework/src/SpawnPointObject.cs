/*
 * Scene component that stands for one SpawnPoint and runs in the editor too. Init stores the point
 * and its owning group. For a nonzero ID of type SpawnPoint or Treasure, it loads a prefab from
 * Resources and parents an instance at the point's position and rotation. OnDrawGizmos draws
 * coloured spheres for the other types and removes any model they hold. OnDestroy drops the point
 * from the group's list unless ClearReference ran first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common.AttributeDatas;

[ExecuteInEditMode]
public class SpawnPointObject : MonoBehaviour
{
    private const string _path = "ResourcesAB/Prefabs/Characters/";
    public SpawnPoint Datas;
    public GameObject ModelObject;

    SpawnPointGroup _group;

    public void Init(SpawnPoint data, SpawnPointGroup group)
    {
        Datas = data;
        _group = group;
        // An ID of 0 spawns no model.
        if (Datas.ID > 0)
        {
            switch (data.Type)
            {
                case SpawnType.SpawnPoint:
                    SpawnModel(data.Type, BaseData<uint, MobsAttributeData>.Data[Datas.ID].Model);
                    break;
                case SpawnType.Treasure:
                    // Treasure always uses this fixed prefab name in the character folder.
                    SpawnModel(data.Type, "99999999");
                    break;
            }
        }
    }

    public void SpawnModel(SpawnType type, string modelID)
    {
        string path = string.Empty;
        // For other types the bare modelID is the path; for example "1001" becomes
        // "ResourcesAB/Prefabs/Characters/1001".
        if (type == SpawnType.SpawnPoint || type == SpawnType.Treasure) path = _path;
        path += modelID;

        // Removing the old model first keeps one model per marker across repeated calls.
        if (ModelObject != null)
        {
            DestroyImmediate(ModelObject);
        }

        // A missing prefab leaves ModelObject null.
        GameObject prefeb = (Resources.Load(path) as GameObject);
        if (prefeb != null)
        {
            ModelObject = Instantiate(prefeb, Datas.Position, Quaternion.Euler(Datas.Rotation)) as GameObject;
            // DontSave keeps the preview model out of the saved scene.
            ModelObject.hideFlags = HideFlags.DontSave;
            ModelObject.transform.parent = this.gameObject.transform;
        }
    }

    public void ClearReference()
    {
        _group = null;
    }

    private void OnDrawGizmos()
    {
        // Other types keep whatever Gizmos color was last set.
        switch (Datas.Type)
        {
            case SpawnType.SpawnPoint:
                Gizmos.color = Color.blue;
                break;
            case SpawnType.GoalPoint:
                Gizmos.color = Color.green;
                break;
            case SpawnType.Interact:
                Gizmos.color = Color.yellow;
                break;
            case SpawnType.FriendStartPoint:
                Gizmos.color = Color.cyan;
                break;
            default:
                break;
        }

        // Treasure, like SpawnPoint, keeps its model and gets no sphere.
        if (Datas.Type != SpawnType.SpawnPoint && Datas.Type != SpawnType.Treasure)
        {
            Gizmos.DrawSphere(transform.position, 0.5f);

            if (ModelObject != null)
            {
                DestroyImmediate(ModelObject);
            }
        }
    }

    private void OnDestroy()
    {
        // Skipped after ClearReference, so tearing down a group leaves its list untouched.
        if (_group != null)
            _group.Data.Remove(Datas);
    }
}
