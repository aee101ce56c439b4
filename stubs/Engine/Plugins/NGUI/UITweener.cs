// Stands in for NGUI 3.x's UITweener and its tweens TweenPosition, TweenScale, TweenRotation, TweenAlpha,
// TweenVolume and TweenOrthoSize: after `delay` the tween steps tweenFactor from 0 to 1 (or back) over
// `duration` with Time.deltaTime in Update, samples animationCurve, and disables itself at the end.
// AnimationOrTween's enums are the project's (src/AnimationOrTween).
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    /// <summary>
    /// A tween's animationCurve is sampled only when one is set; with null the factor is used
    /// unchanged, so motion is linear.
    /// </summary>
    public AnimationCurve animationCurve; // null samples linearly
    public float delay = 0f;
    public float duration = 1f;
    public int tweenGroup = 0;

    [NonSerialized] float mFactor = 0f;
    [NonSerialized] float mDirection = 1f;
    [NonSerialized] bool mStarted = false;
    [NonSerialized] float mDelayLeft = 0f;

    public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

    // Played again (disabled at its end, or its object hidden), a tween waits its delay again.
    void OnDisable() { mStarted = false; }

    protected void Update()
    {
        float delta = Time.deltaTime;
        if (!mStarted) { mStarted = true; mDelayLeft = delay; }
        if (mDelayLeft > 0f) { mDelayLeft -= delta; return; }

        mFactor += (duration > 0f ? delta / duration : 1f) * mDirection;
        bool finished = mDirection > 0f ? mFactor >= 1f : mFactor <= 0f;
        mFactor = Mathf.Clamp01(mFactor);
        Sample(mFactor, finished);
        // NGUI also runs a tween's onFinished callbacks when it ends and can loop or ping-pong.
        // This stub has no callbacks and no styles, so a tween always stops at its end.
        if (finished) enabled = false;
    }

    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        if (animationCurve != null) val = animationCurve.Evaluate(val);
        OnUpdate(val, isFinished);
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }
    public void Play(bool forward) { mDirection = forward ? 1f : -1f; enabled = true; }

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    public virtual void SetStartToCurrentValue() { }
    public virtual void SetEndToCurrentValue() { }
    protected abstract void OnUpdate(float factor, bool isFinished);

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        // NGUI's Begin passes over a found tween whose tweenGroup is not 0 and reuses or adds one
        // in group 0. This stub reuses the first tween of type T whatever its group.
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.duration = duration;
        comp.enabled = true;
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void OnUpdate(float factor, bool isFinished) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void OnUpdate(float factor, bool isFinished) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

public class TweenRotation : UITweener
{
    public Vector3 from, to; // Euler angles
    protected override void OnUpdate(float factor, bool isFinished)
    {
        Vector3 e = Vector3.Lerp(from, to, factor);
        transform.localRotation = Quaternion.Euler(e.x, e.y, e.z);
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;
    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIRect rect = GetComponent<UIRect>();
        if (rect != null) rect.alpha = from + (to - from) * factor;
    }
}

[RequireComponent(typeof(AudioSource))]
public class TweenVolume : UITweener
{
    public float from = 0f, to = 1f;
    public float value
    {
        get { AudioSource a = GetComponent<AudioSource>(); return a != null ? a.volume : 0f; }
        set { AudioSource a = GetComponent<AudioSource>(); if (a != null) a.volume = value; }
    }
    protected override void OnUpdate(float factor, bool isFinished) { value = from + (to - from) * factor; }
}

[RequireComponent(typeof(Camera))]
public class TweenOrthoSize : UITweener
{
    public float from = 1f, to = 1f;
    protected override void OnUpdate(float factor, bool isFinished)
    {
        Camera cam = GetComponent<Camera>();
        if (cam != null) cam.orthographicSize = from + (to - from) * factor;
    }
}
