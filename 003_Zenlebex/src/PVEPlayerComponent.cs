/*
 * Client view of one PVE team member. Assigning PVEPlayer rebinds the actor, spawns the player's
 * pooled model through Init and clears its target. OnHurt handles combat feedback (floating
 * numbers, hit flash, effects) and refreshes the HP bar. For non-leaders, MoveTo falls back to
 * random nearby points when the direct path fails, and it toggles a tracing buff by distance to
 * the destination. Despawning returns the unit and its render model to the Unit pool.
 */
using Zenlebex.Framework;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;
using UnityEngine;

public class PVEPlayerComponent : CharacterComponent
{
    private ClientPVEPlayer _pvePlayer;

    public ClientPVEPlayer PVEPlayer
    {
        get { return _pvePlayer; }
        // The old player's OnSetTarget handler is removed before the swap, so a reused component
        // stops reacting to the previous player; Init subscribes again for the new one.
        set
        {
            if (_pvePlayer != null)
            {
                _pvePlayer.OnSetTarget -= OnSetTarget;
            }
            _pvePlayer = value;
            Actor = _pvePlayer;
            if (_pvePlayer != null) 
            {
                Init();

                //stop target when init end
                _pvePlayer.Target = null;
            }
        }
    }
    /// <summary>
    /// Each time the player picks a target, OnDeath is hooked onto that target's DeathHandler;
    /// OnDeath then removes itself from the source it receives.
    /// </summary>
    private void OnSetTarget(Actor source, Actor target)
    {
        target.DeathHandler += this.OnDeath;
    }

    private void OnDeath(Actor source, Actor target)
    {
        source.DeathHandler -= this.OnDeath;
    }

    public override void OnDespawn()
    {
        ResourceManager.Despawn(PoolType.Unit, GameObject);
    }

    /// <summary>
    /// Clears the flash material, puts the root back at the origin with no rotation and returns the
    /// render model to the Unit pool; Init calls this first when a model is still attached.
    /// </summary>
    void OnDespawned()
    {
        OnHitFlashEffect.ClearMaterial();

        Transform.position = Vector3.zero;
        Transform.rotation = Quaternion.identity;

        ResourceManager.Despawn(PoolType.Unit, _renderObj);
    }

    /// <summary>
    /// Requires _pvePlayer to be non-null. The model path is CharacterPrefabDir plus the
    /// attribute's Model, and an optional Prefab_Effect is started on the new model.
    /// </summary>
    public void Init()
    {
        if (_renderObj != null)
            OnDespawned();

        Actor = _pvePlayer;
        _renderObj = ResourceManager.Spawn(PoolType.Unit, CharacterPrefabDir + _pvePlayer.CharacterAttribute.Model);

        if (!string.IsNullOrEmpty(_pvePlayer.CharacterAttribute.Prefab_Effect))
        {
            EffectManager.Instance.StartEffect(_renderObj, _pvePlayer.CharacterAttribute.Prefab_Effect, PoolType.Effect);
        }

        SetRenderObj(_renderObj);
        SetCharHpColor();

        _pvePlayer.OnSetTarget += OnSetTarget;
    }

    protected override void EnableHandler()
    {
        base.EnableHandler();
        _hpComponent.SetFirstBlood(true);
        _hpComponent.UpdateHP();
    }

    public override void OnRevive()
    {
        if (PVEPlayer != null)
        {
            PVEPlayer.Revive();
        }

        base.OnRevive();
    }

    /// <summary>
    /// Tries the exact destination first. If that fails and this player is not the leader, up to 30
    /// random points within PathRange of dest are tried, and the first one that succeeds is used.
    /// The leader gets no retries and returns false.
    /// </summary>
    public override bool MoveTo(Vector3 dest, float stopDistance)
    {
        if (base.MoveTo(dest, stopDistance))
        {
            if (!PVEPlayer.IsLeader)
            {
                ModiSpeed(dest);
            }
            
            return true;
        }
        if (!PVEPlayer.IsLeader)
        {
            Vector3 newDest;
            for (int i = 0; i < 30; ++i)
            {
                newDest = dest + UnityEngine.Random.insideUnitSphere * PVEPlayer.PathRange;

                if (base.MoveTo(newDest, stopDistance))
                {
                    if (!PVEPlayer.IsLeader)
                    {
                        ModiSpeed(newDest);
                    }

                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Closer than 3 units, the tracing state and buff 10000994 are removed; at 3 or more, both are
    /// added. IsTracing guards the change, so distances of 5 and then 4 add the buff only once.
    /// </summary>
    private void ModiSpeed(Vector3 dest)
    {
        var distance = Vector3.Distance(Character.Position, dest);
        if (distance < 3f)
        {
            if (PVEPlayer.IsTracing)
            {
                PVEPlayer.IsTracing = false;
                Character.RemoveBuffID(10000994);
            }

        }
        else
        {
            if (!PVEPlayer.IsTracing)
            {
                PVEPlayer.IsTracing = true; 
                Character.Buff(10000994);
            }
        }
    }

    /// <summary>
    /// Re-enables the collider, per-frame updates and the HP bar, then refreshes HP.
    /// </summary>
    public void Reset()
    {
        if (_collider != null)
            _collider.enabled = true;

        FreezeUpdate = false;
        _hpComponent.enable = true;
        _hpComponent.UpdateHP();
    }

    void SetCharHpColor()
    {
        _hpComponent.SetIsEnemy(_pvePlayer.IsEnemy);
        _hpComponent.SetFirstBlood(true);
        _hpComponent.UpdateHP();
    }

    void Update()
    {
        OnUpdate();
    }

    /// <summary>
    /// Positive hurtHP is shown as healing with a plus sign. Negative hurtHP is damage, styled by
    /// IsEnemy, and adds a hit flash and the character's hit effect. Zero shows no number, but the
    /// passed hitEffect and the HP refresh run in every case.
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
            if (_pvePlayer.IsEnemy) 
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
