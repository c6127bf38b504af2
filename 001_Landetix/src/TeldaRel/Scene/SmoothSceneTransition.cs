/*
 * Turns the outgoing and incoming stages into timed ramps. Each ramp reports a progress value from
 * 0 to 1 through an overridable hook, advancing by frame time over a serialized duration. The
 * incoming ramp first waits until IsSceneInitFinished is true, which outside code can clear to
 * hold it back.
 */
namespace TeldaRel.Scene
{
    using System.Collections;
    using UnityEngine;

    public abstract class SmoothSceneTransition : SceneTransition
    {
        [SerializeField]
        private float outDuration = 0.2f;
        protected float OutDuration
        {
            get { return this.outDuration; }
        }

        [SerializeField]
        private float inDuration = 0.2f;
        protected float InDuration
        {
            get { return this.inDuration; }
        }

        /// <summary>
        /// Defaults to true, so SceneIn starts at once unless this is set to false beforehand.
        /// </summary>
        bool isSceneInitFinished = true;
        public bool IsSceneInitFinished
        {
            get { return this.isSceneInitFinished; }
            set { this.isSceneInitFinished = value; }
        }

        protected override IEnumerator SceneOut(string sourceSceneName, string targetSceneName)
        {
            this.OnSceneOutProgressUpdate(0f);

            yield return null;

            float elapsedTime = 0f;
            while (elapsedTime < this.outDuration)
            {
                elapsedTime += Time.deltaTime;

                // Clamping caps the last frame at exactly 1. For example, with a duration of 0.2
                // and frame times of 0.15 then 0.1, elapsed goes to 0.15 (progress 0.75), then to
                // 0.25, which is clamped to 0.2 (progress 1.0), and the loop ends; the call after
                // the loop reports 1 again. A zero or negative duration skips the loop, so no
                // division happens and only 0 and 1 are reported.
                float progress = Mathf.Clamp(elapsedTime, 0f, this.outDuration) / this.outDuration;

                this.OnSceneOutProgressUpdate(progress);

                yield return 0;
            }

            this.OnSceneOutProgressUpdate(1f);

            yield return null;
        }

        protected virtual void OnSceneOutProgressUpdate(float progress)
        {
        }

        protected override IEnumerator SceneIn(string sourceSceneName, string targetSceneName)
        {
            // シーンの初期化が終わったかをチェック
            while (this.isSceneInitFinished == false)
            {
                yield return 0;
            }

            this.OnSceneInProgressUpdate(0f);

            yield return null;

            float elapsedTime = 0f;
            while (elapsedTime < this.inDuration)
            {
                elapsedTime += Time.deltaTime;

                float progress = Mathf.Clamp(elapsedTime, 0f, this.inDuration) / this.inDuration;

                this.OnSceneInProgressUpdate(progress);

                yield return 0;
            }

            this.OnSceneInProgressUpdate(1f);

            yield return null;
        }

        protected virtual void OnSceneInProgressUpdate(float progress)
        {
        }
    }
}
