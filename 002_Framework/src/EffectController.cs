/*
 * Runs one composite visual effect: it builds an EffectPlayer for each EffectAttribute, subscribes
 * to EffectManager's per-frame update and clear events, and passes elapsed time to every player
 * until the effect stops. One of the Init overloads must run first. Each overload subscribes
 * OnUpdate, and every overload except a pooled one with PoolType.Player also subscribes StopEffect
 * to the clear event. DeInit undoes the subscriptions and tears down the players and any fly
 * object. It is reached through EffectManager.StopEffect, through the fly arrival check, or by
 * calling it directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenlebex.Framework;

[Serializable]
public class EffectController
{
	/// <summary>
	/// These serialized fields describe the effect. Init overloads that take
	/// EffectListAttributeData overwrite them, while Init(parent) and the fly Init use whatever
	/// Attributes already holds.
	/// </summary>
	public string EffectName = string.Empty;
	public float LifeTime;
	public bool Loop;
	public DateTime CreateDate;
	public List<EffectAttribute> Attributes = new List<EffectAttribute>();
	
	/// <summary>
	/// This runtime flag is excluded from XML serialization. Only Init(parent) and the fly Init set
	/// it to true, and DeInit clears it.
	/// </summary>
	[XmlIgnore]
	public bool IsPlaying;
	
	private GameObject _flyTarget;
	private GameObject _flyObject;
	private bool _isFly;
	private float _flyTime;
	
	/// <summary>
	/// Seconds since Init, summed from frame deltas and passed to the players as absolute time.
	/// DeInit resets it to zero.
	/// </summary>
	private float _currentTime;
	private List<EffectPlayer> _effectPlayers = new List<EffectPlayer>();

	private void OnUpdate (float delta)
	{
		_currentTime += delta;

		// Non-looping effects stop by lifetime before the players update. With LifeTime 2 and a
		// delta of 0.5, the fourth update reaches 2.0 and stops the effect. A LifeTime of zero or
		// less stops a non-looping effect on its first update, and looping effects run until
		// something stops them.
		if(LifeTime > 0 && !Loop)
		{
			if(_currentTime >= LifeTime)
			{
				EffectManager.Instance.StopEffect(this);
				return;
			}
		}
		else if(LifeTime <= 0 && !Loop)
		{
			EffectManager.Instance.StopEffect(this);
			return;
		}

		for (int i = 0; i < _effectPlayers.Count; i++) 
		{
			_effectPlayers [i].OnUpdate (_currentTime); 
		}
		
		// A flying effect ends when the target's z minus the fly object's z drops to 0.1 or below,
		// which also covers overshooting. Only the z axis is compared.
		if(_isFly)
		{
			if((_flyTarget.transform.position.z - _flyObject.transform.position.z) <= 0.1f)
			{
				DeInit();
			}
		}
	}

	public void Init (GameObject parent, EffectListAttributeData attributeData)
	{
		this.EffectName = attributeData.EffectName;
		this.LifeTime = attributeData.LifeTime;
		this.Loop = attributeData.Loop;
		// The controller keeps the data's own list reference, not a copy.
		this.Attributes = attributeData.Attributes;
	
		for (int i = 0; i < Attributes.Count; i++) 
		{
			EffectPlayer player = new EffectPlayer();
			player.Init( parent, Attributes[i] );
			_effectPlayers.Add (player); 
		}

		EffectManager.Instance.EffectUpdateEvent += OnUpdate;
		EffectManager.Instance.EffectClearEvent += StopEffect;
	}

	public void Init (GameObject parent, EffectListAttributeData attributeData, int layer)
	{
		this.EffectName = attributeData.EffectName;
		this.LifeTime = attributeData.LifeTime;
		this.Loop = attributeData.Loop;
		this.Attributes = attributeData.Attributes;

		for (int i = 0; i < Attributes.Count; i++) 
		{
			EffectPlayer player = new EffectPlayer();
			player.Init( parent, Attributes[i] );
			_effectPlayers.Add(player);
			player.SetLayer(layer);
		}

		EffectManager.Instance.EffectUpdateEvent += OnUpdate;
		EffectManager.Instance.EffectClearEvent += StopEffect;
	}
	public void Init (GameObject parent, EffectListAttributeData attributeData, PoolType pooltype)
	{
		this.EffectName = attributeData.EffectName;
		this.LifeTime = attributeData.LifeTime;
		this.Loop = attributeData.Loop;
		this.Attributes = attributeData.Attributes;
		
		for (int i = 0; i < Attributes.Count; i++) 
		{
			EffectPlayer player = new EffectPlayer();
			player.PoolType = pooltype;

			player.Init( parent, Attributes[i] );
			_effectPlayers.Add (player);
		}
		
		EffectManager.Instance.EffectUpdateEvent += OnUpdate;
		// Player-pooled effects skip the clear subscription, so ClearAllEffects leaves them
		// running.
		if(pooltype != PoolType.Player)
		{
			EffectManager.Instance.EffectClearEvent += StopEffect;
		}
	}

	/// <summary>
	/// Uses the existing Attributes, such as those from CloneThisController, instead of an entry
	/// from the data table.
	/// </summary>
	public void Init (GameObject parent)
	{
		for (int i = 0; i < Attributes.Count; i++) 
		{
			EffectPlayer player = new EffectPlayer();
			player.Init( parent, Attributes[i] );
			_effectPlayers.Add (player); 
		}

		IsPlaying = true;

		EffectManager.Instance.EffectUpdateEvent += OnUpdate;
		EffectManager.Instance.EffectClearEvent += StopEffect;
	}

	public void Init (GameObject source, GameObject target, bool isFly, float flyTime)
	{
		_flyTarget = target;
		_isFly = isFly;
		_flyTime = flyTime;

		// Only the first attribute's anchor picks the start point, so Attributes needs at least
		// one entry here.
		GameObject anchorObj = FindAnchor (source, Attributes [0].Anchor);
		// FindAnchor can return null, in which case the source's own position is used.
		Vector3 startPosition = anchorObj != null ? anchorObj.transform.position : source.transform.position;
		_flyObject = CreateFlyObject (startPosition, target.transform.position, _flyTime);

		for (int i = 0; i < Attributes.Count; i++) 
		{
			EffectPlayer player = new EffectPlayer();
			// Players are parented to the moving fly object rather than the source, so they travel
			// with it.
			player.Init( _flyObject, Attributes[i] );
			_effectPlayers.Add (player); 
		}

		IsPlaying = true;
		
		EffectManager.Instance.EffectUpdateEvent += OnUpdate;
		EffectManager.Instance.EffectClearEvent += StopEffect;
	}

	public void DeInit ()
	{
		EffectManager.Instance.EffectUpdateEvent -= OnUpdate;
		EffectManager.Instance.EffectClearEvent -= StopEffect;

		_currentTime = 0;

		for (int i = 0; i < _effectPlayers.Count; i++) 
		{
			// Audio is stopped explicitly only for looping effects, before each player is torn
			// down.
			if(Loop)
			{
				_effectPlayers[i].StopAudio();
			}

			_effectPlayers [i].DeInit ();
		}

		_effectPlayers.Clear ();

		IsPlaying = false;

		if(_flyObject != null)
			GameObject.Destroy (_flyObject);
	}

	public void FixAllEffectPosition (Vector3 position)
	{
		for (int i = 0; i < _effectPlayers.Count; i++) 
		{
			_effectPlayers[i].FixPosition(position);
		}
	}

	/// <summary>
	/// Returns an unstarted copy with cloned attributes. Runtime state such as players and fly data
	/// is not carried over, so the copy is started later with Init(parent) or the fly Init.
	/// </summary>
	public EffectController CloneThisController ()
	{
		EffectController controller = new EffectController ();
		controller.EffectName = this.EffectName;
		controller.LifeTime = this.LifeTime;
		controller.Loop = this.Loop;

		foreach(EffectAttribute attribute in this.Attributes)
		{
			controller.Attributes.Add(attribute.Clone());
		}

		return controller;
	}
	
	public void StopEffect ()
	{
		EffectManager.Instance.StopEffect (this);
	}

	/// <summary>
	/// Builds an empty "Fly" object at the start position with a "Root" child, and attaches
	/// EffectPlayerFlyObject to move it on each physics step.
	/// </summary>
	private GameObject CreateFlyObject (Vector3 startPosition, Vector3 targetPosition, float time)
	{
		GameObject flyObject = new GameObject ("Fly");
		GameObject rootObject = new GameObject ("Root");
		
		//Transform set
		flyObject.transform.position = startPosition;
		rootObject.transform.parent = flyObject.transform;
		
		EffectPlayerFlyObject objectComponent = flyObject.AddComponent<EffectPlayerFlyObject> ();
		objectComponent.Init (time, targetPosition);
		
		return flyObject;
	}
	
	/// <summary>
	/// Returns the first transform named anchorName among the root and its active descendants. It
	/// returns null for an empty name, a null root or no match.
	/// </summary>
	private GameObject FindAnchor (GameObject rootObj, string anchorName)
	{
		if (anchorName == string.Empty || rootObj == null)	return null;
		
		Transform[] childTransforms = rootObj.GetComponentsInChildren<Transform> ();
		
		for (int i = 0; i < childTransforms.Length; i++) 
		{
			if(childTransforms[i].name == anchorName)
			{
				return childTransforms[i].gameObject;
			}
		}
		
		return null;
	}
}
