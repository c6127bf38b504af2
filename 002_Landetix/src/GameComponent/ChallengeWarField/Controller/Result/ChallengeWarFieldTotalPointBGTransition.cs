/*
 * Plays score-board grade-change clips on one Animation component, choosing the clip from the
 * threshold's background sprite name. Grading up to gold or rainbow, and down to blue or gold,
 * each start a routine. Each routine raises a wait counter, rewinds its clip, sets 1.2x speed,
 * starts the clip through PlayAnimation, and waits until the counter returns to zero. Any other
 * sprite name plays nothing. No callback is passed back, so callers get no notice when a clip
 * ends.
 */
using System;
using System.Collections;
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarField.Controller.Chain;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Result
{
	/// <summary>
	/// ChallengeWarFieldResultコントローラーのからのみ呼ばれるクラス
	/// </summary>
	public class ChallengeWarFieldTotalPointBGTransition : GameBehaviour
	{
		#region -Field

		[SerializeField]
		private Animation totalPointBGAnimation;

		#endregion

		#region -Method
		public void Initialize()
		{
			return;
		}

		/// <summary>
		/// ランクアップ演出を再生する。
		/// </summary>
		public void PlayGradeUpAnimation(StaticScoreBoardSettingSO.ScoreThreshold scoreThreshold)
		{
			// Exact string match: "ScoreBGGold" plays ResultScoreBoardChangeGold and
			// "ScoreBGRainbow" plays ResultScoreBoardChangeRainbow; any other name plays nothing.
			if(scoreThreshold.BackgroundSpriteName == "ScoreBGGold")
			{
				StartCoroutine(GradeUpGoldRoutine());
			}
			else if(scoreThreshold.BackgroundSpriteName == "ScoreBGRainbow")
			{
				StartCoroutine(GradeUpRainbowRoutine());
			}
		}

		/// <summary>
		/// ランクダウン演出を再生する。
		/// </summary>
		public void PlayGradeDownAnimation(StaticScoreBoardSettingSO.ScoreThreshold scoreThreshold)
		{
			// "ScoreBGBlue" plays ResultScoreBoardDownBlue and "ScoreBGGold" plays
			// ResultScoreBoardDownGold; a rainbow target plays nothing.
			if(scoreThreshold.BackgroundSpriteName == "ScoreBGBlue")
			{
				StartCoroutine(GradeDownBlueRoutine());
			}
			else if(scoreThreshold.BackgroundSpriteName == "ScoreBGGold")
			{
				StartCoroutine(GradeDownGoldRoutine());
			}
		}
		#region Animation
		public void PlayAnimation(Animation animationName, string animationClipName, Action callback)
		{
			StartCoroutine(this.PlayAnimationRoutine(animationName, animationClipName, callback));
		}
		
		private IEnumerator PlayAnimationRoutine(Animation animationName, string animationClipName, Action callback)
		{
			animationName.Play(animationClipName);
			
			// The loop ends when the component is disabled or the clip stops, and the callback
			// then runs in either case.
			while(animationName.enabled && animationName.IsPlaying(animationClipName))
			{
				yield return null;
			}
			
			if(callback != null)
			{
				callback();
			}
		}
		
		/// <summary>
		/// ゴールド化更新
		/// </summary>
		private IEnumerator GradeUpGoldRoutine()
		{
			// The counter goes from 0 to 1 before the clip starts and back to 0 in the completion
			// lambda, which ends the routine.
			int waitCount = 0;

			// アニメーション終了まで待つ
			{
				waitCount++;

				string clipName = "ResultScoreBoardChangeGold";
		
				var totalPointBGAnimState = totalPointBGAnimation[clipName];
				totalPointBGAnimState.normalizedTime = 0;
				// At 1.2x speed the clip lasts about 83% of its authored length (1 / 1.2).
				totalPointBGAnimState.speed = 1.2f;
				
				this.PlayAnimation(this.totalPointBGAnimation, clipName, () =>
				{
					waitCount--;
				});
			}

			while(waitCount > 0)
			{
				yield return null;
			}
		}
		
		/// <summary>
		/// 虹化更新
		/// </summary>
		private IEnumerator GradeUpRainbowRoutine()
		{
			int waitCount = 0;

			// アニメーション終了まで待つ
			{
				waitCount++;

				string clipName = "ResultScoreBoardChangeRainbow";
		
				var totalPointBGAnimState = totalPointBGAnimation[clipName];
				totalPointBGAnimState.normalizedTime = 0;
				totalPointBGAnimState.speed = 1.2f;
				
				this.PlayAnimation(this.totalPointBGAnimation, clipName, () =>
				{
					waitCount--;
				});
			}
			
			while(waitCount > 0)
			{
				yield return null;
			}
		}
		
		/// <summary>
		/// 青化更新
		/// </summary>
		private IEnumerator GradeDownBlueRoutine()
		{
			int waitCount = 0;

			// アニメーション終了まで待つ
			{
				waitCount++;

				// The setup matches the other three routines: rewind, 1.2x speed, then wait; only
				// the clip name differs.
				string clipName = "ResultScoreBoardDownBlue";
		
				var totalPointBGAnimState = totalPointBGAnimation[clipName];
				totalPointBGAnimState.normalizedTime = 0;
				totalPointBGAnimState.speed = 1.2f;
				
				this.PlayAnimation(this.totalPointBGAnimation, clipName, () =>
				{
					waitCount--;
				});
			}

			while(waitCount > 0)
			{
				yield return null;
			}
		}
		
		/// <summary>
		/// ゴールド化更新
		/// </summary>
		private IEnumerator GradeDownGoldRoutine()
		{
			int waitCount = 0;

			// アニメーション終了まで待つ
			{
				waitCount++;

				string clipName = "ResultScoreBoardDownGold";
		
				var totalPointBGAnimState = totalPointBGAnimation[clipName];
				totalPointBGAnimState.normalizedTime = 0;
				totalPointBGAnimState.speed = 1.2f;
				
				this.PlayAnimation(this.totalPointBGAnimation, clipName, () =>
				{
					waitCount--;
				});
			}

			while(waitCount > 0)
			{
				yield return null;
			}
		}
		#endregion

		#endregion
	}
}
