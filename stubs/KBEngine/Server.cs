// Stand-in for the game's KBEngine server, in-process (no socket; nothing connects to KBEMain.ip). It answers the
// engine's own messages (login, createAccount, reloginBaseapp) and records every baseCall/cellCall; everything
// else the game's server decides is played by the host (example program or test) through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace KBEngine
{
    /// <summary>One message the client sent: an entity's baseCall/cellCall, or an engine message (Kind "engine").</summary>
    public class ServerCall
    {
        public readonly Entity Entity;
        public readonly string Kind;
        public readonly string Method;
        public readonly object[] Args;

        public ServerCall(Entity entity, string kind, string method, object[] args)
        {
            Entity = entity;
            Kind = kind;
            Method = method;
            Args = args;
        }

        public override string ToString()
        {
            string args = string.Join(", ", Args.Select(Format));
            return Kind == "engine" ? Method + "(" + args + ")" : Kind + "Call " + Entity + "." + Method + "(" + args + ")";
        }

        private static string Format(object arg)
        {
            if (arg == null)
            {
                return "null";
            }
            if (arg is string)
            {
                return "\"" + arg + "\"";
            }
            if (arg is byte[])
            {
                return "byte[" + ((byte[])arg).Length + "]";
            }
            if (arg is IList)
            {
                return "[" + string.Join(", ", ((IList)arg).Cast<object>().Select(Format)) + "]";
            }
            return arg.ToString();
        }
    }

    public static class Server
    {
        /// <summary>False: a login/createAccount/relogin can't connect (onConnectionState/onConnectStatus false).</summary>
        public static bool Reachable = true;
        /// <summary>Non-zero: the login is refused with this server error code (onLoginFailed).</summary>
        public static ushort LoginFailCode;
        /// <summary>Non-zero: the gateway login is refused with this code (onLoginBaseappFailed).</summary>
        public static ushort LoginBaseappFailCode;
        /// <summary>The code answered to createAccount (0 accepts).</summary>
        public static ushort CreateAccountCode;
        /// <summary>Non-null: a login whose clientScriptVersion differs gets onScriptVersionNotMatch.</summary>
        public static string ScriptVersion;
        /// <summary>The extra data sent with the login and createAccount answers (KBEngineApp.serverdatas()).</summary>
        public static byte[] ServerDatas = new byte[0];
        /// <summary>The entity class a successful login makes the player.</summary>
        public static string AccountClass = "Account";

        /// <summary>False after Disconnect until the next login: calls sent meanwhile are lost.</summary>
        public static bool Connected { get; private set; } = true;

        /// <summary>Every baseCall and cellCall the client sent, in order.</summary>
        public static readonly List<ServerCall> Calls = new List<ServerCall>();
        /// <summary>Every engine message the client sent (login, createAccount, reloginBaseapp), in order.</summary>
        public static readonly List<ServerCall> Sent = new List<ServerCall>();
        /// <summary>Raised as each call or engine message arrives (before the stand-in's own answer to an engine message).</summary>
        public static event Action<ServerCall> OnCall;

        private static readonly List<Action> posted = new List<Action>();
        private static int nextId = 1;

        /// <summary>
        /// Makes an entity of KBEngine.&lt;className&gt; in the world: its properties stored, set_&lt;name&gt;(old)
        /// called for each, then __init__, then "onEnterWorld" fired out. A player entity becomes app.player().
        /// An id of 0 takes the next free one.
        /// </summary>
        public static Entity Create(string className, Dictionary<string, object> properties = null, bool player = false,
            Vector3? position = null, int id = 0)
        {
            KBEngineApp app = KBEngineApp.app ?? new KBEngineApp("", 0);
            Type type = FindType(className);
            if (type == null)
            {
                throw new ArgumentException("No entity class KBEngine." + className);
            }
            if (id == 0)
            {
                while (app.entities.ContainsKey(nextId))
                {
                    nextId++;
                }
                id = nextId++;
            }
            else if (app.entities.ContainsKey(id))
            {
                throw new ArgumentException("Entity id " + id + " is in use");
            }
            var entity = (Entity)Activator.CreateInstance(type, true);
            entity.id = id;
            entity.className = type.Name;
            entity.position = position ?? Vector3.zero;
            app.entities[id] = entity;
            if (player)
            {
                app.entity_id = id;
            }
            if (properties != null)
            {
                foreach (var pair in properties)
                {
                    entity.defpropertys[pair.Key] = pair.Value;
                }
                foreach (var pair in properties)
                {
                    CallSetter(entity, pair.Key, null);
                }
            }
            try
            {
                entity.__init__();
            }
            catch (Exception ex)
            {
                Debug.LogError(entity + ".__init__: " + ex);
            }
            Event.fireOut("onEnterWorld", entity);
            return entity;
        }

        /// <summary>Stores a property's new value and calls set_&lt;name&gt;(old).</summary>
        public static void SetProperty(Entity entity, string name, object value)
        {
            object old = entity.getDefinedProperty(name);
            entity.defpropertys[name] = value;
            CallSetter(entity, name, old);
        }

        /// <summary>Calls a client method of the entity by name (any access), converting the arguments; returns its result.</summary>
        public static object Call(Entity entity, string method, params object[] args)
        {
            args = args ?? new object[] { null };
            object result = null;
            bool found;
            try
            {
                found = Event.invoke(entity, method, args, out result);
            }
            catch (Exception ex)
            {
                Debug.LogError(entity + "." + method + ": " + ex);
                return null;
            }
            if (!found)
            {
                throw new MissingMethodException(entity.GetType().Name, method);
            }
            return result;
        }

        /// <summary>Takes the entity out of the world: "onLeaveWorld" fired out, onDestroy, removed.</summary>
        public static void Destroy(Entity entity)
        {
            Event.fireOut("onLeaveWorld", entity);
            try
            {
                entity.onDestroy();
            }
            catch (Exception ex)
            {
                Debug.LogError(entity + ".onDestroy: " + ex);
            }
            KBEngineApp app = KBEngineApp.app;
            if (app != null && app.findEntity(entity.id) == entity)
            {
                app.entities.Remove(entity.id);
                if (app.entity_id == entity.id)
                {
                    app.entity_id = 0;
                }
            }
        }

        /// <summary>A position the server sets: stored and "set_position" (the entity) fired out.</summary>
        public static void SetPosition(Entity entity, Vector3 position)
        {
            entity.position = position;
            Event.fireOut("set_position", entity);
        }

        /// <summary>Drops the connection: "onDisconnected" fired out; calls are lost until the next login.</summary>
        public static void Disconnect()
        {
            Connected = false;
            Event.fireOut("onDisconnected");
        }

        /// <summary>Answers later, as over a network: runs at the next app.process (KBEMain.Update) or, after
        /// that frame's events are delivered, Event.processOutEvents, whichever comes first.</summary>
        public static void Post(Action answer)
        {
            posted.Add(answer);
        }

        internal static void ProcessPosted()
        {
            if (posted.Count == 0)
            {
                return;
            }
            var now = posted.ToArray();
            posted.Clear();
            foreach (var answer in now)
            {
                answer();
            }
        }

        internal static void Receive(Entity entity, string kind, string method, object[] args)
        {
            var call = new ServerCall(entity, kind, method, args);
            if (kind == "engine")
            {
                Sent.Add(call);
            }
            else if (Connected)
            {
                Calls.Add(call);
            }
            else
            {
                Debug.LogWarning("KBEngine: not connected, " + call + " is lost");
                return;
            }
            if (OnCall != null)
            {
                OnCall(call);
            }
            if (kind == "engine")
            {
                Answer(method, args);
            }
        }

        internal static void Reset()
        {
            Reachable = true;
            LoginFailCode = 0;
            LoginBaseappFailCode = 0;
            CreateAccountCode = 0;
            ScriptVersion = null;
            ServerDatas = new byte[0];
            AccountClass = "Account";
            Connected = true;
            Calls.Clear();
            Sent.Clear();
            OnCall = null;
            posted.Clear();
            nextId = 1;
        }

        private static void Answer(string method, object[] args)
        {
            KBEngineApp app = KBEngineApp.app;
            if (!Reachable)
            {
                Connected = false;
                Event.fireOut("onConnectionState", false);
                Event.fireOut("onConnectStatus", false);
                return;
            }
            Connected = true;
            Event.fireOut("onConnectionState", true);
            Event.fireOut("onConnectStatus", true);
            app.serverDatas = ServerDatas ?? new byte[0];
            switch (method)
            {
                case "createAccount":
                    Event.fireOut("onCreateAccountResult", CreateAccountCode, app.serverDatas);
                    break;
                case "reloginBaseapp":
                    Event.fireOut("onReloginBaseapp");
                    Event.fireOut("onReloginBaseappSuccessfully");
                    break;
                case "login":
                    if (ScriptVersion != null && ScriptVersion != app.clientScriptVersion)
                    {
                        Event.fireOut("onScriptVersionNotMatch", app.clientScriptVersion, ScriptVersion);
                        return;
                    }
                    if (LoginFailCode != 0)
                    {
                        Event.fireOut("onLoginFailed", LoginFailCode);
                        return;
                    }
                    Event.fireOut("onLoginBaseapp");
                    if (LoginBaseappFailCode != 0)
                    {
                        Event.fireOut("onLoginBaseappFailed", LoginBaseappFailCode);
                        return;
                    }
                    Entity account = Create(AccountClass, null, true);
                    ulong rndUUID = BitConverter.ToUInt64(Guid.NewGuid().ToByteArray(), 0);
                    Event.fireOut("onLoginSuccessfully", rndUUID, account.id, account);
                    break;
            }
        }

        private static void CallSetter(Entity entity, string name, object old)
        {
            try
            {
                object result;
                if (!Event.invoke(entity, "set_" + name, new object[] { old }, out result))
                {
                    Event.invoke(entity, "set_" + name, new object[0], out result);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(entity + ".set_" + name + ": " + ex);
            }
        }

        private static Type FindType(string className)
        {
            if (className.StartsWith("KBEngine."))
            {
                className = className.Substring("KBEngine.".Length);
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType("KBEngine." + className);
                if (type != null && typeof(Entity).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    return type;
                }
            }
            return null;
        }
    }
}
