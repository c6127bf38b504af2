/*
 * Plays the bonus panel's "BonusPanelIn" clip from its start at normal speed and reports when it
 * ends. Show starts ShowRoutine, which raises a wait counter, rewinds the clip and starts it
 * through PlayAnimation. PlayAnimationRoutine polls each frame until the Animation component is
 * disabled or the clip stops, then runs the lambda that lowers the counter. ShowRoutine polls the
 * counter until it is zero and then calls the caller's callback if one was given. Initialize does
 * nothing.
 */
using System;
using System.Collections;
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Result
{
	/// <summary>
	/// レイドリザルト画面のボーナス演出トランジション処理クラス
	/// </summary>
	public class ChallengeWarFieldResultBonusTransition : GameBehaviour
	{
		#region -Field
		#endregion
		
		#region -Callback
		#endregion
		
		#region -Method

		#region [MonoBehaviour] Event function
		#endregion

		#region public method

		public void Initialize()
		{
			return;
		}
		
		#region Animation
		public void PlayAnimation(Animation animationName, string animationClipName, Action callback)
		{
			StartCoroutine(this.PlayAnimationRoutine(animationName, animationClipName, callback));
		}
		
		private IEnumerator PlayAnimationRoutine(Animation animationName, string animationClipName, Action callback)
		{
			animationName.Play(animationClipName);
			
			// If the Animation component is disabled, the wait ends at once and the callback still
			// runs, so completion is reported either way.
			while(animationName.enabled && animationName.IsPlaying(animationClipName))
			{
				yield return null;
			}
			
			if(callback != null)
			{
				callback();
			}
		}

		#endregion

		#endregion

		#region private method
		#region Animation

		#region ボーナスポップ

		public void Show(Action callback)
		{
			StartCoroutine(this.ShowRoutine(callback));
		}
		
		private IEnumerator ShowRoutine(Action callback)
		{
			// The counter is raised once per clip started, so with this single clip it goes 0 to 1
			// and back to 0 when the clip ends.
			int waitCount = 0;
			
			// アニメーション終了まで待つ
			{
				waitCount++;

				string clipName = "BonusPanelIn";
		
				var bonusPanelAnimState = bonusPanelAnimation[clipName];
				// Rewinding to 0 makes the clip replay from the beginning even after an earlier
				// run.
				bonusPanelAnimState.normalizedTime = 0;
				bonusPanelAnimState.speed = 1;
				
				this.PlayAnimation(this.bonusPanelAnimation, clipName, () =>
				{
					waitCount--;
				});
			}

			while(waitCount > 0)
			{
				yield return null;
			}
			
			if(callback != null)
			{
				callback();
			}
		}
		#endregion

		#endregion
		#endregion

		#endregion
		
		#region -Field

		[SerializeField]
		private Animation bonusPanelAnimation;

		#endregion
	}
}
