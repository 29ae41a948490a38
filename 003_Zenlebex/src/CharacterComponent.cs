using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// Scene side of a character: moves its object along the navmesh for the character's moves,
/// shows its model, motions, hits and HP bar, and runs the character each frame while not frozen.
/// </summary>
public class CharacterComponent : BaseActorComponent
{
    public const string CharacterPrefabDir = "Prefabs/Characters/";

    public Navigation _navigation;
    protected InGameCharHpHandle _hpComponent;
    protected GameObject _renderObj;
    protected OnHitFlashEffect OnHitFlashEffect;

    /// <summary>
    /// ID of the player credited with killing a mob, reported with its death events.
    /// </summary>
    protected uint _deathAttacker;

    private bool _colliderClosed;
    private Dictionary<EffectState, EffectController> _effects = new Dictionary<EffectState, EffectController>();

    public Character Character
    {
        get { return Actor as Character; }
    }

    /// <summary>
    /// Scale of the model, which also lifts the HP bar.
    /// </summary>
    protected float ModelScale
    {
        get { return _hpComponent.CharScale; }
        set { _hpComponent.CharScale = value; }
    }

    /// <summary>
    /// While set, neither the character nor its object is updated.
    /// </summary>
    public bool FreezeUpdate { get; set; }

    public bool IsActive
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public bool IsNavMeshAgentEnable
    {
        get { return GetComponent<NavMeshAgent>().enabled; }
        set { GetComponent<NavMeshAgent>().enabled = value; }
    }

    public bool IsMoving
    {
        get { return _navigation.IsMoving; }
    }

    /// <summary>
    /// Radius of the object's capsule, which SetPhysics sizes from the collision data.
    /// </summary>
    public float Radius
    {
        get { return ((CapsuleCollider)_collider).radius; }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        _navigation = new Navigation(Transform);
        _navigation.OnMovingChanged += OnMovingChanged;
        _hpComponent = new InGameCharHpHandle(this);
        OnHitFlashEffect = GetComponent<OnHitFlashEffect>();
        if (OnHitFlashEffect == null)
        {
            OnHitFlashEffect = gameObject.AddComponent<OnHitFlashEffect>();
        }
    }

    void OnEnable()
    {
        EnableHandler();
    }

    void OnDisable()
    {
        DisableHandler();
    }

    protected virtual void EnableHandler()
    {
        _hpComponent.enable = true;
    }

    protected virtual void DisableHandler()
    {
        _hpComponent.enable = false;
        StopMoving(true, true);
    }

    /// <summary>A pooled body comes back hittable (a death switched its collider off).</summary>
    protected override void OnInit()
    {
        base.OnInit();
        if (_collider != null)
        {
            _collider.enabled = true;
        }
    }

    protected override void OnDeInit()
    {
        base.OnDeInit();
        _hpComponent.OnDestory();
    }

    protected override void HookActor(Actor actor)
    {
        base.HookActor(actor);
        Character character = actor as Character;
        if (character != null)
        {
            character.OnHurtHandler += OnHurt;
            character.DeathHandler += OnDeath;
            character.ReviveHandler += OnRevive;
            character.MoveHandler += MoveTo;
            character.StopMoveHandler += StopMoving;
            character.FacingTargetHandler += FacingTarget;
        }
        ModelScale = actor.Scale;
        _hpComponent.SetCharacter(character);
    }

    protected override void UnhookActor(Actor actor)
    {
        base.UnhookActor(actor);
        Character character = actor as Character;
        if (character != null)
        {
            character.OnHurtHandler -= OnHurt;
            character.DeathHandler -= OnDeath;
            character.ReviveHandler -= OnRevive;
            character.MoveHandler -= MoveTo;
            character.StopMoveHandler -= StopMoving;
            character.FacingTargetHandler -= FacingTarget;
        }
    }

    protected override void SetRenderObj(GameObject renderObj)
    {
        base.SetRenderObj(renderObj);
        renderObj.transform.localScale = Vector3.one * ModelScale;
    }

    protected override void OnUpdate()
    {
        if (FreezeUpdate || Actor == null)
        {
            return;
        }
        _navigation.Update();
        base.OnUpdate();
        _hpComponent.OnUpdate();
    }

    public virtual bool MoveTo(Vector3 dest, float stopDistance)
    {
        _navigation.Speed = Character.Speed;
        return _navigation.SetDestination(dest, stopDistance);
    }

    public void StopMoving(bool stopMov, bool stopRot)
    {
        _navigation.Stop(stopMov, stopRot);
    }

    private bool FacingTarget(Vector3 target, float blendTime)
    {
        return _navigation.SetFacingTarget(target, blendTime);
    }

