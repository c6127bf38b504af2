/*
 * Picks the opening screen of the challenge war field scene from the player's first chain data
 * entry. Each screen is built by a temporary initializer component added to this object. A
 * coroutine polls a completion flag once per frame and then destroys that component. The result
 * screen can hand over to the top screen with fromResult set to true. Cached resources are
 * released both when the scene starts unloading and when a transition finishes.
 */
using System.Collections;
using TeldaRel.Transaction;
using UnityEngine;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.ChallengeWarField.Controller;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Hud;
using Landetix.Library;
using Landetix.GameComponent.ChallengeWarField.Controller.Scene;

namespace Landetix.SceneRoot
{
    /// <summary>
    /// 挑戦の戦場トップのルート
    /// </summary>
    public class ChallengeWarFieldRoot : SceneRoot
    {
        [SerializeField]
        private ChallengeWarFieldTopController topController;
        [SerializeField]
        private ChallengeWarFieldEnterConfirmationController enterConfirmationController;
        [SerializeField]
        private GameObject resultPrefab;

        /// <summary>
        /// シーンの初期化
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            var userWarFieldChainDataEntry = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainData>().GetFirstEntry<UserWarFieldChainDataEntry>();

            // Only two states are handled: no entry shows the top, and FINISHED shows the result. Any
            // other status leaves the scene with neither screen initialized.
            if (userWarFieldChainDataEntry == null) // 未開始
            {
                InitializeTop();
            }
            else if (userWarFieldChainDataEntry.Status == UserWarFieldChainDataEntry.StatusType.FINISHED) // 終了直後表示
            {
                InitializeResult();
            }
        }

        /// <summary>
        /// トップ初期化
        /// </summary>
        /// <param name="fromResult">挑戦の戦場が終わった直後のトップからの遷移か</param>
        private void InitializeTop(bool fromResult = false)
        {
            // The coroutine runs across frames, so Initialize returns before the top screen is
            // ready.
            StartCoroutine(InitializeTopRoutine(fromResult));
        }

        /// <summary>
        /// 挑戦の戦場結果画面初期化
        /// </summary>
        private void InitializeResult()
        {
            StartCoroutine(InitializeResultRoutine());
        }

        /// <summary>
        /// 挑戦の戦場トップの初期化ルーチン
        /// </summary>
        /// <param name="fromResult">挑戦の戦場が終わった直後のトップからの遷移か</param>
        private IEnumerator InitializeTopRoutine(bool fromResult)
        {
            var initialized = false;
            var initializer = gameObject.AddComponent<ChallengeWarFieldInitializer>();
            initializer.Initialize(topController, enterConfirmationController);
            // The callback is the only thing that sets the flag, so the loop below ends only once
            // the initializer reports completion.
            initializer.Process(fromResult, () => initialized = true);
            while (!initialized)
            {
                yield return null;
            }
            // The initializer is removed only after completion, so it stays attached for as long
            // as it is working; if the callback never fires, it remains attached.
            Destroy(initializer);
        }

        /// <summary>
        /// 挑戦の戦場結果画面の初期化ルーチン
        /// </summary>
        private IEnumerator InitializeResultRoutine()
        {
            var initialized = false;
            var initializer = gameObject.AddComponent<ChallengeWarFieldResultInitializer>();
            initializer.Initialize(resultPrefab);
            // The second callback starts a separate top routine with its own initializer,
            // independent of this routine's flag.
            initializer.Process(() => initialized = true, () => InitializeTop(true));
            while (!initialized)
            {
                yield return null;
            }
            Destroy(initializer);
        }

        /// <summary>
        /// シーンが終了する直前
        /// </summary>
        protected override void OnSceneUnloadStarted()
        {
            HudManager.Footer.ResetSceneParameter(Scenes.ChallengeWarField);
            // Queued work is disposed before the cached resources themselves, and
            // UnloadUnusedAssets comes last so that assets the cache no longer references can be
            // freed.
            CachedResourceManager.Instance.DisposeAllQueue();
            CachedResourceManager.Instance.DisposeAllResource();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// シーンの遷移完了時
        /// </summary>
        protected override void OnSceneTransitionFinished()
        {
            // Repeats the unload cleanup without the footer reset or queue disposal, releasing
            // whatever was cached during the transition.
            CachedResourceManager.Instance.DisposeAllResource();
            Resources.UnloadUnusedAssets();
        }
    }
}
