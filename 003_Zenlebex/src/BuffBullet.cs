using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;


/// <summary>
/// Applies a buff on the first valid contact, then despawns. It also despawns when its lifetime
/// ends without a hit.
/// </summary>
public class BuffBullet : BaseBullet {

	public BuffBullet()
	{
	}

	protected override void Init()
	{
		base.Init();
	}

	// Update is called once per frame
	protected override void OnUpdate () {
		LifeTime -= TimeService.GameDeltaTime;
		if(LifeTime <= 0)
		{
			collider.enabled = false;
			BulletManager.RemoveBullet(this);
		}
	}



	/// <summary>
	/// Raises the de spawned event.
	/// </summary>
	void OnDespawned()
    {
    }

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="collider">Collider.</param>
	void OnTriggerEnter(Collider collider) 
	{

		if (!IsTarget(collider))
		{
			return;
		}
		
		BaseActorComponent bulletComponent = collider.gameObject.GetComponent<BaseActorComponent>();
		if (null != bulletComponent)
		{
			// Mobs pass IsTarget but get no buff; the bullet is still consumed by them.
			if(bulletComponent is MobComponent)
			{
				return;
			}
			
			Actor targetActor = bulletComponent.Actor;

			if (null != targetActor)
			{
				targetActor.OnHitBuff(_bulletCommon);
			}
		}

		BulletManager.RemoveBullet(this);
    }

	/// <summary>
	/// Raises the trigger exit event.
	/// </summary>
	/// <param name="collider">Collider.</param>
	void OnTriggerExit(Collider collider)
	{

	}
}
