/*
 * Sets up the city screen. Initialize lays out the header and footer, turns the HUD camera off
 * unless a scene transition object exists, initializes the city controller and refreshes the
 * footer's evolution badge. OnSceneTransitionFinished turns the camera off once a transition ends.
 * OnSceneUnloadStarted undoes this setup: it zooms out, frees cached and unused assets, resets
 * header and footer actions, unregisters tutorial actions, hides the footer and turns the camera
 * back on.
 */
using UnityEngine;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Tutorial;
using Landetix.Model;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Character.Evolution;
using Landetix.Model.SceneParameter;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.GameComponent.City;

namespace Landetix.SceneRoot {
    public class CityRoot : SceneRoot
    {
        [SerializeField]
        CityController cityController = null;

        [SerializeField]
        UIButton debugButton = null;

        protected override void Initialize()
        {
            base.Initialize();

            //ヘッダーフッターのセットアップ
            HudManager.ResetAnchors();
            HudManager.ShowHeader(HudMode.City);
            HudManager.ShowFooter(HudMode.City, true);
            HudManager.Footer.ResetAllInformationBarContents();
            HudManager.Footer.ResetInformationBarAtlas();
            HudManager.Footer.ShowInformationBar();

            //シーン切り替え演出が動いていないなら、カメラを無効にする。
            if (SceneSwitchManager.TransitionObject == null)
            {
                HudManager.SetCameraActive(false);
            }

            cityController.Initialize();

            //進化可能キャラクターバッジ設定
            InitializeEvolutionableCharacterBadge();
        }

        protected override void OnSceneUnloadStarted()
        {
            cityController.Zoomout();

            CachedResourceManager.Instance.DisposeAllQueue();
            CachedResourceManager.Instance.DisposeAllResource();
            // Runs after the resource cache has been disposed, so assets the cache held can also
            // be unloaded.
            Resources.UnloadUnusedAssets();
            
            //ヘッダーフッターの後始末
            HudManager.Header.ResetRecoverStaminaAction();
            HudManager.Header.ResetAddGemAction();
            HudManager.Header.SetMode(HudMode.NonCity);
            HudManager.Footer.ResetEvolutionMaterialsButtonAction();
            HudManager.Footer.ResetInventoryItemsButtonAction ();
            HudManager.Footer.ResetOtherButtonEvent ();
            HudManager.Footer.ResetFriendButtonAction();
            HudManager.Footer.ResetCommunicationButtonEvent();

            TutorialDirector.Instance.UnregisterAllTutorialAction();

            HudManager.HideFooter (null, false);
            // Turns the camera back on that Initialize or OnSceneTransitionFinished turned off.
            HudManager.SetCameraActive(true);
        }
        
        protected override void OnSceneLoadFinished()
        {
            Resources.UnloadUnusedAssets();
        }

        protected override void OnSceneTransitionFinished()
        {
            // Together with the check in Initialize, this leaves the camera off either at once or
            // as soon as the transition ends.
            HudManager.SetCameraActive(false);
        }

        protected override void OnSceneSwitchCompleted()
        {
            cityController.SceneSwitchCompleted();
            HudManager.Header.ShowCityBanner(cityController);
        }

        private void InitializeEvolutionableCharacterBadge()
        {
            // The evolvable-character search runs only while the user has no evolved character.
            // Otherwise the flag is simply set to false.
            if (ModelFacade.Get<UserModel>().HasEvolvedCharacter == false)
            {
                EvolutionFacade evolutionFacade =
                    new EvolutionFacadeBuilder().BuildDefault();
                bool hasEvolutionableCharacter =
                    evolutionFacade.HasEvolutionableCharacter();
                HudManager.Footer.IsEvolutionalCharaExist = hasEvolutionableCharacter;
            }
            else
            {
                HudManager.Footer.IsEvolutionalCharaExist = false;
            }

            // Applies IsEvolutionalCharaExist to the global menu badge.
            HudManager.Footer.UpdateGlobalMenuBadge();
        }

    }
}
