/*
 * Chooses which score-board background is visible and forwards grade changes to the transition.
 * Initialize sets all three backgrounds and both effect layers to zero alpha, then shows exactly
 * one. Rainbow is shown when the threshold's sprite name matches the sprite under BGRainbow,
 * otherwise gold on a match under BGGold, otherwise blue. GradeUpBackground and
 * GradeDownBackground pass the threshold to ChallengeWarFieldTotalPointBGTransition, which picks
 * the clip.
 */
using TeldaRel;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.WarField.Controller.Chain;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Result
{
	/// <summary>
	/// リザルト画面スコア背景更新制御
	/// </summary>
	public class ChallengeWarFieldTotalPointBGController
		: GameBehaviour
	{
		#region -Field
		[SerializeField]
		private GameObject BGBlue;
		[SerializeField]
		private GameObject BGGold;
		[SerializeField]
		private GameObject BGRainbow;
		[SerializeField]
		private GameObject BGGoldEffect;
		[SerializeField]
		private GameObject BGRainbowEffect;

		
		[SerializeField]
		private ChallengeWarFieldTotalPointBGTransition transition;
		#endregion

		#region -Method
		/// <summary>
		/// リザルト画面のスコア背景を更新
		/// </summary>
		public void Initialize(StaticScoreBoardSettingSO.ScoreThreshold scoreThreshold)
		{
			BGBlue.gameObject.GetComponent<AnimatedAlpha>().alpha = 0;
			BGGold.gameObject.GetComponent<AnimatedAlpha>().alpha = 0;
			BGRainbow.gameObject.GetComponent<AnimatedAlpha>().alpha = 0;

			// The effect layers are only zeroed here; nothing in this class raises their alpha.
			BGGoldEffect.GetComponent<AnimatedAlpha>().alpha = 0;
			BGRainbowEffect.GetComponent<AnimatedAlpha>().alpha = 0;

			var spriteName = scoreThreshold.BackgroundSpriteName;
			// Matching uses the first UISprite under each object, so blue is also the fallback for
			// any name that matches neither.
			if(spriteName == BGRainbow.GetComponentInChildren<UISprite>().spriteName)
			{
				BGRainbow.GetComponent<AnimatedAlpha>().alpha = 1;
			}
			else if(spriteName == BGGold.GetComponentInChildren<UISprite>().spriteName)
			{
				BGGold.GetComponent<AnimatedAlpha>().alpha = 1;
			}
			else
			{
				BGBlue.GetComponent<AnimatedAlpha>().alpha = 1;
			}
		}

		/// <summary>
		/// ランクアップアニメーションを再生する。
		/// </summary>
		public void GradeUpBackground(StaticScoreBoardSettingSO.ScoreThreshold scoreThreshold)
		{
			this.transition.PlayGradeUpAnimation(scoreThreshold);
		}

		/// <summary>
		/// ランクダウンアニメーションを再生する。
		/// </summary>
		public void GradeDownBackground(StaticScoreBoardSettingSO.ScoreThreshold scoreThreshold)
		{
			this.transition.PlayGradeDownAnimation(scoreThreshold);
		}
		#endregion
	}
}
