/*
 * Scene root for the advent calendar. It starts and opens the calendar controller and registers
 * itself for back-key handling. When the scene unloads or a transition ends, it disposes cached
 * resources and unloads unused assets.
 */
using UnityEngine;

using TeldaRel.Scene;

using Landetix.GameComponent.Battle;
using Landetix.GameComponent.AdventCalendar;
using Landetix.GameComponent.Common;
using Landetix.Model.WarField;
using Landetix.Model.Quest;

namespace Landetix.SceneRoot
{
    public class AdventCalendarRoot : SceneRoot, IBackKeyAcceptable
	{
        [SerializeField]
        private AdventCalendarController adventCalendarController;
        
		#region Override Methods
        
		/// <summary>
        /// Initializes the scene.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            adventCalendarController.Initialize();
            adventCalendarController.Open();

            // Registers this scene so that back-key presses reach Back, which passes them on to
            // the controller.
            HistoryManager.PushBackableElem(this);
        }

        /// <summary>
        /// Back this instance.
        /// </summary>
        public void Back()
        {
            adventCalendarController.Back();
        }
		
		/// <summary>
		/// Called when scene unload starts.
		/// </summary>
		protected override void OnSceneUnloadStarted()
		{
			// On unload, queued loads are disposed before the cached resources and before the
			// engine's unused assets are freed.
			CachedResourceManager.Instance.DisposeAllQueue();
			CachedResourceManager.Instance.DisposeAllResource();
			Resources.UnloadUnusedAssets();
		}

        /// <summary>
        /// Called when scene transition finishes.
        /// </summary>
        protected override void OnSceneTransitionFinished()
        {
            CachedResourceManager.Instance.DisposeAllResource();
            Resources.UnloadUnusedAssets();
        }
		#endregion
	}
}
