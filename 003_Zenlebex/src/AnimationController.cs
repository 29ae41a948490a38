using System;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// Plays a model's motions on its Animation component; each motion is the clip named after it.
/// A motion the model has no clip for plays nothing and has an empty clip in AnimationMap.
/// </summary>
public class AnimationController : MonoBehaviour
{
    public Dictionary<MotionIDType, AnimationClip> AnimationMap { get; private set; }

    private Animation _animation;

    void Awake()
    {
        _animation = GetComponent<Animation>();
        AnimationMap = new Dictionary<MotionIDType, AnimationClip>();
        foreach (MotionIDType motion in Enum.GetValues(typeof(MotionIDType)))
        {
            AnimationClip clip = _animation != null ? _animation.GetClip(motion.ToString()) : null;
            AnimationMap[motion] = clip != null ? clip : new AnimationClip();
        }
    }

    public void PlayMotion(MotionIDType motion)
    {
        if (_animation != null && _animation.GetClip(motion.ToString()) != null)
        {
            _animation.CrossFade(motion.ToString());
        }
    }

    public float GetMotionLength(MotionIDType motion)
    {
        return AnimationMap[motion].length;
    }
}
