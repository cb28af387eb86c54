// Stand-in for the KBEngine client plugin's Entity: the base of the game's entity scripts. Properties are
// kept as the server stand-in (KBEngine.Server) sets them; baseCall/cellCall reach that server in-process.
using System.Collections.Generic;
using UnityEngine;

namespace KBEngine
{
    public class Entity
    {
        public int id;
        public string className;
        public Vector3 position;
        public Vector3 direction;
        public object renderObj;

        internal readonly Dictionary<string, object> defpropertys = new Dictionary<string, object>();

        public bool isPlayer()
        {
            return KBEngineApp.app != null && KBEngineApp.app.entity_id == id;
        }

        public object getDefinedProperty(string name)
        {
            object value;
            defpropertys.TryGetValue(name, out value);
            return value;
        }

        public void baseCall(string methodname, params object[] arguments)
        {
            Server.Receive(this, "base", methodname, arguments ?? new object[] { null });
        }

        public void cellCall(string methodname, params object[] arguments)
        {
            Server.Receive(this, "cell", methodname, arguments ?? new object[] { null });
        }

        /// <summary>Called once the entity's initial properties are set.</summary>
        public virtual void __init__()
        {
        }

        /// <summary>Called when the entity goes (destroyed by the server or the app torn down).</summary>
        public virtual void onDestroy()
        {
        }

        public override string ToString()
        {
            return className + "(" + id + ")";
        }
    }
}
