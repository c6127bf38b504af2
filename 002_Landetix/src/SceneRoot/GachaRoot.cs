/*
 * Sets up the gacha scene. Initialize first decides the tutorial flag from how many times one lot
 * product has been bought, then resets HUD anchors, removes the debug button and initializes the
 * portal and top controllers. The scene keeps at most one glowfly effect, created and removed on
 * request. On unload, the portal controller is removed from the back history and cached and unused
 * resources are released.
 */
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.Model;
using UnityEngine;
using Landetix.GameComponent.Gacha;
using Landetix.Model.Gacha;

namespace Landetix.SceneRoot
{
	public class GachaRoot : SceneRoot
	{
        [SerializeField] GachaPortalController gachaPortalCtrl;
        [SerializeField] GachaTopController gachaTopCtrl;
        [SerializeField] Transform glowflyEffectParent;
        [SerializeField] GameObject prefabGlowflyEffect;

        GameObject glowflyEffectObj;

        /// <summary>
        /// チュートリアルガチャかどうかのフラグを参照する
        /// </summary>
        public bool IsGachaTutorial { private set; get; }
        
        /// <summary>
        /// デバック用　ガチャ課金する
        /// </summary>
        [SerializeField]
        private GameObject debugButton;

        /// <summary>
        /// This function is called by SceneRoot when the scene is ready.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // Runs before the controllers' Initialize, so IsGachaTutorial already holds its value
            // when they run.
            GachaTutorialDecision();
            HudManager.ResetAnchors();
            // The debug button is destroyed on every initialization, so it never stays in the
            // scene.
            Destroy(debugButton);
            gachaPortalCtrl.Initialize();
            gachaTopCtrl.Initialize();
        }

        protected override void OnSceneTransitionFinished()
        {
        }

        /// <summary>
        /// This function is called by SceneRoot just before the scene change happens.
        /// </summary>
        protected override void OnSceneUnloadStarted()
        {
            // Removes the portal controller from the back-key history so no entry outlives the
            // scene.
            HistoryManager.RemoveBackableElem(gachaPortalCtrl);

            CachedResourceManager.Instance.DisposeAllQueue();
            CachedResourceManager.Instance.DisposeAllResource();

            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// ガチャトップの星をピカッとするエフェクトを生成する
        /// </summary>
        public void SpawnGlowflyEffect()
        {
            if(glowflyEffectObj == null)
            {
                // Only one effect exists at a time; repeated calls reuse the existing object.
                glowflyEffectObj = GachaUITools.SpawnPrefab(prefabGlowflyEffect, glowflyEffectParent);
            }
        }

        /// <summary>
        /// ガチャトップの星をピカッとするエフェクトを削除する
        /// </summary>
        public void DestroyGlowflyEffect()
        {
            if (glowflyEffectObj != null)
            {
                // The field is not cleared, but once the destroy takes effect, Unity's overloaded
                // equality makes it compare equal to null, so SpawnGlowflyEffect can create a new
                // effect.
                Destroy(glowflyEffectObj);
            }
        }

        /// <summary>
        /// チュートリアルガチャかどうか判定する
        /// </summary>
        private void GachaTutorialDecision()
        {
            var gachaModel = ModelFacade.Get<GachaModel>();
            var productCount = gachaModel.GetLotProductBoughtQuantity(10001);
            // Example: a bought quantity of 0 makes this a tutorial gacha; a quantity of 1 or more
            // does not.
            IsGachaTutorial = (productCount == 0);
        }
	}
}
