/*
 * SimpleBullet variant. On its first collider that passes IsTarget, it hits the actor there,
 * shakes the camera, and optionally spawns the bullet named by "SpawnWhenHit" before removing
 * itself.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;

public class ExplodeBullet : SimpleBullet {

	public ExplodeBullet()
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

			
			if (null != targetActor)
			{
				targetActor.OnHit(_bulletCommon);

				BulletShakeCamera();
            }
		}
		
		object obj = null;
		Params.TryGetValue("SpawnWhenHit", out obj);
		if (null != obj)
		{
			// uint.Parse throws if the stored value's text is not an unsigned integer.
			uint spawnID = uint.Parse(obj.ToString());
			
			BulletCommon.SpawnParams spawnParams = new BulletCommon.SpawnParams();
			spawnParams.BulletID = spawnID;
			spawnParams.Slot = null;
			// Position and rotation are left null here, whereas DropBullet passes the collider's
			// position.
			spawnParams.InitPostion = null;
			spawnParams.InitRotation = null;
			spawnParams.OptionalParams = null;
			spawnParams.AttachSpawner = false;
			spawnParams.SkillID = _bulletCommon.SkillID;
			spawnParams.DataSourceID = 0;
			_bulletCommon.SpawnBullet(spawnParams);
		}

		// The bullet is removed even when the collider carried no actor.
		BulletManager.RemoveBullet(this);
    }
}
