// Stand-in for Unity's Resources (the Unity engine is not here): Load answers what the host registered under a path.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        static string Key(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        /// <summary>Host-facing: makes <paramref name="asset"/> loadable as Resources.Load(path).</summary>
        public static void Register(string path, Object asset) => s_assets[Key(path)] = asset;

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance) =>
            s_assets.TryGetValue(Key(path), out Object asset) ? Match(asset, systemTypeInstance) : null;

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        /// <summary>The assets registered at the path or anywhere under that folder.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string folder = Key(path);
            var found = s_assets.Where(kv => folder.Length == 0 || string.Equals(kv.Key, folder, StringComparison.OrdinalIgnoreCase) || kv.Key.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase))
                                .Select(kv => Match(kv.Value, systemTypeInstance)).Where(a => a != null).ToList();
            Array typed = Array.CreateInstance(systemTypeInstance, found.Count);
            for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
            return (Object[])typed;
        }

        // The asset itself when of the type; for a GameObject and a component type, its component.
        static Object Match(Object asset, Type type)
        {
            if (asset == null) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        internal static void Reset() => s_assets.Clear();
    }
}
