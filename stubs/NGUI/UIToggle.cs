// Stand-in for NGUI's UIToggle: a checked state with radio groups, firing onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    public int group = 0;
    public bool optionCanBeNone = false;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] private bool mIsActive;

    public bool value
    {
        get { return mIsActive; }
        set
        {
            if (group == 0 || value || optionCanBeNone)
            {
                Set(value, true);
            }
        }
    }

    public void Set(bool state, bool notify)
    {
        if (mIsActive == state)
        {
            return;
        }
        if (state && group != 0)
        {
            foreach (UIToggle other in FindObjectsOfType<UIToggle>())
            {
                if (other != this && other.group == group)
                {
                    other.Set(false, notify);
                }
            }
        }
        // Only the flag changes; NGUI's UIToggle also shows or hides its active sprite.
        mIsActive = state;
        if (notify)
        {
            EventDelegate.Execute(onChange);
        }
    }
}
