// Stand-in for Unity's UnityEngine.GameObject (plain, no rendering): components, activation, tags, finds, placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPlaceholder;
        internal bool isAsset;
        internal bool keepOnLoad;
        internal bool active = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            AddTransform();
            Engine.objects.Add(this);
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            AddTransform();
            Engine.objects.Add(this);
        }

        void AddTransform()
        {
            // Every object gets a RectTransform as its first component, so transform is always one
            // here; in Unity only UI objects carry a RectTransform and the rest get a plain
            // Transform.
            var t = new RectTransform();
            t.go = this;
            components.Add(t);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                var p = transform.parentTransform;
                return active && (p != null ? p.gameObject.activeInHierarchy : !isAsset);
            }
        }

        public void SetActive(bool value)
        {
            if (active != value && !destroyed)
            {
                active = value;
                Engine.Refresh(this);
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return transform;
            }
            foreach (var required in Engine.RequiredTypes(type))
            {
                if (GetComponent(required) == null && !required.IsAbstract)
                {
                    AddComponent(required);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Cloner.Fill(c);
            if (!c.destroyed)
            {
                Engine.RefreshComponent(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            var found = components.FirstOrDefault(c => type.IsInstanceOfType(c));
            // On a placeholder object a missing component of a type Engine.CanAdd allows is added
            // and returned here; Unity's GetComponent never adds anything and gives null.
            if (found == null && isPlaceholder && Engine.CanAdd(type))
            {
                found = AddComponent(type);
            }
            return found;
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            var found = Collect(type, includeInactive).FirstOrDefault();
            // As in GetComponent, a placeholder object adds the missing component here, where
            // Unity would give null.
            if (found == null && isPlaceholder && Engine.CanAdd(type))
            {
                found = AddComponent(type);
            }
            return found;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Collect(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        internal IEnumerable<Component> Collect(Type type, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                foreach (var c in components.Where(c => type.IsInstanceOfType(c)).ToList())
                {
                    yield return c;
                }
            }
            foreach (var child in transform.children.ToList())
            {
                foreach (var c in child.gameObject.Collect(type, includeInactive))
                {
                    yield return c;
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component GetComponentInParent(Type type)
        {
            // The walk includes components on inactive objects; Unity's GetComponentInParent
            // without includeInactive skips them.
            for (var t = transform; t != null; t = t.parentTransform)
            {
                var found = t.gameObject.components.FirstOrDefault(c => type.IsInstanceOfType(c));
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in components.ToList())
            {
                if (c.destroyed)
                {
                    continue;
                }
                MethodInfo m = Engine.FindMethod(c.GetType(), methodName, 1) ?? Engine.FindMethod(c.GetType(), methodName, 0);
                if (m != null)
                {
                    received = true;
                    Engine.Invoke(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Console.Error.WriteLine("SendMessage " + methodName + " has no receiver on " + name);
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var go in Live())
                {
                    if (go.transform.parentTransform == null && go.name == parts[0])
                    {
                        var t = go.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy)
                        {
                            return t.gameObject;
                        }
                    }
                }
                return null;
            }
            return Live().FirstOrDefault(go => go.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // Any tag string is accepted, and a tag that no live object carries gives null; Unity
            // throws a UnityException for a tag not defined in its tag manager.
            return Live().FirstOrDefault(go => go.tag == tag);
        }

        static IEnumerable<GameObject> Live()
        {
            return Engine.objects.Where(go => !go.destroyed && go.activeInHierarchy).ToList();
        }
    }
}
