/*
 * Sets up the rank match scene and tears it down again. Initialize stops early unless both rank
 * match singletons already exist. Otherwise it resets the HUD and fills the shared data cache,
 * including a battle power model that plays a sound on each recovery. It then initializes the UI
 * controller and the phase state machine. On unload these three are finalized, and cached
 * resources are released both at unload and when a transition finishes.
 */
using UnityEngine;
using TeldaRel;
using Landetix.GameComponent.RankMatch;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Hud;
using Landetix.Model;

namespace Landetix.SceneRoot
{
    public class RankMatchRoot : Landetix.SceneRoot.SceneRoot
    {
        protected override void Initialize()
        {
            base.Initialize ();

            
            // Precondition: both singletons must exist before setup; if either is missing, only a
            // warning is logged and the HUD, cache and state machine stay untouched.
            if(Landetix.GameComponent.RankMatch.RmcScenePhaseStateMachine.Instance == null || 
               Landetix.GameComponent.RankMatch.RmcUIController.Instance == null)
            {
                Debug.LogWarning ("you need to get reference of RmUIController instance and Initial phase state machine.");
                return;
            }

            HudManager.ResetAnchors ();
            HudManager.HideHeader();
            HudManager.Footer.SetMode(Landetix.GameComponent.Hud.HudMode.RankMatch);
            HudManager.Footer.ResetAllInformationBarContents ();
            HudManager.Footer.HideImmediately ();

            // The cache is initialized before the battle power model is stored into it, and before
            // the controller and state machine read from it.
            RmcGlobalDataCache.Instance.InitializeDataCache();

            BattlePower battlePowerModel = ModelFacade.Get<UserModel> ().BattlePower;
            var rmBattlePowerModel = new Landetix.Model.RankMatch.RmcBattlePowerModel (battlePowerModel);
            rmBattlePowerModel.StartTickJob ();
            rmBattlePowerModel.OnRecoverBattlePower += recoverBPItemModel => {
                // A recovery of 1 or less picks the small cue and anything larger picks the large
                // one; for example, 1 gives BattlePowerRecovery_Small and 3 gives
                // BattlePowerRecovery_Large.
                string recoverBattlePowerItemAECueName = (recoverBPItemModel.RecoverAmount <= 1) ? "BattlePowerRecovery_Small" : "BattlePowerRecovery_Large";
                DeALAudio.Instance.Play ("EventUISE", recoverBattlePowerItemAECueName, null);
            };
            
            RmcGlobalDataCache.Instance.BattlePowerModel = rmBattlePowerModel;
            
            RmcUIController.Instance.InitializeController();
            RmcScenePhaseStateMachine.Instance.InitializeSM ();
        }

        protected override void OnSceneUnloadStarted()
        {
            // The state machine is finalized first, then the data cache it used, then the UI
            // controller.
            RmcScenePhaseStateMachine.Instance.FinalizeSM ();
            RmcGlobalDataCache.Instance.FinalizeDataCache();
            RmcUIController.Instance.FinalizeController();

            CachedResourceManager.Instance.DisposeAllQueue ();
            CachedResourceManager.Instance.DisposeAllResource ();
        }

        protected override void OnSceneTransitionFinished ()
        {
            base.OnSceneTransitionFinished ();

            CachedResourceManager.Instance.DisposeAllQueue ();
            CachedResourceManager.Instance.DisposeAllResource ();
        }
    }
}