    /// <summary>
    /// The model runs while moving and idles when it stops, unless a motion is playing.
    /// </summary>
    private void OnMovingChanged(bool moving)
    {
        if (Actor != null && !Actor.IsMotionPlaying)
        {
            PlayMotion(moving ? MotionIDType.Dash : MotionIDType.Idle);
        }
    }

    protected override void StopMotion()
    {
        PlayMotion(IsMoving ? MotionIDType.Dash : MotionIDType.Idle);
    }

    /// <summary>
    /// A positive value is healing, a negative one damage.
    /// </summary>
    public virtual void OnHurt(int hurtHP, string hitEffect, bool critical)
    {
        if (hurtHP > 0)
        {
            FloatInfoUIController.ShowInfo("+" + hurtHP.ToString(), Actor.CollisionAttribute.CollisionParam3,
                Transform.position, FloatInfoUIController.InfoType.HEALING_INFO);
        }
        else if (hurtHP != 0)
        {
            FloatInfoUIController.ShowInfo(hurtHP.ToString(), Actor.CollisionAttribute.CollisionParam3, Transform.position,
                critical ? FloatInfoUIController.InfoType.CRIDAMAGE_INFO : FloatInfoUIController.InfoType.DAMAGE_INFO);
            OnHitFlashEffect.enabled = true;
            EffectManager.Instance.StartEffect(GameObject, Character.HitEffect);
        }
        EffectManager.Instance.StartEffect(GameObject, hitEffect);
        _hpComponent.UpdateHP();
    }

    /// <summary>
    /// The character lies dead for its death motion. A fallen team hero is reported to the team.
    /// </summary>
    public virtual void OnDeath(Actor source, Actor target)
    {
        _hpComponent.UpdateHP();
        _hpComponent.enable = false;
        float length = _animationController.GetMotionLength(MotionIDType.Death);
        Actor.ActorStateManager.SetDeathState(length, false);
        Actor.ActorStateManager.SetMotionState(MotionIDType.Death, length);
        if (Actor is ClientPVEPlayer)
        {
            GameNetwork.PVETeam.CheckSurvivor(Character);
        }
    }

    public virtual void OnRevive()
    {
        if (_collider != null)
        {
            _collider.enabled = true;
        }
        _hpComponent.enable = true;
        _hpComponent.UpdateHP();
        PlayMotion(MotionIDType.Idle);
    }

    /// <summary>
    /// A move state pushes the object forward (sprint) or back over its distance and time; an
    /// effect state shows its effect on the object.
    /// </summary>
    protected override void OnEnterState(BaseState state)
    {
        base.OnEnterState(state);
        if (state is MoveState)
        {
            MoveState move = (MoveState)state;
            Vector3 dir = move.Type == MoveState.MoveType.Sprint ? Transform.forward : -Transform.forward;
            _navigation.StartMove(dir, move.Distance, move.Distance / move.Duration);
            if (move.IsCloseCollider && _collider != null && _collider.enabled)
            {
                _collider.enabled = false;
                _colliderClosed = true;
            }
        }
        else if (state is EffectState)
        {
            _effects[(EffectState)state] = EffectManager.Instance.StartEffect(GameObject, ((EffectState)state).EffectID);
        }
    }

    /// <summary>
    /// When its death ends, a mob's death is reported, then it leaves the stage and its removal is
    /// reported; a dead player's object is hidden.
    /// </summary>
    protected override void OnLeaveState(BaseState state)
    {
        Mob mob = Actor as Mob;
        bool isBoss = mob != null && mob.IsBoss;
        if (state is DeathState && mob != null)
        {
            EventCenter.InvokeMobDeathEvent(mob.AttributeID, _deathAttacker, isBoss);
        }
        base.OnLeaveState(state);
        if (state is DeathState && mob != null)
        {
            EventCenter.InvokeMobDestroyEvent(mob.AttributeID, _deathAttacker, isBoss);
            _deathAttacker = 0;
        }
        if (state is MoveState)
        {
            _navigation.StopMove();
            if (_colliderClosed)
            {
                _collider.enabled = true;
                _colliderClosed = false;
            }
        }
        else if (state is EffectState)
        {
            EffectState effectState = (EffectState)state;
            EffectController controller;
            if (_effects.TryGetValue(effectState, out controller))
            {
                _effects.Remove(effectState);
                if (effectState.StopEffectWhenLeave)
                {
                    EffectManager.Instance.StopEffect(controller);
                }
            }
        }
        else if (state is DeathState && Actor is Player && Character.IsDead) // not when revived meanwhile
        {
            IsActive = false;
        }
    }
}
