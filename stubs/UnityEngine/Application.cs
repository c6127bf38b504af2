// Stand-in for the game engine (UnityEngine): the running player and its scene loading.
// The game's scenes are not part of the source, so loading a scene makes one root GameObject
// named after it, carrying the game's component "<name>Root" (else "<name>SceneRoot", as
// OpeningMovieSceneRoot) where the program has one (the case of the letters may differ, as
// "NpcWarField" and NPCWarFieldRoot); the
// objects of the scene before are destroyed, except those kept with DontDestroyOnLoad.
// The scene content is missing as the art is, so each serialized field of the root (public or
// [SerializeField]) that holds a GameObject or a non-abstract component gets a blank placeholder:
// an empty child object (carrying that component, whose own such fields are filled in the same way),
// all in place before the scene wakes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum RuntimePlatform
    {
        Android = 11
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static readonly List<(string name, AsyncOperation op)> s_PendingLoads = new List<(string, AsyncOperation)>();
        private static LogCallback s_LogCallback;
        private static bool s_InLogCallback;

        public static bool isPlaying => true;

        public static bool isEditor => false;

        /// <summary>The player stands for the build that does not define UNITY_IPHONE: Android.</summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static int targetFrameRate { get; set; } = -1;

        public static string loadedLevelName { get; private set; } = string.Empty;

        /// <summary>The player runs on this machine's network.</summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>The player's data folder; the environment variable UNITY_PERSISTENT_DATA_PATH moves it.</summary>
        public static string persistentDataPath => Folder("UNITY_PERSISTENT_DATA_PATH",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Landetix"));

        public static string temporaryCachePath => Folder("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(Path.GetTempPath(), "Landetix"));

        private static string Folder(string variable, string fallback)
        {
            var path = Environment.GetEnvironmentVariable(variable);
            path = string.IsNullOrEmpty(path) ? fallback : path;
            Directory.CreateDirectory(path);
            return path;
        }

        internal static bool isQuitting { get; private set; }

        /// <summary>The player has no browser; the URL goes to the log.</summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        public static void Quit()
        {
            if (isQuitting) return;
            isQuitting = true;
            Lifecycle.CallAll("OnApplicationQuit");
        }

        public static void RegisterLogCallback(LogCallback handler) => s_LogCallback = handler;

        internal static void RaiseLog(string condition, Func<string> stackTrace, LogType type)
        {
            if (s_InLogCallback || s_LogCallback is null) return;
            s_InLogCallback = true;
            try { s_LogCallback(condition, stackTrace(), type); }
            catch (Exception e) { Console.WriteLine("Exception in a log callback: " + e); }
            finally { s_InLogCallback = false; }
        }

        // ---- scenes ----

        /// <summary>Loads a scene at the start of the next frame, as the engine does.</summary>
        public static void LoadLevel(string name) => LoadLevelAsync(name);

        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            s_PendingLoads.Add((name, op));
            return op;
        }

        internal static bool HasPendingLoad => s_PendingLoads.Count > 0;

        internal static void FinishPendingLoads()
        {
            var loads = s_PendingLoads.ToArray();
            s_PendingLoads.Clear();
            foreach (var (name, op) in loads)
            {
                LoadScene(name);
                op.Finish();
            }
        }

        private static void LoadScene(string name)
        {
            foreach (var go in GameObject.Roots())
                if (!go.m_DontDestroyOnLoad) go.DestroyNow();
            loadedLevelName = name;
            var root = new GameObject(name);
            var rootType = FindRootType(name + "Root") ?? FindRootType(name + "SceneRoot");
            if (rootType is object)
            {
                root.SetActive(false);
                FillBlanks(root.AddComponent(rootType), new List<Component>());
                root.SetActive(true);
            }
            else Debug.Log($"Scene '{name}' has no {name}Root or {name}SceneRoot component in the program; it is loaded empty.");
        }

        // Gives each null serialized field of a script (and of the placeholders made for it, in turn) a blank
        // placeholder; a field whose type is that of the script or of one it hangs under gets that one.
        private static void FillBlanks(Component owner, List<Component> path)
        {
            path.Add(owner);
            for (var type = owner.GetType(); type != typeof(MonoBehaviour) && type is object; type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Cloner.IsSerialized(f) || f.GetValue(owner) is object) continue;
                    if (f.FieldType != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract)) continue;
                    var above = path.LastOrDefault(c => f.FieldType.IsInstanceOfType(c));
                    if (above is object)
                    {
                        f.SetValue(owner, above);
                        continue;
                    }
                    var blank = new GameObject(f.Name);
                    blank.transform.SetParent(owner.transform, false);
                    if (f.FieldType == typeof(GameObject))
                    {
                        f.SetValue(owner, blank);
                        continue;
                    }
                    var component = blank.GetComponent(f.FieldType) ?? blank.AddComponent(f.FieldType);
                    f.SetValue(owner, component);
                    if (component is MonoBehaviour) FillBlanks(component, path);
                }
            path.RemoveAt(path.Count - 1);
        }

        private static Type FindRootType(string typeName)
        {
            var entry = Assembly.GetEntryAssembly();
            if (entry is object)
                foreach (var reference in entry.GetReferencedAssemblies())
                    try { Assembly.Load(reference); } catch (Exception) { }
            var candidates = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t is object); } })
                .Where(t => string.Equals(t.Name, typeName, StringComparison.OrdinalIgnoreCase) && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract)
                .OrderBy(t => t.Name == typeName ? 0 : 1).ThenBy(t => t.Namespace is object && t.Namespace.EndsWith(".SceneRoot") ? 0 : 1)
                .ToList();
            return candidates.FirstOrDefault();
        }

        internal static void Reset()
        {
            s_PendingLoads.Clear();
            loadedLevelName = string.Empty;
            isQuitting = false;
            targetFrameRate = -1;
        }
    }
}
