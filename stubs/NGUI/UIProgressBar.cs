// Stand-in for NGUI's UIProgressBar: a 0..1 value, optionally in steps, firing onChange when it changes.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public enum FillDirection
    {
        LeftToRight,
        RightToLeft,
    }

    public int numberOfSteps = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;
    [SerializeField] protected float mValue = 1f;

    public FillDirection fillDirection
    {
        get { return mFill; }
        set { mFill = value; }
    }

    public float value
    {
        get
        {
            if (numberOfSteps > 1)
            {
                return (float)Math.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            }
            return mValue;
        }
        set { Set(value, true); }
    }

    public void Set(float val, bool notify)
    {
        float before = value;
        // Only the number is stored; NGUI's UIProgressBar also redraws its foreground and thumb to
        // match.
        mValue = Mathf.Clamp01(val);
        if (notify && before != value)
        {
            EventDelegate.Execute(onChange);
        }
    }
}
