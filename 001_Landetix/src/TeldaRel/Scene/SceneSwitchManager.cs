using System;
using System.Collections;
using UnityEngine;

namespace TeldaRel.Scene
{
    /// <summary>
    /// Switches scenes: notes the scene left in HistoryManager, runs the transition (a prefab with
    /// an ISceneTransition, which loads the target scene) or, without one, loads the scene at once,
    /// and calls OnSceneSwitchComplete at the end. One switch at a time.
    /// </summary>
    public static class SceneSwitchManager
    {
        public static Action OnSceneSwitchComplete;

        public static bool IsSceneSwitching { get; private set; }

        public static string TargetSceneName { get; private set; }

        /// <summary> The transition that runs now; null when none does. </summary>
        public static ISceneTransition TransitionObject { get; private set; }

        /// <summary>
        /// Goes to sceneName with parameter, through the named transition prefab (or the custom or
        /// default one). Ignored while another switch runs.
        /// </summary>
        public static void SwitchToScene(string sceneName, object parameter, string transitionPrefabName)
        {
            if (IsSceneSwitching)
            {
                Debug.LogWarning("SceneSwitchManager: already switching to " + TargetSceneName + ", " + sceneName + " is ignored");
                return;
            }
            HistoryManager.PushLevel(Application.loadedLevelName);
            Switch(sceneName, parameter, transitionPrefabName);
        }

        /// <summary> A switch back to a scene taken off the history, which is not noted again. </summary>
        internal static void SwitchBack(string sceneName, object parameter, string transitionPrefabName)
        {
            Switch(sceneName, parameter, transitionPrefabName);
        }

        private static void Switch(string sceneName, object parameter, string transitionPrefabName)
        {
            IsSceneSwitching = true;
            TargetSceneName = sceneName;
            string prefabName = transitionPrefabName ?? SceneSwitchManagerSetting.CustomTransitionPrefabName ?? SceneSwitchManagerSetting.DefaultTransitionPrefabName;
            SceneSwitchManagerSetting.CustomTransitionPrefabName = null;
            JobManager.Run(new Job(SwitchRoutine(sceneName, parameter, prefabName), "SwitchToScene " + sceneName));
        }

        private static IEnumerator SwitchRoutine(string sceneName, object parameter, string prefabName)
        {
            GameObject prefab = string.IsNullOrEmpty(prefabName) ? null : Resources.Load(prefabName) as GameObject;
            GameObject transitionObject = prefab != null ? (GameObject)UnityEngine.Object.Instantiate(prefab) : null;
            TransitionObject = transitionObject != null ? transitionObject.GetComponent(typeof(ISceneTransition)) as ISceneTransition : null;
            if (TransitionObject == null && transitionObject != null)
            {
                // Not a transition: the scene is loaded without one.
                UnityEngine.Object.Destroy(transitionObject);
            }

            if (TransitionObject != null)
            {
                UnityEngine.Object.DontDestroyOnLoad(transitionObject);
                yield return TransitionObject.DoTransition(sceneName, parameter);
                UnityEngine.Object.Destroy(transitionObject);
            }
            else
            {
                Application.LoadLevel(sceneName);
                yield return null;
            }

            TransitionObject = null;
            IsSceneSwitching = false;
            if (OnSceneSwitchComplete != null)
            {
                OnSceneSwitchComplete();
            }
        }
    }
}
