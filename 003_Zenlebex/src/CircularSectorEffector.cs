/*
 * Sector-shaped area effect that hits the actors inside it once per ComboTime interval. The
 * trigger enter and exit handlers keep a map from each actor inside the trigger to its game
 * object. On each tick, OnUpdate drops dead actors, tests each remaining one with
 * CheckOnTargetRange, which measures the horizontal angle via PlaneAngle, and calls OnHit on those
 * inside the sector. If the bullet fails, it removes the configured buff from every tracked actor
 * and stops tracking them. When LifeTime runs out, the collider is disabled and the bullet is
 * handed to BulletManager.
 */
using UnityEngine;
using Zenlebex.Sqs.Common.Class;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;

public class CircularSectorEffector : BaseBullet {

	/// <summary>
	/// The things in Circle.
	/// </summary>
	private List<Actor> _targetList = new List<Actor>();

	/// <summary>
	/// The things to attack.
	/// </summary>
	private Dictionary<Actor, GameObject> _targetGameObject = new Dictionary<Actor, GameObject>();

	float _comboTime = 0f;
	int _comboCount = 0;
	/// <summary>
	/// SectorAngle in degrees. A value of 360 or more means the whole circle.
	/// </summary>
	int _angle = 360; //劣弧的角度


	public CircularSectorEffector()
	{
	}
	
	protected override void Init()
	{
		base.Init ();
		_comboTime = 0f;
		_comboCount = 0;
		_angle = 360;
		_targetList.Clear ();
		_targetGameObject.Clear ();
	}

	public override void SetBulletObj(BulletCommon bulletCommon)
	{
		base.SetBulletObj (bulletCommon);

		_angle = bulletCommon.BulletAttributes.SectorAngle;
		// The number of ticks is LifeTime divided by ComboTime, truncated. For example, 2 / 0.5
		// gives 4 ticks, and 1.9 / 0.5 = 3.8 gives 3.
		_comboCount = (int)(_bulletCommon.BulletAttributes.LifeTime / _bulletCommon.BulletAttributes.ComboTime);

	}

	protected override void OnUpdate () {

		CheckBulletFailed();

		_targetList.Clear ();
		// The keys are copied into an array so that dead actors can be removed from the dictionary
		// during the loop below.
		Actor[] keys = new Actor[_targetGameObject.Count];
		//extract keys to an array
		_targetGameObject.Keys.CopyTo(keys, 0);

		if(_isBulletFailed)
		{
			int buffId = 0;
			buffId = _bulletCommon.BulletAttributes.BuffID;
			
			for(int i=0;i<keys.Length;i++)
			{
				keys[i].RemoveBuffID(buffId);		//施法者死亡及時消失BUFF
			}

			_targetGameObject.Clear();
		}
		else
		{
	
			// _comboTime starts at 0, so the first tick fires on the first frame.
			if(_comboTime <= 0 && _comboCount > 0)
			{
				_targetList.Clear();
				for(int i=0;i<keys.Length;i++)
				{
					if(!keys[i].IsDead)
					{
						_targetList.Add(keys[i]);
					}
					else
						_targetGameObject.Remove(keys[i]);
				}
				for(int i=0;i<_targetList.Count;i++)
				{
					if(CheckOnTargetRange(_targetGameObject[_targetList[i]]))
					{
						_targetList[i].OnHit(_bulletCommon);
						BulletShakeCamera();
					}
				}
				
				// Adding ComboTime instead of assigning it keeps the overshoot. For example, at
				// -0.01 with ComboTime 0.5, the next tick comes 0.49 seconds later.
				_comboTime += _bulletCommon.BulletAttributes.ComboTime;
				_comboCount -= 1;
			}
		}

		_comboTime -= TimeService.GameDeltaTime;

		LifeTime -= TimeService.GameDeltaTime;
		if(LifeTime <= 0)
		{
			collider.enabled=false;
			BulletManager.RemoveBullet(this);
			return;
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
				_targetGameObject.Add(targetActor, collider.gameObject);

				// An actor that enters between ticks is hit at once, but only if it is inside the
				// sector. It is tracked in every case and is hit again at later ticks.
				if(_comboTime > 0 && _comboTime < _bulletCommon.BulletAttributes.ComboTime && _comboCount >= 0)
				{
					if(CheckOnTargetRange(collider.gameObject))
					{
						targetActor.OnHit(_bulletCommon);
                        BulletShakeCamera();
					}
				}
				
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
			
			if (null != targetActor)
			{
				// Removing an actor that was never added does nothing.
				_targetGameObject.Remove(targetActor);
			}
		}
	}


	/// <summary>
	/// Raises the despawned event.
	/// </summary>
	void OnDespawned()
	{
		_targetList.Clear();
		_targetGameObject.Clear();
	}

	/// <summary>
	/// Only the horizontal XZ plane is compared. Height differences are ignored.
	/// </summary>
	private bool CheckOnTargetRange(GameObject go){
		
		Vector3 dir = base.gameObject.transform.forward;
		
		if(_angle <= 180){   //劣弧
			
			float angle = PlaneAngle(new Vector2(dir.x,dir.z), new Vector2(base.gameObject.transform.position.x,base.gameObject.transform.position.z), new Vector2(go.transform.position.x,go.transform.position.z));
			// Minor arc: the target must lie within half the sector angle of forward. For example,
			// _angle 90 gives a threshold of 45° (0.785 rad).
			if(angle < _angle /2/180f * System.Math.PI)
			{
				return true;
			}
			else
				return false;
				
		}else if(_angle<360)  //优弧
		{
			// The forward is reversed for the major arc, and the blind wedge of (360-_angle)/2 is
			// tested instead of the hit area.
			float angle = PlaneAngle(new Vector2(-dir.x,-dir.z), new Vector2(base.gameObject.transform.position.x,base.gameObject.transform.position.z), new Vector2(go.transform.position.x,go.transform.position.z));
			// For example, with _angle 270, targets within 45° of the reversed forward direction
			// are excluded, and every other direction hits.
			if(angle < (360-_angle) /2f/180f * System.Math.PI)
				return false;
			else
				return true;
		}
		else //360
		{
			
			return true;
		}
	}

	/// <summary>
	/// Returns the angle in radians, in the range [0, π], between direction and the vector from
	/// originPoint to tagetPoint. It takes the arccos of their normalized dot product.
	/// </summary>
	private float PlaneAngle(Vector2 direction, Vector2 originPoint,Vector2 tagetPoint)
	{
		// direction 为向量 （originPoint -> tagetPoint ）时的 n向量
		float x =  tagetPoint.x - originPoint.x;
		float y =  tagetPoint.y - originPoint.y;
		
		//cos = n向量 * 点向量 /（n.magnitude * 点向量.magnitude）
		float cosAngle = Vector2.Dot(direction,new Vector2(x,y))/(direction.magnitude * (new Vector2(x,y)).magnitude);
		
		return (float)System.Math.Acos(cosAngle);
	}
}
