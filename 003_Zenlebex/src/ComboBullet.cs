/*
 * Area effect that hits every living actor inside its trigger once per ComboTime interval, with no
 * angle test. The trigger enter and exit handlers keep the list of actors currently inside.
 * OnUpdate runs the ticks, strips the configured buff from all tracked actors if the bullet fails,
 * and removes the bullet once LifeTime runs out.
 */
using UnityEngine;
using Zenlebex.Sqs.Common.Class;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;

public class ComboBullet : BaseBullet {

	/// <summary>
	/// The things to attack.
	/// </summary>
	private List<Actor> _targetList = new List<Actor>();
	/// <summary>
	/// Actors currently inside the trigger. The enter handler adds to it and the exit handler
	/// removes from it.
	/// </summary>
	private List<Actor> _oldTargetList = new List<Actor>();

	float _comboTime = 0f;
	int _comboCount = 0;

	public ComboBullet()
	{
	}
	
	protected override void Init()
	{
		base.Init ();
		_comboTime = 0f;
		_comboCount = 0;
	}

	public override void SetBulletObj(BulletCommon bulletCommon)
	{
		base.SetBulletObj (bulletCommon);

		// For example, LifeTime 3 and ComboTime 1 give 3 ticks. The cast truncates any fraction.
		_comboCount = (int)(_bulletCommon.BulletAttributes.LifeTime / _bulletCommon.BulletAttributes.ComboTime);

	}

	protected override void OnUpdate () {

		CheckBulletFailed();

		// After failure, tracked actors lose the buff and the list is emptied, so no further ticks
		// hit anyone.
		if (_isBulletFailed)
		{
			int buffId = 0;
			buffId = _bulletCommon.BulletAttributes.BuffID;
			
			for(int i=0;i<_oldTargetList.Count;i++)
			{
				_oldTargetList[i].RemoveBuffID(buffId);		//施法者死亡及時消失BUFF
			}
			
			_oldTargetList.Clear();
		}
		else
		{
			if(_comboTime <= 0 && _comboCount > 0)
			{
				_targetList.Clear();
				// Dead actors are skipped for this tick but stay in _oldTargetList.
				for(int i=0;i<_oldTargetList.Count;i++)
				{
					if(!_oldTargetList[i].IsDead)
						_targetList.Add(_oldTargetList[i]);
				}
				for(int i=0;i<_targetList.Count;i++)
				{
					_targetList[i].OnHit(_bulletCommon);
                    BulletShakeCamera();
				}

				// The overshoot below zero is carried over, so tick spacing stays close to
				// ComboTime even when frame times vary.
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
	/// Raises the despawned event.
	/// </summary>
	void OnDespawned()
	{
		_targetList.Clear();
		_oldTargetList.Clear();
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
			Actor targetActor = bulletComponent.Actor;
			
			if (null != targetActor)
			{
				_oldTargetList.Add(targetActor);

				// An actor that enters strictly between ticks is hit at once, and is hit again at
				// each later tick while it stays inside.
				if(_comboTime > 0 && _comboTime < _bulletCommon.BulletAttributes.ComboTime && _comboCount >= 0)
				{
					targetActor.OnHit(_bulletCommon);

                    BulletShakeCamera();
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
				// List.Remove deletes only the first matching entry.
				_oldTargetList.Remove(targetActor);
			}
		}
	}
}
