/*
 * Damage-over-time zone. It calls OnHit on each actor that enters, tracks that actor, and removes
 * the configured BuffID from the actor when it leaves. The same buff is removed from all tracked
 * actors when the bullet fails and again on despawn. LifeTime expiry goes through DestroyBullet,
 * which sets the failed flag.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;

public class DotBuffEffector : BaseBullet {
	
	private List<Actor> _targetList = new List<Actor>();

	public DotBuffEffector()
	{
	}
	
	// Update is called once per frame
	protected override void OnUpdate () {

		LifeTime -= TimeService.GameDeltaTime;
		// DestroyBullet sets _isBulletFailed, so the block below strips the buff from the tracked
		// actors in this same frame.
		if(LifeTime < 0)
		{
			collider.enabled = false;
			DestroyBullet();
		}

		if(_isBulletFailed)
		{
			int buffId = 0;
			buffId = _bulletCommon.BulletAttributes.BuffID;

			for(int i=0;i<_targetList.Count;i++)
			{
				_targetList[i].RemoveBuffID(buffId);		//施法者死亡及時消失BUFF
			}

			// Clearing the list keeps later frames and OnDespawned from removing the buff a second
			// time.
			_targetList.Clear();
		}
	}

	/// <summary>
	/// Raises the despawned event.
	/// </summary>
	void OnDespawned()
	{

		int buffId = 0;
		buffId = _bulletCommon.BulletAttributes.BuffID;
		int listCount = _targetList.Count;
		for(int i=0;i<listCount;i++)
		{
			_targetList[i].RemoveBuffID(buffId);		//施法者死亡及時消失BUFF
		}
		
		_targetList.Clear();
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
				// OnHit is called once on entry only. The buff applied here is expected to last
				// until the exit handler removes it.
				targetActor.OnHit(_bulletCommon);

				_targetList.Add(targetActor);
			}
		}
    }

	/// <summary>
	/// Raises the trigger exit event.
	/// </summary>
	/// <param name="collider">Collider.</param>
	void OnTriggerExit(Collider collider)
	{
		if (!IsTarget(collider))
		{
			return;
		}
		
		BaseActorComponent bulletComponent = collider.gameObject.GetComponent<BaseActorComponent>();
		if (null != bulletComponent)
		{
			Actor targetActor = bulletComponent.Actor;

			int buffId = _bulletCommon.BulletAttributes.BuffID;
			// The buff is removed as soon as the actor leaves the zone, not when LifeTime ends.
			targetActor.RemoveBuffID(buffId);		//施法者死亡及時消失BUFF

			_targetList.Remove(targetActor);
		}
	}
}
