/*
 * Central hub for effects. Its Update broadcasts the frame delta to running EffectControllers
 * through EffectUpdateEvent, ClearAllEffects raises EffectClearEvent so subscribed controllers
 * stop, and the StartEffect methods create or start controllers. Controllers subscribe themselves
 * in Init and unsubscribe in DeInit, so the events follow which effects are running.
 */
using UnityEngine;
using Zenlebex.Framework;

public class EffectManager : Singleton<EffectManager> 
{
	public delegate void EffectUpdate (float delta);
	public event EffectUpdate EffectUpdateEvent;
	public event System.Action EffectClearEvent;
	
	public void Update () 
	{
		if(EffectUpdateEvent != null)
		{
			EffectUpdateEvent( Time.deltaTime );
		}
	}

	public void ClearAllEffects ()
	{
		if ( EffectClearEvent != null ) 
		{
			EffectClearEvent.Invoke();
		}
	}

	/// <summary>
	/// Starts an already prepared controller as a fly effect. It returns null only when no
	/// controller is given.
	/// </summary>
	public EffectController StartEffect (GameObject source, GameObject target, bool isFly, float flyTime, EffectController effectController)
	{
		if(effectController == null)
		{
			return null;
		}
		
		effectController.Init (source, target, isFly, flyTime);
		
		return effectController;
	}

	public EffectController StartEffect (GameObject parent, EffectController effectController)
	{
		if(effectController == null)
		{
			return null;
		}
		
		effectController.Init (parent);
		
		return effectController;
	}

	/// <summary>
	/// Looks up the named definition in the loaded data table. An empty name, a null parent or an
	/// unknown name returns null, and an unknown name also logs a warning.
	/// </summary>
	public EffectController StartEffect(GameObject parent, string EffectContainer)
	{
		if (string.IsNullOrEmpty (EffectContainer) || parent == null)
		{
			return null;
		} 
		
		if (!BaseData<string, EffectListAttributeData>.Data.ContainsKey(EffectContainer))
		{
			Debug.LogWarning("EffectManager::StartEffect cannot found effect " + EffectContainer);
			return null;
		}
		
		EffectController controller = new EffectController ();
		controller.Init (parent, BaseData<string, EffectListAttributeData>.Data [EffectContainer]);
		
		return controller;
	}
	/// <summary>
	/// Does the same lookup as StartEffect, and places every player on the given layer.
	/// </summary>
	public EffectController StartUIEffect(GameObject parent , string EffectContainer , int layer)
	{
		if (string.IsNullOrEmpty (EffectContainer) || parent == null)
		{
			return null;
		} 
		
		if (!BaseData<string, EffectListAttributeData>.Data.ContainsKey(EffectContainer))
		{
			Debug.LogWarning("EffectManager::StartEffect cannot found effect " + EffectContainer);
			return null;
		}
		
		EffectController controller = new EffectController ();
		controller.Init (parent, BaseData<string, EffectListAttributeData>.Data [EffectContainer] , layer);
		
		return controller;
	}
	public EffectController StartEffect (GameObject parent, string EffectContainer, PoolType poolType)
	{
		if (string.IsNullOrEmpty (EffectContainer) || parent == null)
		{
			return null;
		} 
		
		EffectController controller = new EffectController ();
		
		if (!BaseData<string, EffectListAttributeData>.Data.ContainsKey(EffectContainer))
		{
			Debug.LogWarning("EffectManager::StartEffect cannot found effect " + EffectContainer);
			return null;
		}
		
		controller.Init (parent, BaseData<string, EffectListAttributeData>.Data [EffectContainer], poolType);
		
		return controller;
	}

	/// <summary>
	/// Calls DeInit on the controller. The return value is null in every case, so assigning the
	/// result clears the caller's reference.
	/// </summary>
	public EffectController StopEffect (EffectController controller)
	{
		if(controller != null)
		{
			controller.DeInit ();
			controller = null;
		}

		return controller;
	}
}
