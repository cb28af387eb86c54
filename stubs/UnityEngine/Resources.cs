// Stand-in for Unity's Resources and TextAsset: text files from the game's src/Resources folder; blank placeholders
// for art and prefabs that aren't there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string root;

        // The game's Resources folder: next to the program, or src/Resources above it or above the current directory.
        static string Root
        {
            get
            {
                if (root == null)
                {
                    root = Path.Combine(AppContext.BaseDirectory, "Resources");
                    if (!Directory.Exists(root))
                    {
                        root = Up(AppContext.BaseDirectory) ?? Up(Directory.GetCurrentDirectory()) ?? root;
                    }
                }
                return root;
            }
        }

        static string Up(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                var candidate = Path.Combine(d.FullName, "src", "Resources");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        static string FindFile(string path)
        {
            var full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            var name = Path.GetFileName(full);
            // A name given with its file extension also matches here, unlike Unity, where a path
            // must leave the extension out or no asset is found.
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta"))
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name);
        }

        /// <summary>
        /// Load without a type looks only for a text file here, whereas Unity returns whatever
        /// asset lies at the path.
        /// </summary>
        public static Object Load(string path)
        {
            return Load(path, typeof(TextAsset));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (cache.TryGetValue(key, out var found) && Object.Alive(found))
            {
                return found;
            }
            Object asset;
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var file = FindFile(path);
                asset = file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            else if (type == typeof(GameObject))
            {
                // A path with no prefab still yields a placeholder GameObject here, where Unity's
                // Load returns null for a path with no asset.
                asset = Prefab(path);
            }
            else if (typeof(Component).IsAssignableFrom(type))
            {
                asset = ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            }
            else
            {
                asset = type.IsAbstract ? null : Cloner.Asset(type, Path.GetFileName(path));
            }
            if (asset != null)
            {
                cache[key] = asset;
            }
            return asset;
        }

        // A prefab that isn't there: an inactive-in-scene template, whose copies are live placeholders.
        static GameObject Prefab(string path)
        {
            var prefab = new GameObject(Path.GetFileName(path), true);
            prefab.isPlaceholder = true;
            return prefab;
        }

        internal static void Reset()
        {
            cache.Clear();
        }
    }
}
