using Zenlebex.Framework;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// Scene side of a bullet: holds its BulletCommon, made once per pooled object, and the component
/// of the actor that fired it.
/// </summary>
public class BulletComponent : BaseActorComponent
{
    public const string BulletPrefabDir = "Prefabs/Bullets/";

    public BulletCommon Bullets { get; private set; }

    public BaseActorComponent SpawnerComp { get; private set; }

    protected override void OnAwake()
    {
        base.OnAwake();
        Bullets = new BulletCommon();
        Actor = Bullets;
    }

    public void SetAttribute(uint bulletID)
    {
        Bullets.SetAttribute(bulletID);
    }

    /// <summary>
    /// A bullet spawned by the stage itself has no spawner.
    /// </summary>
    public void SetSpawner(BaseActorComponent spawnerComp)
    {
        SpawnerComp = spawnerComp;
        Bullets.Spawner = spawnerComp != null ? spawnerComp.Actor : null;
    }

    public override void OnDespawn()
    {
        ResourceManager.Despawn(PoolType.TEMP, GameObject);
    }
}
