// Stand-in for Unity's scene data and prefab copies (plain, no rendering): fills a new component's empty serialized
// fields as a scene would hold them, and deep-copies objects for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 3;
        static int depth;

        static readonly Type[] coreTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(GameObject) };

        static bool IsStub(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        static bool IsUnityEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.Name.StartsWith("UnityEvent"))
                {
                    return true;
                }
            }
            return false;
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && t != typeof(string) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        // The fields Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized].
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && !coreTypes.Contains(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.Name.Contains("<"))
                    {
                        continue;
                    }
                    if (f.IsPublic || f.GetCustomAttributes(true).Any(a => a.GetType().Name.StartsWith("SerializeField")))
                    {
                        yield return f;
                    }
                }
            }
        }

        // Fills the still-empty serialized fields that the game's own code declares on a new component.
        internal static void Fill(Component c)
        {
            if (depth >= MaxDepth)
            {
                return;
            }
            depth++;
            try
            {
                FillObject(c, c.gameObject, 0);
            }
            catch (Exception e)
            {
                Engine.Log(e);
            }
            finally
            {
                depth--;
            }
        }

        static void FillObject(object target, GameObject owner, int nest)
        {
            var fields = SerializedFields(target.GetType()).ToList();
            foreach (var f in fields)
            {
                if (!IsStub(f.DeclaringType) && f.GetValue(target) == null)
                {
                    // A prefab's one reference of a type that its own object holds is that component.
                    var value = (fields.Count(g => g.FieldType == f.FieldType) == 1 ? Own(f.FieldType, owner) : null)
                        ?? Blank(f.FieldType, f.Name, owner, nest);
                    if (value != null)
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        // A transform field stands for a child; a missing prefab is an isometric object, with an IsoTransform of its own.
        static Component Own(Type type, GameObject owner)
        {
            if (owner.isPlaceholder && type == typeof(Assets.UltimateIsometricToolkit.Scripts.Core.IsoTransform))
            {
                return owner.GetComponent(type);
            }
            return !typeof(Component).IsAssignableFrom(type) || typeof(Transform).IsAssignableFrom(type) ? null
                : owner.components.FirstOrDefault(type.IsInstanceOfType);
        }

        static object Blank(Type type, string name, GameObject owner, int nest)
        {
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (!Engine.CanAdd(type))
                {
                    return null;
                }
                // A null component field gets a new child object holding that component, and
                // GameObject and asset fields below get a placeholder child or a blank asset,
                // where Unity leaves an unassigned reference null.
                var child = new GameObject(name);
                child.transform.SetParent(owner.transform, false);
                return child.AddComponent(type);
            }
            if (type == typeof(GameObject))
            {
                var child = new GameObject(name, false);
                child.isPlaceholder = true;
                child.transform.SetParent(owner.transform, false);
                return child;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return type.IsAbstract ? null : Asset(type, name);
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if ((IsUnityEvent(type) || IsSerializableClass(type)) && !type.IsAbstract && !type.ContainsGenericParameters)
            {
                var value = Activator.CreateInstance(type, true);
                if (nest < MaxDepth && !IsStub(type))
                {
                    FillObject(value, owner, nest + 1);
                }
                return value;
            }
            return null;
        }

        // A blank asset (Sprite, AudioClip, Material, ...) standing for art that isn't there.
        internal static Object Asset(Type type, string name)
        {
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        internal static T Instantiate<T>(T original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (!Object.Alive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component c)
                {
                    CopyFields(c, (Component)pair.Value, map);
                }
            }
            if (worldPositionStays)
            {
                root.transform.localPosition = source.transform.position;
                root.transform.localRotation = source.transform.rotation;
                root.transform.localScale = source.transform.lossyScale;
            }
            // Unity leaves a copy's empty fields as they were; here each component of the copy
            // also goes through Fill, so its null serialized references get blank values as a new
            // component's do.
            foreach (var c in root.GetComponentsInChildren<Component>(true))
            {
                Fill(c);
            }
            if (parent != null)
            {
                root.transform.SetParent(parent, worldPositionStays);
            }
            if (position.HasValue)
            {
                root.transform.position = position.Value;
                root.transform.rotation = rotation.Value;
            }
            Engine.Refresh(root);
            return original is GameObject ? (T)(Object)root : (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, false);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.isPlaceholder = source.isPlaceholder;
            copy.active = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            foreach (var c in source.components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        static void CopyFields(Component source, Component target, Dictionary<object, object> map)
        {
            if (source is Behaviour b)
            {
                ((Behaviour)target).isEnabled = b.isEnabled;
            }
            for (var t = source.GetType(); t != null && !coreTypes.Contains(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Declared))
                {
                    if (t == typeof(Transform) && (f.Name == "parentTransform" || f.Name == "children"))
                    {
                        continue;
                    }
                    // Every instance field is copied, private and NonSerialized ones too, unlike
                    // Unity's Instantiate, which copies only serialized fields and leaves the rest
                    // at their initial values.
                    f.SetValue(target, Copy(f.GetValue(source), map));
                }
            }
        }

        // Unity objects inside the copied tree become their copies; collections and serialized classes are copied,
        // UnityEvents start without runtime listeners, anything else is shared.
        static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (map.TryGetValue(value, out var mapped))
            {
                return mapped;
            }
            var type = value.GetType();
            if (value is Object)
            {
                return value;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Copy(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    copy.Add(Copy(item, map));
                }
                return copy;
            }
            if (IsUnityEvent(type))
            {
                return Activator.CreateInstance(type, true);
            }
            if (IsSerializableClass(type))
            {
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                // Two fields that hold the same plain object end up sharing one copy here, while
                // Unity's serializer, without SerializeReference, gives each field its own copy.
                map[value] = copy;
                for (var t = type; t != null; t = t.BaseType)
                {
                    foreach (var f in t.GetFields(Declared))
                    {
                        f.SetValue(copy, Copy(f.GetValue(value), map));
                    }
                }
                return copy;
            }
            return value;
        }
    }
}
