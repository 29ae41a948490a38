// Replacement for NGUI: tweens (UITweener and TweenAlpha, TweenPosition, TweenScale, TweenHeight,
// TweenTransform) and UIPlayTween. An enabled tween advances in its Update by the
// engine's Time.deltaTime, after its delay, and runs its onFinished list when a one-way play ends.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of the tweens: a factor from 0 to 1 moved over duration seconds.</summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    /// <summary>Maps the factor to the applied amount; linear when unset.</summary>
    public AnimationCurve animationCurve;
    public float delay;
    public float duration = 1f;
    /// <summary>UIPlayTween plays only the tweens of its group.</summary>
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float mFactor;
    private int mDirection = 1;
    [NonSerialized] private bool mStarted;
    [NonSerialized] private float mStartTime;

    protected virtual void Update()
    {
        float time = Time.time;
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = time + delay;
        }
        if (time < mStartTime) return;

        mFactor += duration > 0f ? mDirection * Time.deltaTime / duration : mDirection * 2f;
        if (style == Style.Loop)
        {
            if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
            else if (mFactor < 0f) mFactor += Mathf.Ceil(-mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mDirection = -1; }
            else if (mFactor < 0f) { mFactor = -mFactor - Mathf.Floor(-mFactor); mDirection = 1; }
        }

        if (style == Style.Once && (mFactor >= 1f && mDirection > 0 || mFactor <= 0f && mDirection < 0))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else Sample(mFactor, false);
    }

    /// <summary>Applies the tween at the factor.</summary>
    private void Sample(float factor, bool isFinished)
    {
        float f = Mathf.Clamp01(factor);
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(f) : f, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>Plays toward the end (forward) or the start, from where the factor is now.</summary>
    public void Play(bool forward)
    {
        mDirection = forward ? 1 : -1;
        enabled = true;
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    /// <summary>Goes back to where the current direction starts, delay included, and applies it.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0 ? 1f : 0f;
        Sample(mFactor, false);
    }

    public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }
    public void RemoveOnFinished(EventDelegate del) { EventDelegate.Remove(onFinished, del); }

    protected static float Lerp(float from, float to, float f) { return from + (to - from) * f; }
    protected static Vector3 Lerp(Vector3 from, Vector3 to, float f) { return from + (to - from) * f; }
}

/// <summary>Tweens the alpha of the widget or panel on its object.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIRect r = GetComponent<UIRect>();
        if (r != null) r.alpha = Lerp(from, to, factor);
    }
}

/// <summary>Tweens the object's local position.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished) { transform.localPosition = Lerp(from, to, factor); }
}

/// <summary>Tweens the object's local scale.</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished) { transform.localScale = Lerp(from, to, factor); }
}

/// <summary>Tweens the height of the widget on its object.</summary>
public class TweenHeight : UITweener
{
    public int from = 100;
    public int to = 100;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.height = Mathf.RoundToInt(Lerp(from, to, factor));
    }
}

/// <summary>Tweens position, rotation and scale from one transform's to another's (from unset: where it started).</summary>
public class TweenTransform : UITweener
{
    public Transform from;
    public Transform to;

    [NonSerialized] private bool mHasStart;
    [NonSerialized] private Vector3 mPos, mScale;
    [NonSerialized] private Quaternion mRot;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (to == null) return;
        if (from == null && !mHasStart)
        {
            mHasStart = true;
            mPos = transform.position;
            mRot = transform.rotation;
            mScale = transform.localScale;
        }
        Vector3 p = from != null ? from.position : mPos;
        Quaternion r = from != null ? from.rotation : mRot;
        Vector3 s = from != null ? from.localScale : mScale;
        transform.position = Lerp(p, to.position, factor);
        transform.rotation = Quaternion.Slerp(r, to.rotation, factor);
        transform.localScale = Lerp(s, to.localScale, factor);
    }
}

/// <summary>Plays the tweens of one group on a target (and its children) and reports when all are done.</summary>
public class UIPlayTween : MonoBehaviour
{
    /// <summary>Object whose tweens play; this object when unset.</summary>
    public GameObject tweenTarget;
    public int tweenGroup;
    public bool includeChildren;
    /// <summary>Rewinds each tween before playing it.</summary>
    public bool resetOnPlay;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    [NonSerialized] private int mActive;

    /// <summary>
    /// Plays the group's tweens forward or back; onFinished runs once all that are on active objects
    /// have ended (at once when there are none). An inactive target plays nothing.
    /// </summary>
    public void Play(bool isForward)
    {
        GameObject go = tweenTarget != null ? tweenTarget : gameObject;
        if (!go.activeInHierarchy) return;
        UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
        mActive = 0;
        foreach (UITweener tw in tweens)
        {
            if (tw.tweenGroup != tweenGroup) continue;
            if (resetOnPlay) { tw.Play(isForward); tw.ResetToBeginning(); }
            tw.Play(isForward);
            if (!tw.gameObject.activeInHierarchy) continue;
            ++mActive;
            EventDelegate.Add(tw.onFinished, OnTweenFinished, true);
        }
        if (mActive == 0) Finish();
    }

    private void OnTweenFinished()
    {
        if (mActive > 0 && --mActive == 0) Finish();
    }

    private void Finish() { EventDelegate.Execute(onFinished); }
}
