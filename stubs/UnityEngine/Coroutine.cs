// Stand-in for Unity's coroutines: Coroutine handles and the scheduler that resumes them each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal int waitKind;
        internal int resumeFrame;
        internal float resumeTime;
        internal object waitOn;
        internal List<Coroutine> waiters;

        internal Coroutine()
        {
        }
    }

    internal static class CoroutineScheduler
    {
        const int WaitFrame = 0, WaitTime = 1, WaitEndOfFrame = 2, WaitCoroutine = 3, WaitAsync = 4;

        static readonly List<Coroutine> running = new List<Coroutine>();
        static bool inEndOfFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.destroyed || owner.owner == null || !owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.finished)
            {
                if (co.stack.Count == 0)
                {
                    co.finished = true;
                    if (co.waiters != null)
                    {
                        foreach (Coroutine waiter in co.waiters)
                        {
                            if (!waiter.finished && waiter.waitKind == WaitCoroutine && waiter.waitOn == co)
                            {
                                Step(waiter);
                            }
                        }
                    }
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.finished = true;
                    return;
                }
                if (co.finished)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                SetWait(co, y);
                return;
            }
        }

        static void SetWait(Coroutine co, object y)
        {
            co.waitOn = null;
            co.resumeFrame = Time.frameCount + 1;
            if (y is WaitForSeconds ws)
            {
                co.waitKind = WaitTime;
                co.resumeTime = Time.time + ws.seconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                co.waitKind = WaitEndOfFrame;
                co.resumeFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
            }
            else if (y is Coroutine other && !other.finished)
            {
                co.waitKind = WaitCoroutine;
                co.waitOn = other;
                (other.waiters ?? (other.waiters = new List<Coroutine>())).Add(co);
            }
            else if (y is AsyncOperation op && !op.isDone)
            {
                co.waitKind = WaitAsync;
                co.waitOn = op;
            }
            else
            {
                co.waitKind = WaitFrame;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitKind)
            {
                case WaitTime:
                    return Time.frameCount >= co.resumeFrame && Time.time >= co.resumeTime;
                case WaitEndOfFrame:
                    return false;
                case WaitCoroutine:
                    return ((Coroutine)co.waitOn).finished;
                case WaitAsync:
                    return ((AsyncOperation)co.waitOn).isDone;
                default:
                    return Time.frameCount >= co.resumeFrame;
            }
        }

        internal static void RunFrame()
        {
            int count = running.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine co = running[i];
                if (!co.finished && Ready(co))
                {
                    Step(co);
                }
            }
            running.RemoveAll(c => c.finished);
        }

        internal static void RunEndOfFrame()
        {
            inEndOfFrame = true;
            int count = running.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine co = running[i];
                if (!co.finished && co.waitKind == WaitEndOfFrame && co.resumeFrame <= Time.frameCount)
                {
                    Step(co);
                }
            }
            inEndOfFrame = false;
            running.RemoveAll(c => c.finished);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine, Coroutine handle, string methodName)
        {
            foreach (Coroutine co in running)
            {
                if (co.owner == owner && !co.finished
                    && ((routine != null && co.root == routine) || (handle != null && co == handle) || (methodName != null && co.methodName == methodName)))
                {
                    co.finished = true;
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running)
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    co.finished = true;
                }
            }
        }

        internal static void Clear()
        {
            running.Clear();
        }
    }

    internal static class InvokeScheduler
    {
        sealed class Entry
        {
            public MonoBehaviour owner;
            public string methodName;
            public System.Reflection.MethodInfo method;
            public float time;
            public float repeatRate;
            public bool cancelled;
        }

        static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string methodName, float delay, float repeatRate)
        {
            System.Reflection.MethodInfo method = MessageTable.Find(owner.GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            entries.Add(new Entry { owner = owner, methodName = methodName, method = method, time = Time.time + Math.Max(0f, delay), repeatRate = repeatRate });
        }

        internal static void Run()
        {
            int count = entries.Count;
            for (int i = 0; i < count; i++)
            {
                Entry e = entries[i];
                if (e.cancelled || e.owner.destroyed)
                {
                    e.cancelled = true;
                    continue;
                }
                if (Time.time < e.time)
                {
                    continue;
                }
                if (e.repeatRate > 0f)
                {
                    e.time += e.repeatRate;
                }
                else
                {
                    e.cancelled = true;
                }
                StandInEngine.Call(e.owner, e.method, null);
            }
            entries.RemoveAll(x => x.cancelled);
        }

        internal static void Cancel(MonoBehaviour owner, string methodName)
        {
            foreach (Entry e in entries)
            {
                if (ReferenceEquals(e.owner, owner) && (methodName == null || e.methodName == methodName))
                {
                    e.cancelled = true;
                }
            }
        }

        internal static void Clear()
        {
            entries.Clear();
        }
    }
}
