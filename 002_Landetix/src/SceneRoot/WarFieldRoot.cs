    /*
     * Sets up the war field scene. Initialize starts a coroutine that picks an initializer by
     * whether a chain setting entry exists, runs it to completion, copies its three outputs and
     * destroys it. The outputs decide the next step: a requested transition scene wins, a missing
     * war field falls back to City, and otherwise the war field runs. Cached resources are
     * released when the scene starts unloading and after a transition finishes.
     */
    using Landetix.GameComponent.WarField.Scene;
namespace Landetix.SceneRoot
{
    using TeldaRel;
    using Landetix.Dao.PlayerData;
    using Landetix.Dao.MasterData;
    using Landetix.GameComponent.Common;
    using Landetix.GameComponent.Common.UI;
    using Landetix.GameComponent.WarField.Model;
    using Landetix.GameComponent.WarFieldResult;
    using Landetix.Library;
    using Landetix.Model;
    using System;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// シーンSceneRootの実装クラス
    /// </summary>
    public class WarFieldRoot : SceneRoot
    {
        public WarFieldRoot()
            : base() 
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            this.StartCoroutine(this.InitializeRoutine());
        }

        private IEnumerator InitializeRoutine()
        {
            IWarField warField = null;
            Scenes? transitionScene = null;
            string transitionPrefab = null;

            // A stored chain setting entry selects ChainedWarFieldInitializer; with none,
            // WarFieldInitializer is used. Both provide the same three results.
            var chainSettingData = TeldaRel.Transaction.Dao.GetInstance<Landetix.Dao.PlayerData.UserWarFieldChainSettingData>().GetFirstEntry<Landetix.Dao.PlayerData.UserWarFieldChainSettingDataEntry>();
            if (chainSettingData == null)
            {
                var initializer = this.gameObject.AddComponent<WarFieldInitializer>();
                yield return this.StartCoroutine(initializer.ProcessRoutine());

                warField = initializer.WarField;
                transitionScene = initializer.TransitionScene;
                transitionPrefab = initializer.TransitionPrefab;
                UnityEngine.Object.Destroy(initializer);
            }
            else
            {
                var initializer = this.gameObject.AddComponent<ChainedWarFieldInitializer>();
                yield return this.StartCoroutine(initializer.ProcessRoutine());
    
                warField = initializer.WarField;
                transitionScene = initializer.TransitionScene;
                transitionPrefab = initializer.TransitionPrefab;
                UnityEngine.Object.Destroy(initializer);
            }

            // A transition scene takes priority even when a war field was built. City is the
            // fallback only when neither exists.
            if (transitionScene != null)
            {
                this.StartCoroutine(this.SwitchSceneRoutine(transitionScene.Value, transitionPrefab));
            }
            else if (warField == null)
            {
                this.StartCoroutine(this.SwitchSceneRoutine(Scenes.City, string.Empty));
            }
            else
            {
                warField.Run();
            }
        }

        /// <summary>
        /// On unload, queued and cached resources are disposed before Unity drops unused assets.
        /// </summary>
        protected override void OnSceneUnloadStarted()
        {
            CachedResourceManager.Instance.DisposeAllQueue();
            CachedResourceManager.Instance.DisposeAllResource();
            Resources.UnloadUnusedAssets();
        }

        protected override void OnSceneTransitionFinished()
        {
            CachedResourceManager.Instance.DisposeAllResource();
            Resources.UnloadUnusedAssets();
        }

        private IEnumerator SwitchSceneRoutine(Scenes scene, string transitionPrefab)
        {
            // 1フレームずらしておかないと、何故かない株progressbarが消えない。
            yield return null;

            int tryCount = 0;
            // A false result from SwitchScene is retried every 0.2 seconds. The 50th failed call
            // throws, which is about 9.8 seconds of waiting after the first attempt.
            while (!SceneSwitcher.SwitchScene(scene, null, transitionPrefab))
            {
                tryCount++;
                if (tryCount >= 50)
                {
                    throw new System.Exception("SceneSwitcher.SwitchScene failed.");
                }

                yield return new WaitForSeconds(0.2f);
            }
        }

    }
}
