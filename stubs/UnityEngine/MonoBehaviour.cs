// Stand-in for Unity's Component, Behaviour and MonoBehaviour (plain, no rendering): Invoke, coroutines, yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool enableCalled;
        internal bool started;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return go.tag == tag;
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return go.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return go.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return go.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return go.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return go.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return go.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            go.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    if (!destroyed)
                    {
                        Engine.RefreshComponent(this);
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && !destroyed && go.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.PendingInvoke { target = this, method = methodName, due = Time.time + time });
        }

        public void CancelInvoke()
        {
            Engine.invokes.RemoveAll(i => i.target == (object)this);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => i.target == (object)this && i.method == methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            // Unity refuses a coroutine only when the GameObject is inactive, and still starts one
            // on a disabled behaviour; it then logs an error and returns null. This stub also
            // refuses a disabled behaviour, because isActiveAndEnabled includes enabled. It writes
            // to the error stream, so Debug's log handlers never see the message. It returns a
            // Coroutine already marked done instead of null.
            if (!isActiveAndEnabled)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because " + name + " is inactive");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var co in coroutines.ToList())
            {
                co.Stop();
            }
        }
    }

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

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    // A running coroutine: a stack of iterators (nested IEnumerator yields) and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int readyFrame;
        internal float readyTime;
        internal bool waitFixed;
        internal object waitOn;

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal bool Ready(bool fixedPhase)
        {
            if (done || waitFixed != fixedPhase || Time.frameCount < readyFrame || Time.time < readyTime)
            {
                return false;
            }
            if (waitOn is Coroutine inner)
            {
                return inner.done;
            }
            if (waitOn is AsyncOperation op)
            {
                return op.isDone;
            }
            return true;
        }

        // Runs the top iterator until it yields something to wait for, or the whole routine ends.
        internal void Step()
        {
            waitOn = null;
            waitFixed = false;
            readyTime = 0f;
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Log(e);
                    more = false;
                    stack.Clear();
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    if (stack.Count > 0)
                    {
                        stack.Pop();
                    }
                    continue;
                }
                var y = top.Current;
                readyFrame = Time.frameCount + 1;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds wait)
                {
                    readyTime = Time.time + wait.seconds;
                }
                else if (y is WaitForFixedUpdate)
                {
                    waitFixed = true;
                }
                else if (y is Coroutine || y is AsyncOperation)
                {
                    waitOn = y;
                    readyFrame = Time.frameCount;
                }
                return;
            }
            Stop();
        }
    }
}
