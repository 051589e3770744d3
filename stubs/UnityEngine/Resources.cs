// Stand-in for Unity's Resources: prefabs registered by the host, else text files from the Resources folder beside the assembly.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, TextAsset> textCache = new Dictionary<string, TextAsset>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        private static Object Load(string path, Type systemTypeInstance)
        {
            Object registered = StandInEngine.GetPrefab(path);
            if (registered != null)
            {
                if (systemTypeInstance.IsInstanceOfType(registered))
                {
                    return registered;
                }
                if (registered is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
                {
                    return go.GetComponent(systemTypeInstance);
                }
            }
            // Only registered prefabs and text files load here, so any other type that was not
            // registered gives null; Unity loads any asset type found in its Resources folders.
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            TextAsset cached;
            if (textCache.TryGetValue(path, out cached))
            {
                return cached;
            }
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Path.GetFileName(path);
            if (file.Length == 0 || !Directory.Exists(folder))
            {
                return null;
            }
            foreach (string candidate in Directory.GetFiles(folder, file + ".*", new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive }))
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(candidate), file, StringComparison.OrdinalIgnoreCase))
                {
                    TextAsset asset = new TextAsset(File.ReadAllBytes(candidate));
                    asset.name = file;
                    textCache[path] = asset;
                    return asset;
                }
            }
            return null;
        }

        internal static void ClearCache()
        {
            textCache.Clear();
        }
    }
}
