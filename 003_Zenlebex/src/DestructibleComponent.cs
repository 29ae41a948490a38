/*
 * Binds a DestructibleObject to a pooled actor GameObject. Assigning DestructibleObj releases the
 * previous render model and its hit and death subscriptions. It then spawns the new object's model
 * from the Mob pool, subscribes OnHit and OnDeath, and starts the Idle motion. On death the local
 * player's stage points grow by the object's Gold and a coin effect plays; when the death state is
 * later left, the actor is removed from the aggro manager. OnDeInit resets the transform and
 * releases the model, and OnDespawn unregisters the object and returns the whole GameObject to the
 * Mob pool.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;
using UnityEngine;

public class DestructibleComponent : BaseActorComponent
{
    private DestructibleObject _desObj;
    private GameObject _renderObj;
    private CapsuleCollider _capsuleCollider;
    private NavMeshObstacle _navMeshObstacle;

    public DestructibleObject DestructibleObj
    {
        get
        {
            return _desObj;
        }
        set
        {
            OnObjectChanged(_desObj, value);
            _desObj = value;
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        _navMeshObstacle = GameObject.GetComponent<NavMeshObstacle>();
        _capsuleCollider = GameObject.GetComponent<CapsuleCollider>();
        // The capsule is also stored in the shared _collider field, so code that works through
        // _collider acts on this capsule.
        _collider = _capsuleCollider;
    }

    private void OnObjectChanged(DestructibleObject oldObject, DestructibleObject newObject)
    {
        // Actor is switched to the new object first, so the old object's handlers are removed
        // through oldObject; Actor is null here when the new object is null.
        Actor = newObject;
        if (oldObject != null)
        {
            ResourceManager.Despawn(PoolType.Mob, _renderObj);
            oldObject.OnHitHandler -= OnHit;
            oldObject.DeathHandler -= OnDeath;
        }
        if (newObject != null)
        {
            // The prefab path is built from the attribute ID; for example, AttributeID 1203 loads
            // "Prefabs/Characters/1203".
            _renderObj = ResourceManager.Spawn(PoolType.Mob, "Prefabs/Characters/" + newObject.AttributeID);
            SetRenderObj(_renderObj);
            Actor.OnHitHandler += OnHit;
            Actor.DeathHandler += OnDeath;
            newObject.ActorStateManager.SetMotionState(MotionIDType.Idle, _animationController.GetMotionLength(MotionIDType.Idle));
        }
    }

    protected override void SetPhysics()
    {
        base.SetPhysics();
        // This copy runs after base.SetPhysics, so the obstacle takes the capsule's size as it
        // stands once the base setup has run.
        _navMeshObstacle.radius = _capsuleCollider.radius;
        _navMeshObstacle.height = _capsuleCollider.height;
    }

    private void Update()
    {
        OnUpdate();
    }

    private void OnHit(BulletCommon bullet)
    {
    }

    private void OnDeath(Actor source, Actor target)
    {
        // The first handler argument is treated as the dying actor, and its death state lasts 1
        // second.
        source.ActorStateManager.SetDeathState(1f, false);
        GameNetwork.LocalPlayer.StagePoint += _desObj.Gold;
        source.ActorStateManager.SetMotionState(MotionIDType.Death, 1.5f); //尼玛，这个死亡的时长竟然被托管到这里来了
        Singleton<EffectManager>.Instance.StartEffect(gameObject, "System_FallCoin");
    }

    protected override void OnLeaveState(BaseState state)
    {
        base.OnLeaveState(state);
        if (state is DeathState)
        {
            // The actor stays in the aggro list until its death state ends, not from the moment of
            // death.
            AggroManager.Instance.RemoveActorInStage(Actor);
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
    }

    protected override void OnDeInit()
    {
        base.OnDeInit();
        Transform.position = Vector3.zero;
        Transform.rotation = Quaternion.identity;
        if (_desObj != null)
        {
            ResourceManager.Despawn(PoolType.Mob, _renderObj);
            Actor.OnHitHandler -= OnHit;
            Actor.DeathHandler -= OnDeath;
            // The field is cleared directly rather than through the setter, so OnObjectChanged
            // does not run again and despawn the render object a second time.
            _desObj = null;
        }
    }

    public override void OnDespawn()
    {
        if (_desObj != null) SpawnManager.RemoveDestructibleObject(_desObj.ID);
        ResourceManager.Despawn(PoolType.Mob, GameObject);
    }
}
