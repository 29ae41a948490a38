using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// 3D character previews of the UI: one model at a time, placed in front of the UI character
/// camera on the "UICharacterTexture" layer; and the guide's focus, which lifts a scene object onto
/// the "FocusObject" layer above the guide mask.
/// </summary>
public static class ModelViewController
{
    /// <summary>
    /// Distance of the model in front of the camera.
    /// </summary>
    private const float ViewDistance = 5f;

    private static List<GameObject> _views = new List<GameObject>();
    private static GameObject _focusedObject;
    private static int _focusedObjectLayer;

    /// <summary>
    /// Null when the character or its model is not found.
    /// </summary>
    public static GameObject CharacterView(uint attributeID, Camera camera)
    {
        CharactersAttributeData data;
        if (!BaseData<uint, CharactersAttributeData>.Data.TryGetValue(attributeID, out data))
        {
            return null;
        }
        return ShowModel(data.Model, camera);
    }

    public static AnimationController Set3DView(string modelName, Camera camera)
    {
        GameObject model = ShowModel(modelName, camera);
        return model == null ? null : model.GetComponent<AnimationController>();
    }

    public static void CloseAll3DView()
    {
        for (int i = 0; i < _views.Count; i++)
        {
            ResourceManager.Despawn(PoolType.Unit, _views[i]);
        }
        _views.Clear();
    }

    public static void FocusGameObject(GameObject target)
    {
        CloseFocusGameObject();
        _focusedObject = target;
        _focusedObjectLayer = target.layer;
        NGUITools.SetLayer(target, LayerMask.NameToLayer("FocusObject"));
    }

    public static void CloseFocusGameObject()
    {
        if (_focusedObject != null)
        {
            NGUITools.SetLayer(_focusedObject, _focusedObjectLayer);
            _focusedObject = null;
        }
    }

    private static GameObject ShowModel(string modelName, Camera camera)
    {
        CloseAll3DView();
        GameObject model = ResourceManager.Spawn(PoolType.Unit, CharacterComponent.CharacterPrefabDir + modelName);
        if (model == null)
        {
            return null;
        }
        // Faces the camera.
        model.transform.position = camera.transform.position + camera.transform.forward * ViewDistance;
        model.transform.rotation = Quaternion.LookRotation(-camera.transform.forward);
        NGUITools.SetLayer(model, LayerMask.NameToLayer("UICharacterTexture"));
        _views.Add(model);
        return model;
    }
}
