using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WorldMap;
using UnityEngine;
using Landetix.GameComponent.FeaturedContent;

namespace Landetix.SceneRoot
{
	/// <summary>
	/// Scene root for the featured-content screen, which starts its controller after a short delay.
	/// </summary>
	public class FeaturedContentRoot : SceneRoot
	{
	    [SerializeField]
	    private FeaturedContentController featuredContentCtrl;
	    
       /// <summary>
        /// This function is called by SceneRoot when the scene is ready.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            StartCoroutine(InitializeCoroutine());
        }
        
        private IEnumerator InitializeCoroutine()
	    {
            // The controller is initialised half a second after the scene is ready, rather than
            // inside Initialize.
            yield return new WaitForSeconds(0.5f);
            featuredContentCtrl.Initialize();
	    }

        protected override void OnSceneTransitionFinished()
        {
        }

        /// <summary>
        /// This function is called by SceneRoot just before the scene change happens.
        /// </summary>
        protected override void OnSceneUnloadStarted()
        {
            // Assets that are no longer referenced are released as the scene unloads.
            Resources.UnloadUnusedAssets();
        }
	}
}
