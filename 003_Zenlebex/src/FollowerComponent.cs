/*
 * Wraps a ClientFollower in a pooled character GameObject. Assigning Follower makes it the actor,
 * and for a non-null follower runs Init. Init puts the follower in camp 1, spawns its model from
 * the Follower pool, attaches its optional prefab effect and refreshes the HP bar. The follower's
 * target is cleared afterwards. Update forwards each frame to OnUpdate.
 */
using UnityEngine;
using System;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.AttributeDatas;

public class FollowerComponent : CharacterComponent
{
    private ClientFollower _follower;

    public ClientFollower Follower
    {
        get
        {
            return _follower;
        }
        set
        {
            _follower = value;
            Actor = _follower;

            if (_follower != null)
            {
                // Init runs only for a non-null follower; assigning null just clears Actor.
                Init();

                // The target is cleared after Init so that a reused follower starts with no
                // target.
                _follower.Target = null;
            }
        }
    }

    #region override
    public override void OnDespawn()
    {
        ResourceManager.Despawn(PoolType.Follower, GameObject);
    }
    #endregion

    private void OnDespawned()
    {
        OnHitFlashEffect.ClearMaterial();
        Transform.position = Vector3.zero;
        Transform.rotation = Quaternion.identity;
        ResourceManager.Despawn(PoolType.Follower, _renderObj);
    }


    public void Init()
    {
        _follower.Camp = 1;
        Actor = _follower;

        _renderObj = ResourceManager.Spawn(PoolType.Follower,
            CharacterPrefabDir + _follower.CharacterAttribute.Model);

        // The effect is attached to the render model rather than the root object.
        if (!String.IsNullOrEmpty(_follower.CharacterAttribute.Prefab_Effect))
        {
            Singleton<EffectManager>.Instance.StartEffect(_renderObj, _follower.CharacterAttribute.Prefab_Effect, PoolType.Effect);
        }

        SetRenderObj(_renderObj);

        _hpComponent.OnUpdate();
        _hpComponent.UpdateHP();
        _hpComponent.enable = true;

    }

    private void Update()
    {
        OnUpdate();
    }
}
