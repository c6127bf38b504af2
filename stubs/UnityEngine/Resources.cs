// Stand-in for the game engine (UnityEngine): assets packed into the player. A text or data file
// shipped in a Resources folder (beside the running program, or in a folder that the environment
// variable UNITY_RESOURCES_PATH lists) loads as a TextAsset. The game's other assets (prefabs, art)
// are not part of the source, so Load answers with a blank placeholder of the asked type: an empty
// prefab (holding the asked component, if a component is asked), or a blank asset made with the
// type's own parameterless constructor; nothing where the type has none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path is null) return null;
            var key = (path, systemTypeInstance);
            if (s_Loaded.TryGetValue(key, out var asset) && asset) return asset;
            asset = (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) ? ShippedText(path) : null)
                    ?? Placeholder(Path.GetFileName(path), systemTypeInstance);
            if (asset is object) s_Loaded[key] = asset;
            return asset;
        }

        private static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };

        private static TextAsset ShippedText(string path)
        {
            var roots = (Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") ?? string.Empty)
                .Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries)
                .Concat(new[] { Path.Combine(AppContext.BaseDirectory, "Resources") });
            foreach (var root in roots)
                foreach (var ext in TextExtensions)
                {
                    var file = Path.Combine(root, path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                }
            return null;
        }

        private static Object Placeholder(string name, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject))
                return new GameObject(name, true);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var prefab = new GameObject(name, true);
                return prefab.GetComponent(type) ?? prefab.AddComponent(type);
            }
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) is null)
                return null;
            var blank = (Object)Activator.CreateInstance(type);
            blank.name = name;
            return blank;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            var stale = new List<(string, Type)>();
            foreach (var entry in s_Loaded)
                if (ReferenceEquals(entry.Value, assetToUnload)) stale.Add(entry.Key);
            foreach (var key in stale) s_Loaded.Remove(key);
        }

        /// <summary>Every loaded placeholder stays in use, so nothing goes; a coroutine yielding the answer waits a frame.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }
}
