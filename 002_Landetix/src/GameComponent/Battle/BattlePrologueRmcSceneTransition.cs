/*
 * Runs a rank match scene change as a versus cut-in drawn over a capture of the outgoing screen,
 * step for step like BattleProloguePvpSceneTransition except that the battle setup is read from
 * the RankMatch key and the setup's rival flag is passed on to the controller. OnTransitionStart
 * chooses how the load is judged finished, starts the capture and tells active scene roots the
 * unload has begun. SceneOut waits for the capture, spawns and initializes the versus prefab and
 * plays its out animation. SceneIn plays the in animation, removes the prefab and, for "Battle",
 * marks the battle info's prologue transition finished.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Scene;
using UnityEngine;
using Landetix.Model.Battle;
using Landetix.GameComponent.Battle.Prologue;

namespace Landetix.GameComponent.Battle
{
    public class BattlePrologueRmcSceneTransition : SceneTransition
    {
        [SerializeField]
        public GameObject vsScenePrefab;

        private GameObject vsSceneObject;

        /// <summary>
        /// Assigned in SetParameter after the prefab is spawned; SceneOut and SceneIn drive the
        /// cut-in through it.
        /// </summary>
        private IBattlePrologueController battlePrologueController;

        /// <summary>
        /// Holds the outgoing screen once ScreenCapture finishes; null until then, which is what
        /// InitializeIter waits on.
        /// </summary>
        private Texture tex;

        [SerializeField]
        private float outDuration = 0.2f;

        [SerializeField]
        private float inDuration = 0.2f;

        /// <summary>
        /// Picked per transition in OnTransitionStart, depending on whether the target is "Battle".
        /// </summary>
        private System.Func<bool> isLoadTransitionFinishedFunc;

        protected float OutDuration
        {
            get
            {
                return outDuration;
            }
        }

        protected float InDuration
        {
            get
            {
                return inDuration;
            }
        }

        #region SceneTransition members

        protected override bool IsLoadTransitionFinished
        {
            get
            {
                // For "Battle" the predicate stays false until BattleGameInfo exists and its
                // IsLoadingCompleted is true; for other targets it returns true immediately.
                return isLoadTransitionFinishedFunc.Invoke();
            }
        }

        protected override void OnTransitionEnd(string sourceSceneName, string targetSceneName, object parameter)
        {
            // Notifies every active SceneRoot found in the loaded scenes; inactive ones are not
            // returned by FindObjectsOfType.
            Landetix.SceneRoot.SceneRoot[] roots = GameObject.FindObjectsOfType<Landetix.SceneRoot.SceneRoot>();
            foreach (Landetix.SceneRoot.SceneRoot r in roots)
            {
                r.SceneTransitionFinished();
            }
        }

        protected override void OnTransitionStart(string sourceSceneName, string targetSceneName, object parameter)
        {
            // 対戦と切り替える場合は、対戦データのロードが終わるまで遷移を完了しない
            if (targetSceneName == "Battle")
            {
                isLoadTransitionFinishedFunc = () =>
                {
                    // 切り替え先が対戦シーンなら対戦ゲーム情報が存在しない時は遷移が終わらない
                    if (BattleSceneSingletonBase<BattleGameInfo>.Instance == null)
                    {
                        return false;
                    }

                    return BattleSceneSingletonBase<BattleGameInfo>.Instance.IsLoadingCompleted;
                };
            }
            else
            {
                // 対戦と切り替える以外の場合は、ロードが終了したらすぐに遷移を完了する
                isLoadTransitionFinishedFunc = () =>
                {
                    return true;
                };
            }

            base.OnTransitionStart(sourceSceneName, targetSceneName, parameter);

            // Started without waiting, so the capture lands at the end of this frame while the
            // transition carries on.
            StartCoroutine(ScreenCapture());

            Landetix.SceneRoot.SceneRoot[] roots = GameObject.FindObjectsOfType<Landetix.SceneRoot.SceneRoot>();
            foreach (Landetix.SceneRoot.SceneRoot r in roots)
            {
                r.SceneUnloadStarted();
            }
        }
        #endregion

        /// <summary>
        /// Polls once per frame until the capture exists, then spawns and initializes the versus
        /// screen with it.
        /// </summary>
        private IEnumerator InitializeIter()
        {
            while (tex == null)
            {
                yield return 0;
            }

            SetParameter();

            yield return 0;
        }

        private void SetParameter()
        {
            // A missing setup or a missing player leaves the controller unset and spawns nothing.
            BattleInitParam initParam = GetBattleInitParam();
            if (initParam != null)
            {
                IBattlePlayerBase playerA = initParam.PlayerAInterface;
                IBattlePlayerBase playerB = initParam.PlayerBInterface;

                if (playerA == null || playerB == null)
                {
                    return;
                }

                Side firstSide = initParam.FirstAttackingSide;
                bool isFirstA = false;

                // isFirstA is true only when player A's side is the side that attacks first.
                if (firstSide == playerA.GetSide())
                {
                    isFirstA = true;
                }

                // ランマッチか？ フラグ取得
                bool isRival = initParam.IsRankMatchRival;

                // VSSceneControllerを作る
                GameObject gameObject = NGUITools.AddChild(this.gameObject, vsScenePrefab);

                // Initialize
                BattleProloguePvpController vsController = gameObject.GetComponent<BattleProloguePvpController>();
                vsController.Initialize(playerA, playerB, isFirstA);
                // The controller puts the capture on its back material and destroys that
                // material's texture in its own OnDestroy.
                vsController.SetBackTexture(GetBackTexture());
                // With the flag set, the controller's out animation shows its rival name object,
                // labelled with player B's name, instead of the top name.
                vsController.SetRival(isRival);

                battlePrologueController = vsController;
                vsSceneObject = gameObject;
            }
        }

        private BattleInitParam GetBattleInitParam()
        {
            // 初期化直後の場合があるので、入れ替わりの可能性を考慮
            List<string> checkPair = new List<string>();
            checkPair.Add("RankMatch.BattleInitParam");

            object objValue = null;

            foreach (string S in checkPair)
            {
                // Looks up each key in list order and returns the first non-null stored value cast
                // to BattleInitParam, or null when none is found.
                objValue = TeldaRel.Transaction.HeapManager.Get(S);

                if (null != objValue)
                {
                    return (BattleInitParam)objValue;
                }
            }

            return null;
        }

        private Texture GetBackTexture()
        {
            return tex;
        }

        #region SceneTransition abstract members

        protected override IEnumerator SceneOut(string sourceSceneName, string targetSceneName)
        {
            // Stepped manually, one MoveNext per yielded frame, so the capture wait and setup run
            // inside SceneOut.
            IEnumerator iter = InitializeIter();

            while (iter.MoveNext())
            {
                yield return 0;
            }

            // Relies on SetParameter having created the controller before the out animation
            // starts.
            yield return StartCoroutine(battlePrologueController.StartSceneOut());

            yield return 0;
        }

        protected override IEnumerator SceneIn(string sourceSceneName, string targetSceneName)
        {
            if (targetSceneName == "Battle")
            {
                // 対戦開始シーンへ遷移する場合は、対戦ゲーム情報の初期化が終るまで待機する
                while (BattleSceneSingletonBase<BattleGameInfo>.Instance == null)
                {
                    yield return 0;
                }

                yield return StartCoroutine(battlePrologueController.StartSceneIn());

                // 対戦ゲーム情報の初期化が終るまで待機する
                while (BattleSceneSingletonBase<BattleGameInfo>.Instance == null)
                {
                    yield return 0;
                }

                // Unity's overloaded bool check skips Destroy both when the object was never
                // created and when it is already destroyed.
                if (vsSceneObject)
                {
                    Destroy(vsSceneObject);
                }

                if (BattleSceneSingletonBase<BattleGameInfo>.Instance != null)
                {
                    // Set only for a "Battle" target, after the in animation ends and the versus
                    // object is destroyed.
                    BattleSceneSingletonBase<BattleGameInfo>.Instance.IsFinishedPrologueTransition = true;
                }
            }
            else
            {
                yield return StartCoroutine(battlePrologueController.StartSceneIn());

                if (vsSceneObject)
                {
                    Destroy(vsSceneObject);
                }
            }

            yield return null;
        }

        private IEnumerator ScreenCapture()
        {
            // レンダリングが完了したフレームの最後まで待機する
            yield return new WaitForEndOfFrame();

            int width = Screen.width;
            int height = Screen.height;
            // Sized to the current screen, e.g. 1280 by 720 gives a 1280 by 720 RGB24 texture
            // without mipmaps; ReadPixels reads the finished frame and Apply uploads it.
            Texture2D texure = new Texture2D(width, height, TextureFormat.RGB24, false);
            texure.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texure.Apply();

            tex = texure;
            yield return 0;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Releases references only; destroying the captured texture is left to the
            // controller's OnDestroy.
            tex = null;
            vsSceneObject = null;
        }
        #endregion
    }
}
