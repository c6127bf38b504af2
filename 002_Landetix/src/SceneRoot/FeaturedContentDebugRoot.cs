/*
 * Debug root that initializes its FeaturedContentController half a second after scene
 * initialization and unloads unused assets when the scene starts unloading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.GameComponent.FeaturedContent;

namespace Landetix.SceneRoot
{
    public class FeaturedContentDebugRoot : SceneRoot
    {
        [SerializeField]
        FeaturedContentController featuredContentCtrl = null;
        
        protected override void Initialize()
        {
            base.Initialize();
            StartCoroutine(InitializeCoroutine());
        }
        
        private IEnumerator InitializeCoroutine()
        {
            // WaitForSeconds uses scaled time, so a time scale of 0 would postpone the
            // initialization.
            yield return new WaitForSeconds(0.5f);
            featuredContentCtrl.Initialize();
        }

        /// <summary>
        /// Overridden with an empty body and no base call, so nothing runs when the scene
        /// transition finishes.
        /// </summary>
        protected override void OnSceneTransitionFinished()
        {
        }

        protected override void OnSceneUnloadStarted()
        {
            Resources.UnloadUnusedAssets();
        }
    }
}
