// Stand-in for Unity's UnityEngine.Events: UnityEvent and UnityEvent<T0> calling their listeners in order.
// (The UnityAction delegates are in stubs/UnityEngine/Delegates.cs.)
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate call)
        {
            listeners.Add(call);
        }

        protected void Remove(Delegate call)
        {
            listeners.RemoveAll(d => d.Equals(call));
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        // A copy, so listeners added or removed while invoking take effect from the next call.
        protected Delegate[] Listeners
        {
            get { return listeners.ToArray(); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in Listeners)
            {
                call();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners)
            {
                call(arg0);
            }
        }
    }
}
