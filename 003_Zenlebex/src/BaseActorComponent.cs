using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// Scene side of an actor: the object that carries its collider and model. Setting Actor hooks
/// the actor's motion, state, bullet and despawn handlers to this component.
/// </summary>
public class BaseActorComponent : MonoBehaviour
{
    private Actor _actor;
    private GameObject _gameObject;
    private Transform _transform;

    protected Collider _collider;
    protected AnimationController _animationController;

    public Actor Actor
    {
        get { return _actor; }
        set
        {
            if (_actor != null)
            {
                UnhookActor(_actor);
            }
            _actor = value;
            if (_actor != null)
            {
                HookActor(_actor);
            }
        }
    }

    public GameObject GameObject
    {
        get { return _gameObject; }
    }

    public Transform Transform
    {
        get { return _transform; }
    }

    void Awake()
    {
        OnAwake();
    }

    /// <summary>
    /// The pool sends OnSpawned and OnDespawned; subclasses that handle OnDespawned themselves
    /// skip OnDeInit.
    /// </summary>
    void OnSpawned()
    {
        OnInit();
    }

    void OnDespawned()
    {
        OnDeInit();
    }

    protected virtual void OnAwake()
    {
        _gameObject = gameObject;
        _transform = transform;
        _collider = GetComponent<Collider>();
    }

    protected virtual void OnInit()
    {
    }

    protected virtual void OnDeInit()
    {
    }

    protected virtual void HookActor(Actor actor)
    {
        actor.PlayMotionHandle += PlayMotion;
        actor.StopMotionHandle += StopMotion;
        actor.EnterStateHandle += OnEnterState;
        actor.LeaveStateHandle += OnLeaveState;
        actor.SpawnBulletHandler += SpawnBullet;
        actor.OnDeSpawnHandler += OnDespawn;
    }

    protected virtual void UnhookActor(Actor actor)
    {
        actor.PlayMotionHandle -= PlayMotion;
        actor.StopMotionHandle -= StopMotion;
        actor.EnterStateHandle -= OnEnterState;
        actor.LeaveStateHandle -= OnLeaveState;
        actor.SpawnBulletHandler -= SpawnBullet;
        actor.OnDeSpawnHandler -= OnDespawn;
    }

    /// <summary>
    /// Puts the model under this object and takes its animation controller; a model without one
    /// gets one.
    /// </summary>
    protected virtual void SetRenderObj(GameObject renderObj)
    {
        renderObj.transform.parent = _transform;
        renderObj.transform.localPosition = Vector3.zero;
        renderObj.transform.localRotation = Quaternion.identity;
        _animationController = renderObj.GetComponent<AnimationController>();
        if (_animationController == null)
        {
            _animationController = renderObj.AddComponent<AnimationController>();
        }
        SetPhysics();
    }

    /// <summary>
    /// Sizes the capsule from the actor's collision data: CollisionParam2 is its radius and
    /// CollisionParam3 its height.
    /// </summary>
    protected virtual void SetPhysics()
    {
        CapsuleCollider capsule = _collider as CapsuleCollider;
        if (capsule != null && _actor.CollisionAttribute != null)
        {
            CollisionAttributeData data = _actor.CollisionAttribute;
            capsule.radius = data.CollisionParam2;
            capsule.height = data.CollisionParam3;
            capsule.center = new Vector3(data.CollisionOffsetX, data.CollisionOffsetY, data.CollisionOffsetZ);
        }
    }

    public void PlayMotion(MotionIDType motionID)
    {
        if (_animationController != null)
        {
            _animationController.PlayMotion(motionID);
        }
    }

    protected virtual void StopMotion()
    {
        PlayMotion(MotionIDType.Idle);
    }

    private Actor SpawnBullet(BulletCommon.SpawnParams spawnParams)
    {
        return BulletManager.SpawnBullet(spawnParams, this);
    }

    /// <summary>
    /// Keeps the actor where the object is, then runs its states and behaviour.
    /// </summary>
    protected virtual void OnUpdate()
    {
        if (_actor != null)
        {
            _actor.Position = _transform.position;
            _actor.Rotation = _transform.rotation;
            _actor.OnUpdate(TimeService.GameDeltaTime);
        }
    }

    protected virtual void OnEnterState(BaseState state)
    {
    }

    /// <summary>
    /// An actor other than a player leaves the stage when its death ends.
    /// </summary>
    protected virtual void OnLeaveState(BaseState state)
    {
        if (state is DeathState && !(_actor is Player))
        {
            _actor.DeSpawn();
        }
    }

    public virtual void OnDespawn()
    {
    }
}
