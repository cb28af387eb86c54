// Stand-in for the KBEngine client plugin's event hub (KBEngine.Event): handlers registered by method name,
// "out" events queued and delivered in order on the frame loop, "in" events delivered at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace KBEngine
{
    public static class Event
    {
        private class Pair
        {
            public object obj;
            public string funcname;
            public bool removed;
        }

        private static readonly Dictionary<string, List<Pair>> outs = new Dictionary<string, List<Pair>>();
        private static readonly Dictionary<string, List<Pair>> ins = new Dictionary<string, List<Pair>>();
        private static readonly Queue<KeyValuePair<string, object[]>> fired = new Queue<KeyValuePair<string, object[]>>();

        public static bool registerOut(string eventname, object obj, string funcname)
        {
            return register(outs, eventname, obj, funcname);
        }

        public static bool registerIn(string eventname, object obj, string funcname)
        {
            return register(ins, eventname, obj, funcname);
        }

        public static void deregisterOut(object obj)
        {
            deregister(outs, obj);
        }

        public static void deregisterIn(object obj)
        {
            deregister(ins, obj);
        }

        /// <summary>Queued; delivered in order when processOutEvents runs (once a frame).</summary>
        public static void fireOut(string eventname, params object[] args)
        {
            fired.Enqueue(new KeyValuePair<string, object[]>(eventname, args ?? new object[] { null }));
        }

        /// <summary>Delivered at once to the "in" handlers (the app's own and the game's).</summary>
        public static void fireIn(string eventname, params object[] args)
        {
            // The KBEngine plugin queues in-events for its own processing loop; here the handlers
            // run before fireIn returns.
            deliver(ins, eventname, args ?? new object[] { null });
        }

        /// <summary>
        /// Delivers the events fired out so far, then lets the server's posted answers arrive; events
        /// fired meanwhile wait for the next call.
        /// </summary>
        public static void processOutEvents()
        {
            int count = fired.Count;
            while (count-- > 0 && fired.Count > 0)
            {
                var e = fired.Dequeue();
                deliver(outs, e.Key, e.Value);
            }
            Server.ProcessPosted();
        }

        internal static void clear()
        {
            outs.Clear();
            ins.Clear();
            fired.Clear();
        }

        private static bool register(Dictionary<string, List<Pair>> table, string eventname, object obj, string funcname)
        {
            if (obj == null || findMethods(obj.GetType(), funcname).Count == 0)
            {
                UnityEngine.Debug.LogError("KBEngine.Event: no method " + funcname + " on " + obj + " for event " + eventname);
                return false;
            }
            List<Pair> list;
            if (!table.TryGetValue(eventname, out list))
            {
                table[eventname] = list = new List<Pair>();
            }
            if (list.Exists(p => ReferenceEquals(p.obj, obj) && p.funcname == funcname))
            {
                return false;
            }
            list.Add(new Pair { obj = obj, funcname = funcname });
            return true;
        }

        private static void deregister(Dictionary<string, List<Pair>> table, object obj)
        {
            if (obj == null)
            {
                return;
            }
            foreach (var list in table.Values)
            {
                foreach (var p in list.FindAll(p => ReferenceEquals(p.obj, obj)))
                {
                    p.removed = true;
                    list.Remove(p);
                }
            }
        }

        private static void deliver(Dictionary<string, List<Pair>> table, string eventname, object[] args)
        {
            List<Pair> list;
            if (!table.TryGetValue(eventname, out list))
            {
                return;
            }
            foreach (var p in list.ToArray())
            {
                if (p.removed)
                {
                    continue;
                }
                var unityObj = p.obj as UnityEngine.Object;
                if (p.obj is UnityEngine.Object && unityObj == null)
                {
                    p.removed = true;
                    list.Remove(p);
                    continue;
                }
                try
                {
                    object result;
                    if (!invoke(p.obj, p.funcname, args, out result))
                    {
                        UnityEngine.Debug.LogError("KBEngine.Event: " + p.obj.GetType().Name + "." + p.funcname
                            + " takes no " + args.Length + " arguments (event " + eventname + ")");
                    }
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError("KBEngine.Event " + eventname + " -> " + p.obj.GetType().Name + "." + p.funcname + ": " + ex);
                }
            }
        }

        // ---- reflection shared with the server stand-in ----

        internal static List<MethodInfo> findMethods(Type type, string name)
        {
            var found = new List<MethodInfo>();
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsSpecialName && !found.Exists(f => f.GetBaseDefinition() == m.GetBaseDefinition()))
                    {
                        found.Add(m);
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Calls target's method by name (any access) taking args.Length parameters (or more with
        /// defaults), the arguments converted to its parameter types. False when no such method exists;
        /// an exception thrown by the method comes out unwrapped.
        /// </summary>
        internal static bool invoke(object target, string name, object[] args, out object result)
        {
            result = null;
            MethodInfo chosen = null;
            foreach (var m in findMethods(target.GetType(), name))
            {
                var ps = m.GetParameters();
                if (ps.Length < args.Length || (ps.Length > args.Length && !ps[args.Length].IsOptional))
                {
                    continue;
                }
                if (chosen == null || accepts(ps, args))
                {
                    chosen = m;
                    if (accepts(ps, args))
                    {
                        break;
                    }
                }
            }
            if (chosen == null)
            {
                return false;
            }
            var parameters = chosen.GetParameters();
            var call = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                call[i] = i < args.Length ? convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
            }
            try
            {
                result = chosen.Invoke(target, call);
            }
            catch (TargetInvocationException ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
            return true;
        }

        private static bool accepts(ParameterInfo[] ps, object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i]))
                {
                    return false;
                }
            }
            return true;
        }

        internal static object convert(object value, Type type)
        {
            if (type.IsByRef)
            {
                type = type.GetElementType();
            }
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (!(value is IConvertible))
            {
                return value;
            }
            if (target.IsEnum)
            {
                return Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
            }
            if (typeof(IConvertible).IsAssignableFrom(target))
            {
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            return value;
        }
    }
}
