using UnityEngine;

namespace TeldaRel
{
    /// <summary>
    /// Drives JobManager: a hidden object that lives across scenes and moves the jobs on each frame.
    /// </summary>
    public class JobManagerBehaviour : MonoBehaviour
    {
        private static JobManagerBehaviour instance;

        public static void EnsureCreated()
        {
            if (instance != null)
            {
                return;
            }
            var gameObject = new GameObject("JobManager");
            Object.DontDestroyOnLoad(gameObject);
            instance = gameObject.AddComponent<JobManagerBehaviour>();
        }

        private void Update()
        {
            JobManager.Update();
        }
    }
}
