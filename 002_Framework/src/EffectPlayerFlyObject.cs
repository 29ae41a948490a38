/*
 * Once Init has run, moves its object on each physics step along its own forward axis by the
 * distance given at Init.
 */
using UnityEngine;

public class EffectPlayerFlyObject : MonoBehaviour 
{
	private float _time;
	private bool _inited;

	public void Init (float time, Vector3 target)
	{
		_time = time;
		_inited = true;
	}

	void FixedUpdate ()
	{
		if(_inited)
		{
			gameObject.transform.position += (_time * gameObject.transform.forward);
		}
	}
}
