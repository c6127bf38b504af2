// Stand-in for the game engine (UnityEngine): the base of every engine object.
// A destroyed object compares equal to null, as in the engine; Destroy takes effect at the end
// of the frame (see PlayerLoop), DestroyImmediate at once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61
    }

    public class Object
    {
        private static int s_NextInstanceId;
        private int m_InstanceId = NewInstanceId();
        private string m_Name = string.Empty;
        internal bool m_Destroyed;

        public string name
        {
            get { return this is Component c && c.gameObject is object ? c.gameObject.name : m_Name; }
            set
            {
                if (this is Component c && c.gameObject is object) c.gameObject.name = value;
                else m_Name = value;
            }
        }

        private static int NewInstanceId() => System.Threading.Interlocked.Decrement(ref s_NextInstanceId);

        /// <summary>A copy of an asset: every field shallow, a new identity.</summary>
        internal Object CopyAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceId = NewInstanceId();
            return copy;
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => m_InstanceId;

        public override int GetHashCode() => m_InstanceId;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsNull(this);

        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        private static bool IsNull(Object o) => o is null || o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object o) => !IsNull(o);

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var clone = Instantiate(original);
            var t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            if (t is object)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original, parent);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        // ---- Destroy ----

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if ((obj as GameObject ?? (obj as Component)?.gameObject)?.m_IsAsset == true)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// The allowDestroyingAssets argument is ignored, so an asset is destroyed here as readily
        /// as a scene object; the engine instead refuses to destroy an asset unless this argument
        /// is true, and logs an error.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow() => m_Destroyed = true;

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is object) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        // ---- Find ----

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object[] FindObjectsOfType(Type type) => Live(type).ToArray();

        public static T[] FindObjectsOfType<T>() where T : Object => Live(typeof(T)).Cast<T>().ToArray();

        private static IEnumerable<Object> Live(Type type)
        {
            foreach (var go in GameObject.s_SceneObjects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
    }
}
