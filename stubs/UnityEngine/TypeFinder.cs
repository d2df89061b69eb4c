// Stand-in helper for the engine's script lookup: finds a component type by simple or full name in any loaded assembly (used by views and AddComponent(string)).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class TypeFinder
    {
        static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>();

        static int Rank(Assembly a)
        {
            string n = a.GetName().Name;
            if (n == "Assembly-CSharp") return 0;
            if (n == "Assembly-CSharp-firstpass") return 1;
            if (n == "UnityEngine") return 2;
            if (n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard") return 9;
            return 3;
        }

        // The game's referenced assemblies (plug-ins) are loaded on first use of one of their types;
        // a lookup by name loads them first.
        static bool referencesLoaded;

        static void LoadGameReferences()
        {
            if (referencesLoaded) return;
            Assembly game = EngineHost.GameAssembly();
            if (game == null) return;
            referencesLoaded = true;
            foreach (AssemblyName n in game.GetReferencedAssemblies())
            {
                try { Assembly.Load(n); }
                catch (Exception) { }
            }
        }

        internal static Type Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            LoadGameReferences();
            Type found;
            lock (cache)
            {
                if (cache.TryGetValue(name, out found)) return found;
            }
            int best = int.MaxValue;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                int rank = Rank(a);
                if (rank == 9 || a.IsDynamic) continue;
                Type t = a.GetType(name, false);
                if (t != null && rank < best) { found = t; best = rank; }
            }
            if (found == null)
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    int rank = Rank(a);
                    if (rank == 9 || a.IsDynamic || rank >= best) continue;
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                    {
                        if (t == null || t.Name != name) continue;
                        if (found == null || rank < best || (rank == best && t.Namespace == null)) { found = t; best = rank; }
                    }
                }
            }
            if (found != null) lock (cache) cache[name] = found;
            return found;
        }

        internal static bool NameMatches(Type t, string name)
        {
            return t.Name == name || t.FullName == name;
        }
    }
}
