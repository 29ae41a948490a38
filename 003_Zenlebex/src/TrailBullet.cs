/*
 * Beam-shaped capsule trigger. Each frame, it shortens its capsule to the first wall ahead and
 * restores the full length when no wall is hit. It calls OnHit on actors as they enter and records
 * every triggered object. On despawn, it runs the exit handler for those objects and restores the
 * capsule height.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using System.Collections.Generic;

public class TrailBullet : BaseBullet
{
	private List<GameObject> m_TriggeredOnbject = new List<GameObject>();
	/// <summary>
	/// SetBulletObj replaces the default of 50 with the collider's height, and OnDespawned sets it
	/// back to 50.
	/// </summary>
	private float m_OriginCapsuleHeight = 50;

	public TrailBullet()
	{
	}

	/// <summary>
	/// Raises the de spawned event.
	/// </summary>
	void OnDespawned()
	{
		// The list is copied because OnTriggerExit removes entries from m_TriggeredOnbject while
		// this loop runs.
		List<GameObject> tempList = new List<GameObject>(m_TriggeredOnbject);

		foreach (GameObject go in tempList)
		{
			// Unity's overloaded null comparison also treats destroyed objects as null, so those
			// entries are dropped instead.
			if (null != go)
			{
				OnTriggerExit(go.collider);
			}
			else
			{
				m_TriggeredOnbject.Remove(go);
			}
		}

		CapsuleCollider capsuleCollider = (CapsuleCollider)gameObject.collider;
		capsuleCollider.height = m_OriginCapsuleHeight;
		// The center's z is set to half the height. For example, a height of 50 gives a center z
		// of 25.
		capsuleCollider.center = new Vector3(capsuleCollider.center.x, capsuleCollider.center.y, capsuleCollider.height / 2);

		m_OriginCapsuleHeight = 50;
	}

	public override void SetBulletObj(BulletCommon bulletCommon)
	{
		base.SetBulletObj(bulletCommon);

        CapsuleCollider capsuleCollider = (CapsuleCollider)gameObject.collider;
        m_OriginCapsuleHeight = capsuleCollider.height;
	}
	
	// Update is called once per frame
	protected override void OnUpdate() 
	{
		LifeTime -= TimeService.GameDeltaTime;
		if (LifeTime < 0)
		{
			collider.enabled = false;
			BulletManager.RemoveBullet(this);
		}

        CapsuleCollider capsuleCollider = (CapsuleCollider)gameObject.collider;

        RaycastHit hit;
        Vector3 top = transform.position;
        Vector3 bottom = transform.position;

        // Because top and bottom are the same point, this is effectively a sphere sweep along
        // forward, limited to the original height and to the OnlyWall mask.
        if (Physics.CapsuleCast(top, bottom, capsuleCollider.radius, transform.forward, out hit, m_OriginCapsuleHeight, (int)Utility.OnlyWall))
        {
            // For example, a wall 12 units ahead gives a height of 12 and a center z of 6.
            capsuleCollider.height = hit.distance;
            capsuleCollider.center = new Vector3(capsuleCollider.center.x, capsuleCollider.center.y, capsuleCollider.height / 2);
        }
        else
        {
            capsuleCollider.height = m_OriginCapsuleHeight;
            capsuleCollider.center = new Vector3(capsuleCollider.center.x, capsuleCollider.center.y, capsuleCollider.height / 2);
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
			}
		}

		// Every collider that passes the filters is recorded, including ones without an actor.
		m_TriggeredOnbject.Add(collider.gameObject);
	}

	/// <summary>
	/// Raises the trigger exit event.
	/// </summary>
	/// <param name="collider">Collider.</param>
	void OnTriggerExit(Collider collider)
	{
		m_TriggeredOnbject.Remove(collider.gameObject);
	}
}
