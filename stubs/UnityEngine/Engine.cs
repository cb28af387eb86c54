// Stand-in for Unity's player loop and Time (plain, no rendering): the frame loop a host or a test drives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            deltaTime = time = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Engine
    {
        internal sealed class PendingInvoke
        {
            public MonoBehaviour target;
            public string method;
            public float due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        // Every exception that a message, an Invoke or a coroutine threw (each is also written to the console).
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void Frame(float dt = 1f / 60f)
        {
            Time.frameCount++;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            RunStarts();
            // FixedUpdate and the physics step below run exactly once per frame with the frame's
            // scaled delta, unlike Unity, which runs them zero or more times per frame on a fixed
            // timestep.
            Broadcast("FixedUpdate");
            Guard(() => Assets.UltimateIsometricToolkit.Scripts.physics.IsoPhysics.StandInStep(Time.deltaTime));
            StepCoroutines(true);
            Broadcast("Update");
            RunInvokes();
            StepCoroutines(false);
            Guard(() => DG.Tweening.DOTween.StandInStep(Time.deltaTime));
            Guard(() => KBEngine.Event.processOutEvents());
            Broadcast("LateUpdate");
            RunDestroys();
            SceneManager.ProcessPending();
        }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0f; t < seconds - dt * 0.001f; t += dt)
            {
                Frame(dt);
            }
        }

        public static void Reset()
        {
            foreach (var go in objects.ToList())
            {
                if (!go.destroyed && go.transform.parentTransform == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            invokes.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Errors.Clear();
            Time.Reset();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.DeleteAll();
            DG.Tweening.DOTween.StandInReset();
            Assets.UltimateIsometricToolkit.Scripts.physics.IsoPhysics.StandInReset();
            KBEngine.KBEngineApp.StandInReset();
            Facebook.Unity.FB.StandInReset();
            GooglePlayGames.PlayGamesPlatform.StandInReset();
            Social.StandInReset();
            UnityEngine.Purchasing.Security.CrossPlatformValidator.StandInReset();
            UnityEngine.Advertisements.Advertisement.StandInReset();
        }

        // Sets what a scene would hold: a field (or property) by name, whatever its access, on the target's type or a base type.
        public static void SetField(object target, string fieldName, object value)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var f = type.GetField(fieldName, all);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
                var p = type.GetProperty(fieldName, all);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().FullName, fieldName);
        }

        internal static void Log(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }

        static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Log(e);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.FullName + ":" + name + ":" + parameterCount;
            if (!methods.TryGetValue(key, out var found))
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(all).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
                }
                methods[key] = found;
            }
            return found;
        }

        internal static void Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (Exception e)
            {
                Log(e);
            }
        }

        internal static void Message(Component c, string name)
        {
            var m = FindMethod(c.GetType(), name, 0);
            if (m == null)
            {
                return;
            }
            try
            {
                var result = m.Invoke(c, null);
                if (result is System.Collections.IEnumerator routine && c is MonoBehaviour mb && name == "Start")
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Log(e);
            }
        }

        // Brings a component's Awake/OnEnable/OnDisable in line with its object's activity and its enabled flag.
        internal static void RefreshComponent(Component c)
        {
            if (c.destroyed || c is Transform)
            {
                return;
            }
            if (!c.go.activeInHierarchy)
            {
                if (c.enableCalled)
                {
                    c.enableCalled = false;
                    Message(c, "OnDisable");
                }
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                }
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                Message(c, "Awake");
                if (c.destroyed || !c.go.activeInHierarchy)
                {
                    return;
                }
            }
            bool want = !(c is Behaviour b) || b.enabled;
            if (want && !c.enableCalled)
            {
                c.enableCalled = true;
                Message(c, "OnEnable");
            }
            else if (!want && c.enableCalled)
            {
                c.enableCalled = false;
                Message(c, "OnDisable");
            }
        }

        internal static void Refresh(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                RefreshComponent(c);
            }
            foreach (var child in go.transform.children.ToList())
            {
                Refresh(child.gameObject);
            }
        }

        static List<Component> Running()
        {
            var list = new List<Component>();
            foreach (var go in objects.ToList())
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    list.AddRange(go.components.Where(c => !(c is Transform)));
                }
            }
            return list;
        }

        static bool Enabled(Component c)
        {
            return !c.destroyed && c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        static void RunStarts()
        {
            foreach (var c in Running())
            {
                if (!c.started && c.awoken && Enabled(c))
                {
                    c.started = true;
                    Message(c, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var c in Running())
            {
                if (c.started && Enabled(c))
                {
                    Message(c, message);
                }
            }
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToList())
            {
                if (!invokes.Contains(i))
                {
                    continue;
                }
                if (i.target.destroyed)
                {
                    invokes.Remove(i);
                    continue;
                }
                invokes.Remove(i);
                var m = FindMethod(i.target.GetType(), i.method, 0);
                if (m == null)
                {
                    Console.Error.WriteLine("Trying to Invoke method " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
                    continue;
                }
                Invoke(i.target, m, null);
            }
        }

        static void StepCoroutines(bool fixedPhase)
        {
            coroutines.RemoveAll(c => c.done);
            foreach (var co in coroutines.ToList())
            {
                if (co.Ready(fixedPhase))
                {
                    co.Step();
                }
            }
        }

        static void RunDestroys()
        {
            foreach (var d in destroyQueue.Where(d => d.Value <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (var c in go.components.ToList())
                {
                    EndComponent(c);
                }
                foreach (var child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                go.destroyed = true;
                var p = go.transform.parentTransform;
                if (p != null)
                {
                    p.children.Remove(go.transform);
                }
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    // Destroying a Transform takes its whole object here, unlike Unity, which
                    // refuses and logs an error asking for the GameObject to be destroyed instead.
                    DestroyNow(c.gameObject);
                    return;
                }
                EndComponent(c);
                c.go.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void EndComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c.enableCalled)
            {
                c.enableCalled = false;
                Message(c, "OnDisable");
            }
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
            }
            if (c.awoken)
            {
                Message(c, "OnDestroy");
            }
            c.destroyed = true;
            if (c is MonoBehaviour gone)
            {
                invokes.RemoveAll(i => i.target == (object)gone);
            }
        }

        internal static IEnumerable<Type> RequiredTypes(Type type)
        {
            foreach (var a in type.GetCustomAttributes(true).Where(a => a.GetType().Name.StartsWith("RequireComponent")))
            {
                foreach (var f in a.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.FieldType == typeof(Type) && f.GetValue(a) is Type t)
                    {
                        yield return t;
                    }
                }
            }
        }

        internal static bool CanAdd(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface;
        }
    }
}
