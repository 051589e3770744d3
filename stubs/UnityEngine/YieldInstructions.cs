// Stand-in for Unity's yield instructions: WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float waitUntil = -1f;

        private float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0f)
                {
                    waitUntil = Time.realtimeSinceStartup + waitTime;
                }
                if (Time.realtimeSinceStartup < waitUntil)
                {
                    return true;
                }
                waitUntil = -1f;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool allow = true;

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        /// <summary>
        /// Unlike Unity, where a scene load with this flag false halts at progress 0.9 until it
        /// turns true, Complete here ignores the flag and sets progress 1 and isDone regardless.
        /// </summary>
        public bool allowSceneActivation
        {
            get { return allow; }
            set { allow = value; }
        }

        Action<AsyncOperation> handlers;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            handlers?.Invoke(this);
        }
    }
}
