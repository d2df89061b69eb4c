// Stand-in for UnityEngine's Resources: loads from EngineHost.ResourcesPath — text files as TextAsset, <path>.prefab views as GameObject templates, blank placeholders for missing art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class Resources
    {
        static readonly string[] TextExtensions = { ".xml", ".txt", ".bytes", ".csv", ".json", "" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void ClearCache() { lock (cache) cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            string key = path.Replace('\\', '/').ToLowerInvariant() + "|" + type.FullName;
            lock (cache)
            {
                Object cached;
                if (cache.TryGetValue(key, out cached) && cached != null) return cached;
            }
            Object asset = LoadUncached(path, type);
            if (asset != null) lock (cache) cache[key] = asset;
            return asset;
        }

        /// <summary>
        /// A path with no matching file still yields a blank placeholder of the asked type, where
        /// Unity's Resources.Load returns null.
        /// </summary>
        static Object LoadUncached(string path, Type type)
        {
            string shortName = Path.GetFileName(path);
            bool wantsView = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (wantsView)
            {
                string view = FindFile(path, ".prefab");
                if (view != null)
                {
                    GameObject template = Views.Load(view, path);
                    if (template == null) return null;
                    if (typeof(Component).IsAssignableFrom(type)) return template.GetComponent(type);
                    return template;
                }
            }
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                foreach (string ext in TextExtensions)
                {
                    string file = FindFile(path, ext);
                    if (file == null) continue;
                    TextAsset t = new TextAsset();
                    t.name = shortName;
                    t.data = File.ReadAllBytes(file);
                    return t;
                }
            }
            // Art (textures, materials, sounds, atlases…) is not shipped: a blank object of the asked type stands in.
            return Views.Placeholder(type, shortName);
        }

        // The file for a resource path, matching names without regard to case as the engine does.
        internal static string FindFile(string path, string extension, bool directory = false)
        {
            string dir = EngineHost.ResourcesPath;
            string[] parts = path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            for (int i = 0; i < parts.Length; i++)
            {
                bool file = i == parts.Length - 1 && !directory;
                string want = file ? parts[i] + extension : parts[i];
                string exact = Path.Combine(dir, want);
                if (file ? File.Exists(exact) : Directory.Exists(exact)) { dir = exact; continue; }
                if (!Directory.Exists(dir)) return null;
                string match = null;
                foreach (string e in file ? Directory.GetFiles(dir) : Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(e), want, StringComparison.OrdinalIgnoreCase)) { match = e; break; }
                if (match == null) return null;
                dir = match;
            }
            return dir;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> found = new List<Object>();
            string dir = path.Length == 0 ? EngineHost.ResourcesPath : FindFile(path, "", true);
            if (dir != null && Directory.Exists(dir))
            {
                HashSet<string> names = new HashSet<string>();
                foreach (string f in Directory.GetFiles(dir))
                    names.Add(Path.GetFileNameWithoutExtension(f));
                foreach (string n in names)
                {
                    Object o = Load(path.Length == 0 ? n : path.TrimEnd('/') + "/" + n, systemTypeInstance);
                    if (o != null && systemTypeInstance.IsInstanceOfType(o)) found.Add(o);
                }
            }
            return Object.ToArray(found, systemTypeInstance);
        }
        public static T[] LoadAll<T>(string path) where T : Object { return (T[])LoadAll(path, typeof(T)); }

        /// <summary>
        /// Unity unloads assets in the background, but here the operation is already finished when
        /// it is returned, and it only empties this stub's load cache.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            ClearCache();
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }

        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.ToArray(Object.FindLive(type, true), type); }
    }
}
