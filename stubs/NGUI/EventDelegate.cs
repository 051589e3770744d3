// Stand-in for NGUI's EventDelegate: a callback kept in lists that are added to, removed from and executed.
using System;
using System.Collections.Generic;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>
    /// An EventDelegate set up in the Inspector by target and method name has no callback in this
    /// stub and does nothing, unlike NGUI, which binds and calls that method.
    /// </summary>
    [NonSerialized] private Callback mCallback;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    private bool isValid
    {
        get { return mCallback != null; }
    }

    private bool Execute()
    {
        if (mCallback == null)
        {
            return false;
        }
        mCallback();
        return true;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return !isValid;
        }
        if (obj is Callback call)
        {
            return mCallback == call;
        }
        if (obj is EventDelegate del)
        {
            return mCallback == del.mCallback;
        }
        return false;
    }

    public override int GetHashCode()
    {
        return mCallback != null ? mCallback.GetHashCode() : 0;
    }

    /// <summary>
    /// No delegate is removed after it runs here; NGUI's Execute also drops one-shot delegates from
    /// the list once they have been called.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        int i = 0;
        while (i < list.Count)
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                del.Execute();
            }
            if (i < list.Count && ReferenceEquals(list[i], del))
            {
                i++;
            }
            else
            {
                int at = list.IndexOf(del);
                if (at >= 0 && ReferenceEquals(list[at], del))
                {
                    i = at + 1;
                }
            }
        }
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null)
        {
            return;
        }
        list.Clear();
        list.Add(del);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        foreach (EventDelegate existing in list)
        {
            if (existing != null && existing.Equals(callback))
            {
                return existing;
            }
        }
        EventDelegate del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }

    public static void Add(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null || del == null)
        {
            return;
        }
        foreach (EventDelegate existing in list)
        {
            if (existing != null && existing.Equals(del))
            {
                return;
            }
        }
        list.Add(del);
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return false;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].Equals(callback))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null || del == null)
        {
            return false;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].Equals(del))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}
