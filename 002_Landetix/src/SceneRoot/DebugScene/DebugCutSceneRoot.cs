/*
 * Debug root that plays a fixed cutscene ID through the AdventCalendarCutSceneController on its
 * own GameObject whenever OnClickPlay is called, logging the start and the end.
 */
using UnityEngine;
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.GameComponent.AdventCalendar.CutScene;

namespace Landetix.SceneRoot.DebugScene {
    /// <summary>
    /// デバッグシーンのルートとなるスクリプト
    /// </summary>
    public class DebugCutSceneRoot : SceneRoot
    {
        uint CutsceneID = 10010101;
        protected override void Initialize()
        {
            base.Initialize();
        }

        public void OnClickPlay() {
            Debug.Log("Play");
            // The controller is initialized with the shared resource cache on every click, before
            // each Play call.
            GetComponent<AdventCalendarCutSceneController>().Initialize(CachedResourceManager.Instance.ResourceCache);
            GetComponent<AdventCalendarCutSceneController>().Play(CutsceneID, () => {
                Debug.Log("done");
                });
        }
    }
}
