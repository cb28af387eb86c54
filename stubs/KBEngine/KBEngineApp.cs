// Stand-in for the KBEngine client plugin's app (KBEngineApp) and its Unity driver (KBEMain). No socket: the
// engine's messages (login, createAccount, reloginBaseapp) go to the in-process server stand-in, KBEngine.Server.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace KBEngine
{
    public class KBEngineApp
    {
        public static KBEngineApp app;

        public string ip;
        public int port;
        public string username = "";
        public string password = "";
        public string clientVersion = "0.9.0";
        public string clientScriptVersion = "0.1.0";
        public int entity_id;
        public Dictionary<int, Entity> entities = new Dictionary<int, Entity>();

        internal byte[] serverDatas = new byte[0];
        internal byte[] clientDatas = new byte[0];

        private static readonly string[] serverErrs =
        {
            "SUCCESS", "SRV_NO_READY", "SRV_OVERLOAD", "ILLEGAL_LOGIN", "NAME_PASSWORD", "NAME", "PASSWORD",
            "ACCOUNT_CREATE_FAILED", "BUSY", "ACCOUNT_LOGIN_ANOTHER", "ACCOUNT_IS_ONLINE", "PROXY_DESTROYED",
            "ENTITYDEFS_NOT_MATCH", "IN_SHUTTINGDOWN", "NAME_MAIL", "ACCOUNT_LOCK", "ACCOUNT_DEADLINE",
            "ACCOUNT_NOT_ACTIVATED", "VERSION_NOT_MATCH", "OP_FAILED", "SRV_STARTING",
        };

        public KBEngineApp(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
            app = this;
            Event.registerIn("login", this, "login");
            Event.registerIn("createAccount", this, "createAccount");
            Event.registerIn("reloginBaseapp", this, "reloginBaseapp");
        }

        public Entity player()
        {
            return findEntity(entity_id);
        }

        public Entity findEntity(int entityID)
        {
            Entity entity;
            entities.TryGetValue(entityID, out entity);
            return entity;
        }

        /// <summary>The server's extra data that came with its last answer to a login.</summary>
        public byte[] serverdatas()
        {
            return serverDatas;
        }

        public string serverErr(UInt16 id)
        {
            return id < serverErrs.Length ? (id == 0 ? "SERVER_SUCCESS" : "SERVER_ERR_" + serverErrs[id]) : id.ToString();
        }

        public static bool validEmail(string strEmail)
        {
            return strEmail != null && Regex.IsMatch(strEmail, @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");
        }

        // ---- the engine's own messages, fired in by the game ----

        public void login(string username, string password, byte[] datas)
        {
            this.username = username;
            this.password = password;
            clientDatas = datas ?? new byte[0];
            Server.Receive(null, "engine", "login", new object[] { username, password, datas });
        }

        public void createAccount(string username, string password, byte[] datas)
        {
            Server.Receive(null, "engine", "createAccount", new object[] { username, password, datas });
        }

        public void reloginBaseapp()
        {
            Server.Receive(null, "engine", "reloginBaseapp", new object[0]);
        }

        /// <summary>One network tick: the server's posted answers arrive (Server.Post).</summary>
        public void process()
        {
            Server.ProcessPosted();
        }

        /// <summary>Tears the app down: every entity goes (onDestroy), the handlers go, app is null.</summary>
        public void destroy()
        {
            foreach (var entity in new List<Entity>(entities.Values))
            {
                try
                {
                    entity.onDestroy();
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.ToString());
                }
            }
            entities.Clear();
            entity_id = 0;
            Event.deregisterIn(this);
            if (app == this)
            {
                app = null;
            }
        }

        internal static void StandInReset()
        {
            app = null;
            Event.clear();
            Server.Reset();
        }
    }

    public class KBEMain : MonoBehaviour
    {
        public string ip = "127.0.0.1";
        public int port = 20013;

        protected virtual void Awake()
        {
            DontDestroyOnLoad(gameObject);
            installEvents();
            initKBEngine();
        }

        /// <summary>Where a subclass registers its out handlers; the plugin itself needs none.</summary>
        public virtual void installEvents()
        {
        }

        /// <summary>A fresh app keeping the address; nothing connects until a login is fired in.</summary>
        public virtual void initKBEngine()
        {
            if (KBEngineApp.app != null)
            {
                KBEngineApp.app.destroy();
            }
            new KBEngineApp(ip, port);
        }

        protected virtual void Update()
        {
            if (KBEngineApp.app != null)
            {
                KBEngineApp.app.process();
            }
        }

        protected virtual void OnDestroy()
        {
            Event.deregisterOut(this);
            if (KBEngineApp.app != null)
            {
                KBEngineApp.app.destroy();
            }
        }
    }
}
