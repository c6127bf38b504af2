/*
 * Runs a scene change as one coroutine in four phases: an outgoing animation, an asynchronous load
 * of an intermediate transition scene, an asynchronous load of the target scene, and an incoming
 * animation. DoTransition records the source and target names and the caller's parameter, then
 * steps the shared phase and progress fields, which subclasses read while their hooks are called
 * at each stage. Subclasses shape the animations through SceneOut and SceneIn, receive load
 * progress through the callback hooks, and can hold the target load open by overriding
 * IsLoadTransitionFinished. TouchGuard is raised when a transition starts and lowered just before
 * the incoming animation.
 */
namespace TeldaRel.Scene
{
    using System.Collections;
    using UnityEngine;
    using Landetix;

    [RequireComponent(typeof(Camera))]
    public abstract class SceneTransition : GameBehaviour, ISceneTransition
    {
        /// <summary>
        /// OUT is the first member, so it is the field's default value; it is also the value
        /// restored after a transition, so it doubles as the idle phase.
        /// </summary>
        protected enum TransitionPhase
        {
            OUT,
            TRANSITION_SCENE_LOADING,
            TARGET_SCENE_LOADING,
            IN
        }

        private string sourceSceneName;
        protected string SourceSceneName
        {
            private set
            {
                this.sourceSceneName = value;
            }
            get
            {
                return this.sourceSceneName;
            }
        }

        private string targetSceneName;
        protected string TargetSceneName
        {
            private set
            {
                this.targetSceneName = value;
            }
            get
            {
                return this.targetSceneName;
            }
        }

        private object sceneSwitchParameter;
        protected object SceneSwitchParameter
        {
            private set
            {
                this.sceneSwitchParameter = value;
            }
            get
            {
                return this.sceneSwitchParameter;
            }
        }

        /// <summary>
        /// Serialized, so a value set in the Inspector replaces this default; this scene is loaded
        /// between the source and target scenes.
        /// </summary>
        [SerializeField]
        private string transitionSceneName = "TransitionScene";

        private TransitionPhase phase;
        protected TransitionPhase Phase
        {
            get { return this.phase; }
        }

        /// <summary>
        /// Only the two loading phases move this from 0 up to 1; during OUT and IN it stays at 0.
        /// </summary>
        private float progress;
        protected float Progress
        {
            get { return this.progress; }
        }

        protected string TransitionSceneName
        {
            get { return this.transitionSceneName; }
        }


        protected virtual void OnDestroy()
        {
        }

        protected virtual void TouchGuard(bool guard)
        {
        }

        protected virtual IEnumerator SceneOut(string sourceSceneName, string targetSceneName)
        {
            yield return null;
        }

        protected virtual IEnumerator SceneIn(string sourceSceneName, string targetSceneName)
        {
            yield return null;
        }

        private IEnumerator LoadTransitionScene(string sourceSceneName, string targetSceneName)
        {
            this.OnSceneLoadCallback(Phase, this.Progress, sourceSceneName, targetSceneName);

            // トランジションシーンを読み込んでいる間
            var opLoadTransitionScene = Application.LoadLevelAsync(this.TransitionSceneName);
            // Polls once per frame through yield return 0 and reports the operation's progress
            // until it reaches 1; the yield on the operation below then waits for it to complete.
            while (opLoadTransitionScene.progress < 1.0f)
            {
                // 進行度を更新
                this.progress = opLoadTransitionScene.progress;

                // 進行度更新をコールバック
                this.OnTransitionSceneLoadProgressUpdate(this.Progress);

                yield return 0;
            }


            // トランジションシーンの読込完了を待機
            yield return opLoadTransitionScene;

            // 進行度を更新
            this.progress = 1f;

            // 進行度更新をコールバック
            this.OnTransitionSceneLoadProgressUpdate(this.Progress);

            // The callback fires at both the start and the end of each load with the same phase,
            // so handlers tell the two apart by progress: 0 at the start and 1 at the end.
            this.OnSceneLoadCallback(Phase, this.Progress, sourceSceneName, targetSceneName);

            yield return null;
        }

