using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TeldaRel
{
    /// <summary>
    /// The object (named ObjName, kept across scenes) that holds every Singleton's object as a
    /// child, so that the game can destroy them all at once.
    /// </summary>
    public class SingletonManager : MonoBehaviour
    {
        public const string ObjName = "SingletonManager";

        private static SingletonManager instance;

        /// <summary> The manager's object, made the first time a singleton needs it. </summary>
        internal static Transform Root
        {
            get
            {
                if (instance == null)
                {
                    var gameObject = new GameObject(ObjName);
                    Object.DontDestroyOnLoad(gameObject);
                    instance = gameObject.AddComponent<SingletonManager>();
                }
                return instance.transform;
            }
        }

        /// <summary>
        /// Lets each singleton that asks for it prepare (IDestroyPrepareable, the lowest
        /// PrepareDestroyPriority first, one after another), then destroys them. On a reboot, those
        /// that ask to stay are left in place. The result fails with the first failed preparation,
        /// after all are destroyed.
        /// </summary>
        public IWaitObject DestroySingletons(bool isReboot)
        {
            var result = new AsyncResult();
            this.StartCoroutine(this.Destroying(isReboot, result));
            return result;
        }

        private IEnumerator Destroying(bool isReboot, AsyncResult result)
        {
            var destroyed = new List<GameObject>();
            var preparing = new List<IDestroyPrepareable>();
            foreach (Transform child in this.transform)
            {
                var prepareable = child.GetComponent(typeof(IDestroyPrepareable)) as IDestroyPrepareable;
                if (isReboot && prepareable != null && prepareable.IsIgnoredReBootDestroy)
                {
                    continue;
                }
                destroyed.Add(child.gameObject);
                if (prepareable != null)
                {
                    preparing.Add(prepareable);
                }
            }
            preparing.Sort((a, b) => a.PrepareDestroyPriority.CompareTo(b.PrepareDestroyPriority));

            TeldaRel.Transaction.TransactionError error = null;
            foreach (IDestroyPrepareable prepareable in preparing)
            {
                IWaitObject prepared = prepareable.PrepareDestroy(isReboot);
                while (!prepared.IsDone)
                {
                    yield return null;
                }
                if (!prepared.IsSuccess && error == null)
                {
                    error = prepared.ErrorObj;
                }
            }
            foreach (GameObject gameObject in destroyed)
            {
                Object.Destroy(gameObject);
            }
            result.Finalized(error);
        }
    }
}
