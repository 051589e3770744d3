// Stand-in for NGUI's UITweener: a MonoBehaviour that advances a 0..1 factor in Update and fires onFinished.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
        BounceIn,
        BounceOut,
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public AnimationCurve animationCurve;
    public bool ignoreTimeScale = true;
    public float delay = 0f;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float mFactor;
    private int mDirection = 1;
    private bool mStarted;
    private float mDelayLeft;
    private List<EventDelegate> mFinishing;

    protected virtual void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            if (mDelayLeft > 0f)
            {
                return;
            }
            delta = -mDelayLeft;
            mDelayLeft = 0f;
        }
        float speed = duration > 0f ? 1f / duration : 1000f;
        mFactor += speed * mDirection * delta;
        if (style == Style.Loop)
        {
            if (mFactor > 1f || mFactor < 0f)
            {
                mFactor -= (float)Math.Floor(mFactor);
            }
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - (float)Math.Floor(mFactor));
                mDirection = -mDirection;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= (float)Math.Floor(mFactor);
                mDirection = -mDirection;
            }
        }
        if (style == Style.Once && (duration <= 0f || (mDirection > 0 ? mFactor >= 1f : mFactor <= 0f)))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            Finish();
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    protected virtual void OnDisable()
    {
        mStarted = false;
    }

    private void Finish()
    {
        // UITweener.current is not set while these callbacks run, and no eventReceiver message is
        // sent, unlike NGUI's UITweener.
        List<EventDelegate> running = onFinished;
        mFinishing = running;
        onFinished = new List<EventDelegate>();
        EventDelegate.Execute(running);
        foreach (EventDelegate del in running)
        {
            EventDelegate.Add(onFinished, del);
        }
        mFinishing = null;
    }

    public void SetOnFinished(EventDelegate del)
    {
        EventDelegate.Set(onFinished, del);
    }

    public void RemoveOnFinished(EventDelegate del)
    {
        EventDelegate.Remove(onFinished, del);
        EventDelegate.Remove(mFinishing, del);
    }

    private void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn:
                val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
                break;
            case Method.EaseOut:
                val = Mathf.Sin(0.5f * Mathf.PI * val);
                break;
            case Method.EaseInOut:
                val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
                break;
            case Method.BounceIn:
                val = 1f - BounceOut(1f - val);
                break;
            case Method.BounceOut:
                val = BounceOut(val);
                break;
        }
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
    }

    private static float BounceOut(float x)
    {
        const float k = 7.5625f;
        if (x < 1f / 2.75f) return k * x * x;
        if (x < 2f / 2.75f) { x -= 1.5f / 2.75f; return k * x * x + 0.75f; }
        if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return k * x * x + 0.9375f; }
        x -= 2.625f / 2.75f;
        return k * x * x + 0.984375f;
    }

    private void Play(bool forward)
    {
        // Nothing is sampled until the next Update; NGUI's UITweener runs Update at once when it
        // starts playing.
        mDirection = forward ? 1 : -1;
        if (!enabled)
        {
            enabled = true;
            mStarted = false;
        }
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0 ? 1f : 0f;
        Sample(mFactor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
}
