/*
 * Plays the "ResultAllOut" clip from its beginning at normal speed and calls back when it ends.
 * AllOut starts AllOutRoutine, which raises a wait counter, rewinds the clip and starts it through
 * PlayAnimation. PlayAnimationRoutine waits frame by frame until the Animation component is
 * disabled or the clip stops, then lowers the counter through its callback. AllOutRoutine then
 * calls the caller's callback if one was given. Initialize does nothing.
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
	/// レイドリザルト画面のトランジション処理クラス
	/// </summary>
	public class ChallengeWarFieldResultTransition : GameBehaviour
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
			
			// If the Animation component is disabled before the clip ends, the wait ends early and
			// the callback still runs.
			while(animationName.enabled && animationName.IsPlaying(animationClipName))
			{
				yield return null;
			}
			
			if(callback != null)
			{
				callback();
			}
		}
		
		public void AllOut(Action callback)
		{
			StartCoroutine(this.AllOutRoutine(callback));
		}
		
		private IEnumerator AllOutRoutine(Action callback)
		{
			int waitCount = 0;
			
			// アニメーション終了まで待つ
			{
				waitCount++;

				string clipName = "ResultAllOut";
		
				var resultAnimState = resultAnimation[clipName];
				resultAnimState.normalizedTime = 0;
				resultAnimState.speed = 1;
				
				this.PlayAnimation(this.resultAnimation, clipName, () =>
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

		#region private method
		#endregion

		#endregion
		
		#region -Field

		[SerializeField]
		private Animation resultAnimation; // リザルト

		#endregion
	}
}
