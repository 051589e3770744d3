// Stand-in for Unity's UnityEvent and UnityAction: runtime listener lists invoked in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only listeners added in code live here: Unity also invokes persistent listeners set in
        /// the Inspector and offers RemoveListener, which this stub lacks.
        /// </summary>
        [NonSerialized] private List<Delegate> listeners = new List<Delegate>();

        private List<Delegate> Listeners => listeners ?? (listeners = new List<Delegate>());

        protected void Add(Delegate call)
        {
            if (call != null)
                Listeners.Add(call);
        }

        protected Delegate[] Snapshot() => Listeners.ToArray();

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void Invoke()
        {
            foreach (Delegate d in Snapshot())
                ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot())
                ((UnityAction<T0>)d)(arg0);
        }
    }
}