        private IEnumerator LoadTargetScene(string sourceSceneName, string targetSceneName)
        {
            this.OnSceneLoadCallback(Phase, this.Progress, sourceSceneName, targetSceneName);

            // シーンを読み込んでいる間
            var opLoadTargetScene = Application.LoadLevelAsync(targetSceneName);
            while (opLoadTargetScene.progress < 1.0f)
            {
                // 進行度を更新
                this.progress = opLoadTargetScene.progress;

                // 進行度更新をコールバック
                this.OnTargetSceneLoadProgressUpdate(this.Progress);

                yield return 0;
            }

            // シーンの読込完了を待機
            yield return opLoadTargetScene;

            // 進行度を更新
            this.progress = 1f;

            // 進行度更新をコールバック
            this.OnTargetSceneLoadProgressUpdate(this.Progress);

            this.OnSceneLoadCallback(Phase, this.Progress, sourceSceneName, targetSceneName);

            // After the target scene has loaded, this loop holds until IsLoadTransitionFinished
            // reports true; with the default getter it passes at once.
            while (this.IsLoadTransitionFinished == false)
            {
                // トランジションシーンのロード完了を待機
                yield return 0;
            }

            yield return null;
        }

        protected virtual void OnSceneLoadCallback(TransitionPhase phase, float progress, string sourceSceneName, string targetSceneName)
        {
        }

        protected virtual void OnTransitionSceneLoadProgressUpdate(float progress)
        {
        }

        protected virtual void OnTargetSceneLoadProgressUpdate(float progress)
        {
        }

        protected virtual void OnTransitionStart(string sourceSceneName, string targetSceneName, object parameter)
        {
        }

        protected virtual void OnTargetSceneLoaded(string sourceSceneName, string targetSceneName, object parameter)
        {
        }

        protected virtual void OnTransitionEnd(string sourceSceneName, string targetSceneName, object parameter)
        {
        }

        /// <summary>
        /// Subclasses override this to keep LoadTargetScene, and so the whole transition, waiting
        /// after the target scene has loaded.
        /// </summary>
        protected virtual bool IsLoadTransitionFinished
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Nothing runs until this is iterated, so it must be run as a coroutine. Each stage starts
        /// as a nested coroutine, and the next stage waits for it to finish.
        /// </summary>
        public IEnumerator DoTransition(string targetSceneName, object parameter)
        {
            this.TouchGuard(true);

            this.SceneSwitchParameter = parameter;

            // Read before any load, so it names the scene that was active when the transition
            // started.
            this.SourceSceneName = Application.loadedLevelName;
            this.TargetSceneName = targetSceneName;
            this.phase = TransitionPhase.OUT;
            this.progress = 0f;

            this.OnTransitionStart(this.SourceSceneName, this.TargetSceneName, this.SceneSwitchParameter);

            yield return 0;

            yield return this.StartCoroutine(this.SceneOut(this.SourceSceneName, this.TargetSceneName));

            yield return 0;
            this.phase = TransitionPhase.TRANSITION_SCENE_LOADING;
            this.progress = 0f;
            yield return this.StartCoroutine(this.LoadTransitionScene(this.SourceSceneName, this.TargetSceneName));

            yield return 0;
            this.phase = TransitionPhase.TARGET_SCENE_LOADING;
            this.progress = 0f;
            yield return this.StartCoroutine(this.LoadTargetScene(this.SourceSceneName, this.TargetSceneName));

            this.OnTargetSceneLoaded(this.SourceSceneName, this.TargetSceneName, this.SceneSwitchParameter);

            yield return 0;
            // The guard is released before SceneIn runs, not after the transition ends.
            this.TouchGuard(false);
            this.phase = TransitionPhase.IN;
            this.progress = 0f;
            yield return this.StartCoroutine(this.SceneIn(this.SourceSceneName, this.TargetSceneName));

            yield return 0;

            this.OnTransitionEnd(this.SourceSceneName, this.TargetSceneName, this.SceneSwitchParameter);
            // Restores the idle phase, which PostRenderSceneTransition treats as an effect phase.
            this.phase = TransitionPhase.OUT;

            yield return null;
        }

        /// <summary>
        /// Succeeds only during IN, where it calls OnTransitionEnd and returns true. It does not
        /// stop the running DoTransition or change the phase. In any other phase it returns false
        /// and does nothing.
        /// </summary>
        public virtual bool Cancel()
        {
            if (this.Phase != TransitionPhase.IN)
            {
                return false;
            }

            this.OnTransitionEnd(this.SourceSceneName, this.TargetSceneName, this.SceneSwitchParameter);

            return true;
        }
    }
}
