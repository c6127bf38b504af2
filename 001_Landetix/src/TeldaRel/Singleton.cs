using UnityEngine;

namespace TeldaRel
{
    /// <summary>
    /// A behaviour of which the game holds one: Instance gives the one that exists, or makes it on
    /// its own object under SingletonManager's, kept across scenes, the first time it is asked for. A second one that wakes
    /// up next to it removes itself.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private static T instance;

        public static bool IsInstanceExist
        {
            get { return instance != null; }
        }

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    var found = Object.FindObjectOfType<T>();
                    if (found == null)
                    {
                        var gameObject = new GameObject(typeof(T).Name);
                        gameObject.transform.SetParent(SingletonManager.Root, false);
                        found = gameObject.AddComponent<T>();
                    }
                    instance = found;
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = (T)this;
            }
            else if (instance != this)
            {
                Object.Destroy(this);
            }
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
