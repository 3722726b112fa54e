// Replacement for the NGUI tweens (UITweener, TweenPosition; only what the game calls); own code, not NGUI's.
using UnityEngine;

/// <summary>Interpolates each frame from factor 0 to 1 (or back when played in reverse), then raises onFinished.</summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public delegate void OnFinished(UITweener tween);

    public Method method = Method.Linear;
    public float delay;
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public OnFinished onFinished;

    float fFactor;
    float fWait;
    bool bStarted;
    bool bForward = true;

    /// <summary>Applies the eased factor (0 = start, 1 = end) to the target.</summary>
    protected abstract void Sample(float f);

    protected void Update()
    {
        float fDelta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!bStarted)
        {
            bStarted = true;
            fWait = delay;
        }
        if (fWait > 0f)
        {
            fWait -= fDelta;
            if (fWait > 0f)
                return;
            fDelta = -fWait;
        }
        float fStep = duration > 0f ? fDelta / duration : 1f;
        fFactor += bForward ? fStep : -fStep;
        if (bForward ? fFactor < 1f : fFactor > 0f)
        {
            Sample(Apply(fFactor));
            return;
        }
        fFactor = bForward ? 1f : 0f;
        Sample(fFactor);
        enabled = false;
        if (onFinished != null)
            onFinished(this);
    }

    float Apply(float f)
    {
        switch (method)
        {
            case Method.EaseIn: return f * f;
            case Method.EaseOut: return 1f - (1f - f) * (1f - f);
            case Method.EaseInOut: return f * f * (3f - 2f * f);
            default: return f;
        }
    }

    /// <summary>Back to the start of the current direction (sampled at once); the delay starts again.</summary>
    public void Reset()
    {
        bStarted = false;
        fFactor = bForward ? 0f : 1f;
        Sample(fFactor);
    }

    /// <summary>Runs forward (from to to) or in reverse (to to from) from the current factor.</summary>
    public void Play(bool forward)
    {
        bForward = forward;
        enabled = true;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float f)
    {
        transform.localPosition = from + (to - from) * f;
    }
}
