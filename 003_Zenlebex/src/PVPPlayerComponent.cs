/*
 * Client view of a PVP player. Assigning PVPPlayer binds the actor, spawns the player's pooled
 * model, sets the HP bar's enemy flag and then clears the target. OnHurt shows floating heal or
 * damage numbers and hit effects, and despawning returns the unit to the Unit pool.
 */
using Zenlebex.Framework;
using Zenlebex.Sqs.Common.Class;
using UnityEngine;

public class PVPPlayerComponent : CharacterComponent
{
    private ClientPVPPlayer _pvpPlayer;

    public ClientPVPPlayer PVPPlayer
    {
        get { return _pvpPlayer; }
        // A non-null player runs Init first, and only afterwards is Target cleared.
        set
        {
            if (_pvpPlayer != null)
            {
             
            }
            _pvpPlayer = value;
            Actor = _pvpPlayer;
            if (_pvpPlayer != null) 
            {
                Init();
                
                //stop target when init end
                _pvpPlayer.Target = null;
            }
        }
    }

    public override void OnDespawn()
    {
        ResourceManager.Despawn(PoolType.Unit, GameObject);
    }

    /// <summary>
    /// Clears the flash material, resets the root transform and returns the render model to the
    /// Unit pool.
    /// </summary>
    void OnDespawned()
    {
        OnHitFlashEffect.ClearMaterial();

        Transform.position = Vector3.zero;
        Transform.rotation = Quaternion.identity;

        ResourceManager.Despawn(PoolType.Unit, _renderObj);
    }

    /// <summary>
    /// Requires _pvpPlayer to be set. The model path is CharacterPrefabDir plus the attribute's
    /// Model, and an optional Prefab_Effect is started on the spawned model.
    /// </summary>
    public void Init()
    {
        Actor = _pvpPlayer;
        _renderObj = ResourceManager.Spawn(PoolType.Unit, CharacterPrefabDir + _pvpPlayer.CharacterAttribute.Model);

        if (!string.IsNullOrEmpty(_pvpPlayer.CharacterAttribute.Prefab_Effect))
        {
            EffectManager.Instance.StartEffect(_renderObj, _pvpPlayer.CharacterAttribute.Prefab_Effect, PoolType.Effect);
        }

        SetRenderObj(_renderObj);
        SetCharHpColor();
    }

    void SetCharHpColor()
    {
        _hpComponent.SetIsEnemy(_pvpPlayer.IsEnemy);
    }

    void Update()
    {
        OnUpdate();
    }

    /// <summary>
    /// Positive values show as healing. Negative values show as damage, styled as enemy or player
    /// damage, with a flash and the character's hit effect. Zero shows no number, while hitEffect
    /// and the HP update run in every case.
    /// </summary>
    public override void OnHurt(int hurtHP, string hitEffect, bool critical)
    {
        if (hurtHP > 0)
        {
            FloatInfoUIController.ShowInfo("+" + hurtHP.ToString(), Actor.CollisionAttribute.CollisionParam3,
                                  Transform.position, FloatInfoUIController.InfoType.HEALING_INFO);
        }
        else if (hurtHP != 0)
        {
            FloatInfoUIController.InfoType type = FloatInfoUIController.InfoType.PLAYERDAMAGE_INFO;
            if (_pvpPlayer.IsEnemy) 
            {
                type = FloatInfoUIController.InfoType.DAMAGE_INFO;
            }

            FloatInfoUIController.ShowInfo(hurtHP.ToString(), Actor.CollisionAttribute.CollisionParam3,
                Transform.position, type);

            if (OnHitFlashEffect != null)
            {
                OnHitFlashEffect.enabled = true;
            }
            EffectManager.Instance.StartEffect(GameObject, Character.HitEffect);
        }


        EffectManager.Instance.StartEffect(GameObject, hitEffect);

        _hpComponent.UpdateHP();
    }

}
