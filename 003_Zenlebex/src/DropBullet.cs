/*
 * Projectile that flies along its forward axis and ends when its distance budget runs out or its
 * height reaches exactly 0. On ending, it shakes the camera. On a valid trigger contact, it hits
 * the actor, can spawn a follow-up bullet at the contact point, and removes itself.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;

public class DropBullet : BaseBullet {

	public DropBullet()
	{
	}

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	protected override void OnUpdate () {

        _TR.position += _TR.forward * Speed * TimeService.GameDeltaTime;
		// With Dist 1000 and Speed 50, the budget lasts 20 seconds of game time.
		Dist -= Speed * TimeService.GameDeltaTime;
		
		// The height test is an exact comparison with 0.
		if (Dist < 0 || _TR.position.y == 0) {

            BulletShakeCamera();

			BulletManager.RemoveBullet(this);
		}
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
			// The value goes through ToString, so either a string or a number can be stored under
			// the key. uint.Parse throws if the text is not an unsigned integer.
			uint spawnID = uint.Parse(obj.ToString());
			
			BulletCommon.SpawnParams spawnParams = new BulletCommon.SpawnParams();
			spawnParams.BulletID = spawnID;
			spawnParams.Slot = null;
			// The follow-up bullet starts at the hit collider's position, with no rotation.
			spawnParams.InitPostion = collider.transform.position;
			spawnParams.InitRotation = Quaternion.identity;
			spawnParams.OptionalParams = null;
			spawnParams.AttachSpawner = false;
			spawnParams.SkillID = _bulletCommon.SkillID;
			spawnParams.DataSourceID = 0;
			_bulletCommon.SpawnBullet(spawnParams);
		}

		// The bullet is removed on any collider that passes IsTarget, whether or not it carried an
		// actor.
		BulletManager.RemoveBullet(this);
    }
}
