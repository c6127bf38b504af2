/*
 * Shows the high score update effect and returns control when the player confirms. Initialize
 * hides the panel by zeroing its AnimatedAlpha. UpdateHighScore writes the stored HighScore into
 * the label's UINumber and applies the threshold's background sprite and number font.
 * StartAnimation makes the panel visible and starts a routine that pushes this object onto the
 * back-key history, plays a sound, spawns a petal effect and an optional extra effect. The confirm
 * button or the back key pops that entry, fires ConfirmButtonTap, hides the object and fires
 * ShowPointResult.
 */
using System;
using System.Collections;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarField.Controller.Chain;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Result
{
	/// <summary>
	/// ハイスコア更新演出コントロールクラス
	/// </summary>
	public class ChallengeWarFieldResultHighScoreController
		: GameBehaviour, IBackKeyAcceptable
	{
		#region -Enum
		#endregion
		
		#region -Field
		[SerializeField]
		private UILabel highScoreLabel;
		[SerializeField]
		private GameObject particleContainer;
		[SerializeField]
		private GameObject BackgroundGO;

		/// <summary>
		/// Set through HighScore before UpdateHighScore, which reads it into the label.
		/// </summary>
		private int highScore;
		#endregion
		
		#region -Callback
		public Action ShowPointResult = () => {};
		
		public Action ConfirmButtonTap = () => {};
		#endregion
		
		#region -Const
		private const string UpdateHighScoreEffectPrefabPath  = "Prefabs/Common/RankUp/PetalEffect";
		#endregion
		
		#region -Coroutine
		#endregion
		
		#region -Method

		#region [MonoBehaviour] Event function
		#endregion

		#region Callback
		#endregion

		#region public method

		public int HighScore 
		{
			get { return this.highScore; }
			set { this.highScore = value; }
		}
		
		public void Initialize()
		{
			var alpha = this.gameObject.GetComponent<AnimatedAlpha>();
			alpha.alpha = 0;
		}

		/// <summary>
		/// ハイスコア更新演出開始
		/// </summary>
		public void StartAnimation(string effectName)
		{
			var alpha = this.gameObject.GetComponent<AnimatedAlpha>();
			alpha.alpha = 1;
			
			this.StartCoroutine(this.StartAnimationRoutine(effectName));
		}

		private IEnumerator StartAnimationRoutine(string effectName)
		{
			// 戻る禁止スタックをセット
			HistoryManager.PushBackableElem(this);
			
			DeALAudio.Instance.Play("CharacterReinforceSE", "ReinforceSuccess_Huge");
			
			// 花びらパーティクル表示
			var prefab = ParticlePrefabManager.LoadPrefab(UpdateHighScoreEffectPrefabPath);
			// The petal effect is instantiated without a parent, unlike the optional effect, which
			// goes under particleContainer.
			Instantiate(prefab);
			
			// A null or empty effect name skips the extra effect.
			if(string.IsNullOrEmpty(effectName) == false)
			{
				var effectPrefab = ParticlePrefabManager.LoadPrefab(effectName);
				NGUITools.AddChild(this.particleContainer, effectPrefab);
			}
			yield break;
		}

		/// <summary>
		/// ハイスコアを更新
		/// </summary>
		public void UpdateHighScore(StaticScoreBoardSettingSO.ScoreThreshold scoreThreshold)
		{
			var uiNumber = this.highScoreLabel.gameObject.GetComponent<UINumber>();
			uiNumber.SetNumber(this.highScore);
			// GetComponentsInChildren includes BackgroundGO itself; at least two UISprites are
			// needed or indexing throws.
			var uiSprites = this.BackgroundGO.GetComponentsInChildren<UISprite>();
			uiSprites[0].spriteName = scoreThreshold.BackgroundSpriteName;
			uiSprites[1].spriteName = scoreThreshold.BackgroundSpriteName;
			highScoreLabel.bitmapFont = scoreThreshold.NumberFont;
		}
		
		// 戻るスタック開放とリザルト演出開始
		public void OnConfirmButtonTapped()
		{
			HistoryManager.PopBackableElem();
			
			// ConfirmButtonTap fires before the object is hidden, and ShowPointResult fires after.
			this.ConfirmButtonTap();
			
			this.gameObject.SetActive(false);
			this.ShowPointResult();
		}
		
		#endregion

		#region private method
		#endregion

		#region Implementation of IBackKeyAcceptable

		/// <summary>
		/// 承認ボタンタップ時の処理
		/// </summary>
		public void Back()
		{
			this.OnConfirmButtonTapped();
		}

		#endregion
		#endregion
	}
}
