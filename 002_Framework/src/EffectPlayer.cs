/*
 * Plays one pooled visual effect with a sound on a target object. Init stores the target and
 * settings and starts the sound at once. OnUpdate is called with elapsed time and spawns the
 * effect once that time reaches DelayTime. It places the effect at the named anchor child, or else
 * at the target, and then applies any layer, parenting and fixed position set earlier. DeInit
 * stops and clears the particles, resets transform and layer, and returns the object to the pool,
 * after which OnUpdate can spawn it again.
 */
using System;


using UnityEngine;

using Zenlebex.Framework;

public class EffectPlayer
{
	private GameObject _efObject=null;
    private GameObject _attachParent;
	private EffectAttribute _Attribute;
    /// <summary>
    /// World position that overrides placement at spawn. Zero means unset, so a fix at the exact
    /// world origin is never applied when spawning.
    /// </summary>
    private Vector3 _fixPosition;
    /// <summary>
    /// Used at spawn only when above zero, so layer 0 keeps the prefab's own layers.
    /// </summary>
    private int _layer;
    public PoolType PoolType = Zenlebex.Framework.PoolType.Effect;

    public EffectPlayer()
    {

    }

	public void Init(GameObject parent, EffectAttribute attribute)
	{
        _attachParent = parent;
        _Attribute = attribute;
        PlayAudio(_Attribute.Audio);
	}

    public void DeInit()
    {
        if (_efObject != null)
        {
            ParticleSystem[] pses = _efObject.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < pses.Length; i++)
            {
                pses[i].time = 0;
                pses[i].Stop();
                pses[i].Clear();
            }

            // Resetting here also clears _fixPosition, so the next spawn does not reuse it.
            FixPosition(Vector3.zero);
            FixRotation(Quaternion.identity);
            ResetObjectLayer(LayerMask.NameToLayer("Default"));
            ResourceManager.Despawn(PoolType, _efObject);
            _efObject = null;
        }
    }

	public void OnUpdate (float currentTime)
	{
        // _efObject stays null when spawning fails, so the spawn and its error log are retried on
        // every call.
        if (_efObject == null && currentTime >= _Attribute.DelayTime)
        {
            CreateEffect(_attachParent);
        }
      
	}

    public void FixPosition(Vector3 position)
    {
        if (_efObject != null)
        {
            _efObject.transform.position = position;
        }
        _fixPosition = position;
    }

    public void FixRotation(Quaternion rotation)
    {
        if (_efObject != null)
        {
            // Sets the local rotation, so on an attached effect it is relative to the parent.
            _efObject.transform.localRotation = rotation;
        }
    }

    public void SetLayer(int layer)
    {
        _layer = layer;
    }

    private void ResetObjectLayer(int layer)
    {
        _efObject.layer = layer;
        Transform[] transForms = _efObject.transform.GetComponentsInChildren<Transform>();
        foreach (Transform tran in transForms)
        {
            tran.gameObject.layer = layer;
        }
    }

    public void RePlay()
    {
    }
   
    private void CreateEffect(GameObject rootObj)
    {
        if (string.IsNullOrEmpty(_Attribute.EFPath) || rootObj == null)
        {
			return ;
		}		

        GameObject anchor = FindAnchor(rootObj, _Attribute.Anchor);
        if (anchor != null)
        {
            _efObject = ResourceManager.Spawn(PoolType, _Attribute.EFPath.Replace("Assets/Resources/ResourcesAB/", string.Empty), null, anchor.transform.position, anchor.transform.rotation);
            if (_efObject == null)
            {
                Debug.LogError("Effect Service can't find Effect with path: " +_Attribute.EFPath);
                return;
            }
            // The offset is turned into the anchor's frame: an offset of (0,0,1) with the anchor
            // yawed 90 degrees adds (1,0,0) to the position.
            _efObject.transform.position +=  anchor.transform.rotation*_Attribute.PositionOffset;
	    }
	    else
	    {
            _efObject = ResourceManager.Spawn(PoolType, _Attribute.EFPath.Replace("Assets/Resources/ResourcesAB/", string.Empty), null, rootObj.transform.position, rootObj.transform.rotation);
            if (_efObject == null)
            {
                Debug.LogError("Effect Service can't find Effect with path: " + _Attribute.EFPath);
                return;
            }
            _efObject.transform.position += rootObj.transform.rotation * _Attribute.PositionOffset;
	    }
        
        if (_layer > 0)
        {
            ResetObjectLayer(_layer);
        }

	    if (_Attribute.IsAttach)
	    {
		    if (anchor == null)
		    {
			    // Assigning the parent after placement keeps the world position already set.
			    _efObject.transform.parent = rootObj.transform;
		    }
		    else
		    {
			    _efObject.transform.parent = anchor.transform;
		    }
	    }

        if (_fixPosition != Vector3.zero)
        {
            _efObject.transform.position = _fixPosition;
        }
    }

	private GameObject FindAnchor(GameObject rootObj, string anchorName)
	{
		// An empty name skips the search and falls back to the target itself. Otherwise the first
		// exact name match wins, and it may be the root itself.
		if (anchorName == string.Empty || rootObj == null)
		{
			return null;
		}

		Transform[] trans = rootObj.GetComponentsInChildren<Transform>();
		for (int i = 0; i < trans.Length; i++)
		{
			if (trans[i].name == anchorName)
			{
				return trans[i].gameObject;
			}
		}

		return null;
	}

	private void PlayAudio(string audio)
	{
        AudioManager.PlaySound(audio);
	}
    public void StopAudio()
    {
        if (!string.IsNullOrEmpty(_Attribute.Audio))
        {
             AudioManager.StopSound(_Attribute.Audio);
        }
    }
}
