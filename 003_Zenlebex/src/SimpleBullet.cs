using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// Flies straight along forward until it has used up Dist, and despawns on its first valid contact.
/// </summary>
public class SimpleBullet : BaseBullet {

	public SimpleBullet()
	{
	}

	// Use this for initialization
	void Start () {
		OnStart();
	}

	// Update is called once per frame
	protected override void OnUpdate () {
		AffixedFly();

		// Example: Speed 50 and Dist 1000 mean the bullet despawns after about 20 seconds of game
		// time.
		Dist -= Speed * TimeService.GameDeltaTime;
		if (Dist < 0) {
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
			targetActor.OnHit(_bulletCommon);
            BulletShakeCamera();
		}

		BulletManager.RemoveBullet(this);
    }
}
