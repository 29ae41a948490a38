/*
 * SimpleBullet variant that passes through actors and keeps flying. It is removed early only on a
 * target collider that has no BaseActorComponent.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;

public class PierceBullet : SimpleBullet {

	public PierceBullet()
	{
	}

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="collider">Collider.</param>
	void OnTriggerEnter(Collider collider) 
	{

		if (!IsTarget(collider) || IsSpawnerDead)
		{
			return;
		}

		BaseActorComponent bulletComponent = collider.gameObject.GetComponent<BaseActorComponent>();
		
		if (null != bulletComponent)
		{
			Actor targetActor = bulletComponent.Actor;
			// The bullet does not remove itself here, so it can hit several actors along its path
			// until Dist runs out.
			targetActor.OnHit(_bulletCommon);
            BulletShakeCamera();
		}
		else
		{
			// Objects without an actor component stop the bullet.
			BulletManager.RemoveBullet(this);
		}
	}
}
