/*
 * Plays the reward dialog's open and close animation and reports when it is done through a
 * callback. Show and Hide both run the RewardsDialogFade clip on rewardViewAnimation: Show plays
 * it forward from the start, and Hide plays it backward from the end. Both go through
 * PlayAnimation, which polls every frame until the clip stops. Each routine counts the animations
 * still pending and calls back only when that count reaches zero.
 */
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
    public class ChallengeWarFieldRewardTransition : GameBehaviour
    {
        [SerializeField] private Animation rewardViewAnimation;
        [SerializeField] private Animation rewardContentAnimation;
        [SerializeField] private Animation rewardItemAnimation;

		public void Initialize()
		{
		}

		public void PlayAnimation(Animation animationName, string animationClipName, System.Action callback) {

			StartCoroutine(PlayAnimationRoutine(animationName, animationClipName, callback));

		}

		private IEnumerator PlayAnimationRoutine(Animation animationName, string animationClipName, System.Action callback) {

			animationName.Play(animationClipName);

			// Waiting also ends if the Animation component is disabled, so the callback still
			// fires in that case.
			while (animationName.enabled && animationName.IsPlaying(animationClipName)) {
				
				yield return null;
			
			}

			if (callback != null) {
				callback();
			}

			yield break;
		}

		public void Show(System.Action callback)
        {
            StartCoroutine(ShowRoutine(callback));
        }

        private IEnumerator ShowRoutine(System.Action callback)
        {
			// Counts the animations still running. Each started animation decrements it in its own
			// callback, and the loop below waits for zero.
			int waitCount = 0;

			waitCount++;
			// スコア報酬を画面に表示する
			{
			
				var clipName = "RewardsDialogFade";

				// アニメーション開始時時刻を開始時間＝０に設定
				var rewardViewAnimState = this.rewardViewAnimation [clipName];
				// Resets the clip to its first frame at normal speed, so a repeated Show replays
				// the clip in full.
				rewardViewAnimState.normalizedTime = 0.0f;
				rewardViewAnimState.speed = 1.0f;

				this.PlayAnimation(rewardViewAnimation, clipName, () => {
					waitCount--;
				});
			}

			while (waitCount > 0) {

				yield return null;
			
			}

			if (callback != null)
            {
                callback();
            }
        }

        public void Hide(System.Action callback)
        {
            StartCoroutine(HideRoutine(callback));
        }

        private IEnumerator HideRoutine(System.Action callback)
        {
			int waitCount = 0;

			waitCount++;
			{
				var clipName = "RewardsDialogFade";

				var rewardViewAnimState = this.rewardViewAnimation [clipName];
				// Starting at the end with speed -1 plays the same clip backwards, which closes
				// the view.
				rewardViewAnimState.normalizedTime = 1.0f;
				rewardViewAnimState.speed = -1.0f;

				this.PlayAnimation(rewardViewAnimation, clipName, () => {
					waitCount--;
				});
			}

			while (waitCount > 0) {

				yield return null;

			}

            if (callback != null)
            {
                callback();
            }
        }
    }
}
