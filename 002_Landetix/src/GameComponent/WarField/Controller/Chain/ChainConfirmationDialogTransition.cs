/*
 * Plays the animations and fills the labels of the chain confirmation dialog for its controller.
 * Setup writes the score, chain count and level, guide texts, starting lives and remaining rounds
 * into the widgets. It also keeps the chain count, next round and both life tables for the cut
 * scenes. The Show, Play and Hide methods each start a coroutine that plays named clips on the
 * dialog Animation in a fixed order, then calls the given callback. Each step is timed by a local
 * waitCount that completion delegates decrement while the coroutine yields frame by frame; steps
 * sharing one count run in parallel. The next-chain cut scene also tints recovering characters,
 * animates lives and rounds to their new values, and fades in the close button. Both hide routines
 * fade it out by playing that clip in reverse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Library;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Score;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using Landetix.Library.Resource;
using TeldaRel;
using TeldaRel.Localize;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
	/// <summary>
	/// チェイン確認ダイアログのTransitionクラスです。
	/// </summary>
	public class ChainConfirmationDialogTransition : GameBehaviour
	{
		#region Variables

		#region SerializeFields

		/// <summary>
		/// ダイアログAnimationです。
		/// </summary>
		[SerializeField]
		private Animation dialogAnimation = null;

		/// <summary>
		/// 閉じるボタンAnimationです。
		/// </summary>
		[SerializeField]
		private Animation closeButtonAnimation = null;

		/// <summary>
		/// 結果ユニットキャラクターアイコンControllerリストです。
		/// </summary>
		[SerializeField]
		private List<ResultUnitCharacterIconController> resultUnitCharacterIconControllers = null;

		/// <summary>
		/// チェインカウントラベルです。
		/// </summary>
		[SerializeField]
		private UILabel chainCountLabel = null;

		/// <summary>
		/// スコアNumberです。
		/// </summary>
		[SerializeField]
		private UINumber scoreNumber = null;

		/// <summary>
		/// スコア背景左側のUISpriteです。
		/// </summary>
		[SerializeField]
		private UISprite scoreBGLeft = null;

		/// <summary>
		/// スコア背景右側のUISpriteです。
		/// </summary>
		[SerializeField]
		private UISprite scoreBGRight = null;

		/// <summary>
		/// StaticScoreBoard設定SOです。
		/// </summary>
		[SerializeField]
		private StaticScoreBoardSettingSO scoreBoardSetting = null;

		/// <summary>
		/// 説明ラベルです。
		/// </summary>
		[SerializeField]
		private UILabel guideLabel = null;

		/// <summary>
		/// チェイン指示ラベルです。
		/// </summary>
		[SerializeField]
		private UILabel chainDirectionLabel = null;

		/// <summary>
		/// Exit説明ラベルです。
		/// </summary>
		[SerializeField]
		private UILabel exitGuideLabel = null;
		
		/// <summary>
		/// チェインカウントテキストフォーマットです。
		/// </summary>
		[SerializeField]
		private string chainCountTextFormat = null;

		/// <summary>
		/// 説明テキストフォーマットです。
		/// </summary>
		[SerializeField]
		private string guideTextFormat = null;

		/// <summary>
		/// チェイン指示テキストフォーマットです。
		/// </summary>
		[SerializeField]
		private string chainDirectionTextFormat = null;

		/// <summary>
		/// 次のチェインカウントラベルです。
		/// </summary>
		[SerializeField]
		private UILabel nextChainCountLabel = null;

		/// <summary>
		/// 演出の次のチェインカウントラベルです。
		/// </summary>
		[SerializeField]
		private UILabel effectNextChainCountLabel = null;

		/// <summary>
		/// highスコアバッチです。
		/// </summary>
		[SerializeField]
		private UISprite highScoreBadge = null;

		/// <summary>
		/// ラウンドのDigitsContainerControllerです。
		/// </summary>
		[SerializeField]
		private RoundDigitsContainerController roundDigitsContainerController = null;
		
		/// <summary>
		/// 回復の前に正常なライフラベルのカラーです。
		/// </summary>
		[SerializeField]
		private Color normalLifeLabelColor;

		/// <summary>
		/// 回復後のライフラベルのカラーです。
		/// </summary>
		[SerializeField]
		private Color recoverLifeLabelColor;

		/// <summary>
		/// ライフラベルカラー変更アニメーションの再生時間です。
		/// </summary>
		[SerializeField]
		private float lifeLabelColorAnimationDuration;

		/// <summary>
		/// ライフラベルカラー変更アニメーションの再生メソッドです。
		/// </summary>
		[SerializeField]
		private UITweener.Method lifeLabelColorAnimationMethod = UITweener.Method.Linear;
		
		/// <summary>
		/// ボタンを含むGameObjectです。
		/// </summary>
		[SerializeField]
		private GameObject buttonContainerGO = null;

		/// <summary>
		/// チェインボタンを含むGameObjectです。
		/// </summary>
		[SerializeField]
		private GameObject chainButtonContainerGO = null;
		
		/// <summary>
		/// Exitチェインボタンを含むGameObjectです。
		/// </summary>
		[SerializeField]
		private GameObject exitChainButtonContainerGO = null;

		/// <summary>
		/// 閉じるボタンを含むGameObjectです。
		/// </summary>
		[SerializeField]
		private GameObject closeButtonContainerGO = null;

		/// <summary>
		/// チェインCountです。
		/// </summary>
		private uint chainCount = 0;

		/// <summary>
		/// チェイン等級です。
		/// </summary>
		private uint chainLevel = 0;

		/// <summary>
		/// 次回のラウンドです。
		/// </summary>
		private uint nextRemainingRound = 0;

		/// <summary>
		/// ライフBySlotIDです。
		/// </summary>
		private Dictionary<byte, uint> lifeBySlotID = null;

		/// <summary>
		/// 回復後のスロットID別ライフディクショナリです。
		/// </summary>
		private Dictionary<byte, uint> lifeAfterRecoveryBySlotID = null;

		#endregion // SerializeFields

		#endregion // Variables

		#region Methods
		
		/// <summary>
		/// 初期化を行います。
		/// </summary>
		public void Initialize()
		{
			// The controller calls this from its Initialize, before PlayShow reaches Setup.
			this.roundDigitsContainerController.Initialize();
		}

		/// <summary>
		/// アニメーションを再生します。
		/// </summary>
		public void PlayAnimation(Animation animationName, string animationClipName, System.Action callback)
		{
			// The call returns immediately, and completion is reported only through callback.
			StartCoroutine(PlayAnimationRoutine(animationName, animationClipName, callback));
		}

		/// <summary>
		/// アニメーションを再生するコルーチンです。
		/// </summary>
		/// <param name="animationName">アニメーション</param>
		/// <param name="animationClipName">アニメーションクリップ名</param>
		/// <param name="callback">アニメーションが終わったら呼ばれるコールバック</param>
		private IEnumerator PlayAnimationRoutine(Animation animationName, string animationClipName, System.Action callback)
		{
			// Playback is polled once per frame. The wait ends when the clip stops or the
			// Animation component is disabled; a disabled component ends it before the first
			// yield.
			animationName.Play(animationClipName);
			while (animationName.enabled && animationName.IsPlaying(animationClipName)) {
				yield return null;
			}

			// A null callback is allowed and skipped.
			if (callback != null) {
				callback();
			}
			
			yield break;
		}
		
		/// <summary>
		/// データをセットアップします。
		/// </summary>
		/// <param name="score">スコア</param>
		/// <param name="isHighScore">スコアの記録更新かどうか</param>
		/// <param name="chainCount">現在のチェインカウント</param>
		/// <param name="chainLevel">現在のチェイン等級</param>
		/// <param name="lifeBySlotID">スロットID別ライフディクショナリ</param>
		/// <param name="lifeAfterRecoveryBySlotID">回復後のスロットID別ライフディクショナリ</param>
		/// <param name="remainingRound">現在の残りのラウンド</param>
		/// <param name="nextRemainingRound">次回の残りのラウンド</param>
		/// <param name="lifeRecoverRate">体力回復率</param>
		/// <param name="extendRound">延長のラウンド</param>
		/// <param name="playerName">プレイヤー名</param>
		public void Setup(
			int score,
			bool isHighScore,
			uint chainCount,
			uint chainLevel,
			Dictionary<byte, uint> lifeBySlotID,
			Dictionary<byte, uint> lifeAfterRecoveryBySlotID,
			uint remainingRound,
			uint nextRemainingRound,
			int lifeRecoverRate,
			uint extendRound,
			string playerName)
		{
			// Kept for the next-chain labels written below and for the two cut scenes.
			this.chainCount = chainCount;
			this.chainLevel = chainLevel;

			var label = this.scoreNumber.CountLabel;

			// The threshold entry for this score supplies the number font and one background
			// sprite for both halves. If no entry matches, the current font and sprites stay as
			// they are.
			StaticScoreBoardSettingSO.ScoreThreshold threshold
				= this.scoreBoardSetting.GetThresholdSetting(score);
			if (threshold != null) {
				label.bitmapFont = threshold.NumberFont;
				this.scoreBGLeft.spriteName = threshold.BackgroundSpriteName;
				this.scoreBGRight.spriteName = threshold.BackgroundSpriteName;
			}

			//スコア
			this.scoreNumber.SetNumber(score, true, true);

			// Shows the badge only for a new record, as the controller decides.
			highScoreBadge.enabled = isHighScore;

			// Shows the pre-recovery lives at once, since immediately is true. The two tables are
			// then kept for the recovery comparison in PlayChainCutSceneRoutine.
			UpdateCharacterLife(lifeBySlotID, true);
			this.lifeBySlotID = lifeBySlotID;
			this.lifeAfterRecoveryBySlotID = lifeAfterRecoveryBySlotID;

			//ラウンド
			roundDigitsContainerController.SetNumber((int)remainingRound);
			// Only the current remaining round is shown now; the next value is animated in during
			// the chain cut scene.
			this.nextRemainingRound = nextRemainingRound;
			
			//チェインCount
			string countText;
			// Counts from 0 to 9 go through ConvertNarrowNumberToWideNumber, while larger counts
			// stay as plain ToString digits. So 7 is converted and 12 is shown as "12".
			if (chainCount > 9) {
				countText = chainCount.ToString();
			} else {
				countText = chainCount.ToString().ConvertNarrowNumberToWideNumber();
			}

			chainCountLabel.text = string.Format(chainCountTextFormat, countText);
			//チェイン等級
			if (chainLevel > 9) {
				// The chain level is appended through a localized text key, using the same cutoff
				// at 9.
				chainCountLabel.text += Text.Get("challenge_war_field.area_count", chainLevel.ToString());
			} else {
				chainCountLabel.text += Text.Get("challenge_war_field.area_count", chainLevel.ToString().ConvertNarrowNumberToWideNumber());
			}
			
			// Both values are converted whatever their number of digits. lifeRecoverRate arrives
			// as a whole percent.
			guideLabel.text = string.Format(guideTextFormat, lifeRecoverRate.ToString().ConvertNarrowNumberToWideNumber(), extendRound.ToString().ConvertNarrowNumberToWideNumber());
			chainDirectionLabel.text = string.Format(chainDirectionTextFormat, playerName);
			
			// Shows the following chain number, so a count of 3 shows 4. PlayExitCutSceneRoutine
			// later overwrites both labels with the count itself.
			nextChainCountLabel.text = (this.chainCount + 1).ToString();
			effectNextChainCountLabel.text = nextChainCountLabel.text;

			// The close button stays hidden until one of the cut scenes turns it on.
			closeButtonContainerGO.SetActive(false);
		}

		/// <summary>
		/// 表示のメソッドです。
		/// 戻り値 : なし
		/// </summary>
		/// <param name="callback">コールバック</param>
		public void Show(System.Action callback)
		{
			// Started by the controller's PlayShow, which waits on callback.
			StartCoroutine(this.ShowRoutine(callback));
		}

		/// <summary>
		/// 表示するコルーチンです。
		/// </summary>
		/// <param name="callback">コールバック</param>
		private IEnumerator ShowRoutine(System.Action callback)
		{
			DeALAudio.Instance.Play("WarField3DSE", "Win");
			
			int waitCount = 0;
			
			// Only one clip runs here; the sound is started just before it.
			waitCount++;
			PlayAnimation(
				dialogAnimation, "ChainConfirmationIn",
				delegate() {
					waitCount--;
				});
			
			while (waitCount > 0) {
				yield return null;
			}
			
			if (callback != null) {
				callback();
			}
		}

		/// <summary>
		/// 現在のチェイン確認のメソッドです。
		/// 戻り値 : なし
		/// </summary>
		/// <param name="callback">コールバック</param>
		public void ShowChainConfirmation(System.Action callback)
		{
			StartCoroutine(this.ShowChainConfirmationRoutine(callback));
		}
		
		/// <summary>
		/// 現在のチェイン確認のコルーチンです。
		/// </summary>
		/// <param name="callback">コールバック</param>
		private IEnumerator ShowChainConfirmationRoutine(System.Action callback)
		{
			// The two clips run one after the other, so the exit panel is fully out before the
			// chain panel comes in.
			int waitCount = 0;
			
			//Exitダイアログを隠す
			waitCount++;
			PlayAnimation(
				dialogAnimation, "ExitChainDialogOut",
				delegate() {
					waitCount--;
				});
			
			while (waitCount > 0) {
				yield return null;
			}
			
			//現在のチェイン確認ダイアログを表示する
			waitCount++;
			PlayAnimation(
				dialogAnimation, "ChainConfirmationDialogIn",
				delegate() {
					waitCount--;
				});
			
			while (waitCount > 0) {
				yield return null;
			}

			if (callback != null) {
				callback();
			}
		}

		/// <summary>
		/// Exit確認のメソッドです。
		/// 戻り値 : なし
		/// </summary>
		/// <param name="callback">コールバック</param>
		public void ShowExitConfirmation(System.Action callback)
		{
			StartCoroutine(this.ShowExitConfirmationRoutine(callback));
		}
		
		/// <summary>
		/// Exit確認のコルーチンです。
		/// </summary>
		/// <param name="callback">コールバック</param>
		private IEnumerator ShowExitConfirmationRoutine(System.Action callback)
		{
			// Mirrors ShowChainConfirmationRoutine: the chain panel leaves completely before the
			// exit panel enters.
			int waitCount = 0;
			
			//現在のチェイン確認ダイアログを隠す
			waitCount++;
			PlayAnimation(
				dialogAnimation, "ChainConfirmationOut",
				delegate() {
					waitCount--;
				});
			
			while (waitCount > 0) {
				yield return null;
			}
			
			//Exitダイアログを表示する
			waitCount++;
			PlayAnimation(
				dialogAnimation, "ExitChainDialogIn",
				delegate() {
					waitCount--;
				});
			
			while (waitCount > 0) {
				yield return null;
			}
			
			if (callback != null) {
				callback();
			}
		}

		/// <summary>
		/// 次のチェインへ進むCutSceneを再生するメソッドです。
		/// </summary>
		/// <param name="callback">コールバック</param>
		public void PlayChainCutScene(System.Action callback)
		{
			// Started by the controller after the yes button. Its callback is what enables the
			// close action there.
			StartCoroutine(this.PlayChainCutSceneRoutine(callback));
		}

		/// <summary>
		/// 次のチェインへ進むCutSceneを再生するコルーチンです。
		/// </summary>
		/// <param name="callback">コールバック</param>
		private IEnumerator PlayChainCutSceneRoutine(System.Action callback)
		{
			//Count
			nextChainCountLabel.text = (chainCount + 1).ToString();
			effectNextChainCountLabel.text = nextChainCountLabel.text;

			int waitCount = 0;
			
			//現在のチェイン確認ダイアログを隠す
			waitCount++;
			PlayAnimation(
				dialogAnimation, "ChainConfirmationOut",
				delegate() {
					waitCount--;
				});
			
			while (waitCount > 0) {
				yield return null;
			}
			
			// The sound starts once the confirmation panel is out and before the direction logo
			// comes in.
			DeALAudio.Instance.Play("BattleSquadHorseSE", "HorseAttackMove_Large");
			
			//チェイン方向ロゴを表示する
			waitCount++;
			PlayAnimation(
				dialogAnimation, "ChainDirectionIn",
				delegate() {
					waitCount--;
				});
			
			while (waitCount > 0) {
				yield return null;
			}

			List<ResultUnitCharacterIconController> recoverUnitControllers = new List<ResultUnitCharacterIconController>();
			// Icons are matched to slot IDs by list position starting at 1, the same way as in
			// UpdateCharacterLifeRoutine.
			byte slotID = 1;
			this.resultUnitCharacterIconControllers.ForEach(
				characterIconController => {
					if (this.lifeBySlotID.ContainsKey(slotID)
					    && this.lifeAfterRecoveryBySlotID.ContainsKey(slotID)) {
						uint character1Life = this.lifeBySlotID[slotID];
						uint character2Life = this.lifeAfterRecoveryBySlotID[slotID];
						// A slot counts as recovering only if it is in both tables, its old life
						// is above 0, and its new life is higher. So 40 → 60 qualifies, while 0 →
						// 50 and 60 → 60 do not.
						if (0 < character1Life
						    && character1Life < character2Life) {
							recoverUnitControllers.Add(characterIconController);
							
							characterIconController.PlayRecoveryEffect();
						}
					}
					
					slotID++;
				});

			//回復ライフラベルカラー
			waitCount = 0;
			recoverUnitControllers.ForEach(
				characterIconController => {
					waitCount++;
					characterIconController.ChangeLifeColor(
						this.recoverLifeLabelColor,
						this.lifeLabelColorAnimationDuration,
						this.lifeLabelColorAnimationMethod,
						delegate() {
							waitCount--;
						});
				});
			
			while (waitCount > 0) {
				yield return null;
			}

			// The recovery sound plays only if at least one icon was tinted.
			if (recoverUnitControllers.Count > 0) {
				DeALAudio.Instance.Play("BattleSkillRepairSE", "SkillRecovery");
			}

			//ライフ・ラウンドを更新
			waitCount = 2;
			UpdateCharacterLife(
				this.lifeAfterRecoveryBySlotID, false,
				delegate() {
					waitCount--;
				});
			StartCoroutine(
				roundDigitsContainerController.ShowNumber(
					(int)nextRemainingRound,delegate() {
						waitCount--;
				}));
			
			while (waitCount > 0) {
				yield return null;
			}
			
			//回復ライフラベルカラーを解除
			waitCount = 0;
			recoverUnitControllers.ForEach(
				characterIconController => {
					waitCount++;
					characterIconController.ChangeLifeColor(
						this.normalLifeLabelColor,
						this.lifeLabelColorAnimationDuration,
						this.lifeLabelColorAnimationMethod,
						delegate() {
							waitCount--;
						});
				});
			
			//ボタンは表示する
			chainButtonContainerGO.SetActive(false);
			// The choice buttons are hidden and only the close button is shown, at full alpha,
			// before the fade plays.
			exitChainButtonContainerGO.SetActive(false);
			closeButtonContainerGO.SetActive(true);
			closeButtonContainerGO.GetComponent<AnimatedAlpha>().alpha = 1;
			
			buttonContainerGO.SetActive(true);
			
			string closeButtonAnimName = "ButtonFade";
			// The hide routines leave ButtonFade at speed -1 and normalizedTime 1, so both are
			// reset here to play forward from the start.
			this.closeButtonAnimation[closeButtonAnimName].speed = 1;
			this.closeButtonAnimation[closeButtonAnimName].normalizedTime = 0;
			this.closeButtonAnimation.Play(closeButtonAnimName);
			
			// PlayAnimation calls Play again on the same clip and waits until it stops.
			waitCount = 1;
			PlayAnimation(
				this.closeButtonAnimation, closeButtonAnimName,
				delegate() {
					waitCount--;
				});

			while (waitCount > 0) {
				yield return null;
			}
			
			if (callback != null) {
				callback();
			}
		}

		/// <summary>
		/// 次のチェインでCutSceneの演出が終わった後に隠すメソッドです。
		/// </summary>
		/// <param name="callback">コールバック</param>
		public void HideAfterChainCutScene(System.Action callback)
		{
			// Runs as the controller's hideTransition after close is pressed on the yes path.
			StartCoroutine(this.HideAfterChainCutSceneRoutine(callback));
		}

		/// <summary>
		/// 次のチェインでCutSceneの演出が終わった後に隠すコルーチンです。
		/// </summary>
		/// <param name="callback">コールバック</param>
		private IEnumerator HideAfterChainCutSceneRoutine(System.Action callback)
		{
			int waitCount = 0;

			//チェイン方向ロゴを隠す
			waitCount++;
			// The direction logo and the close button fade out together. waitCount reaches 2
			// before the loop waits for both.
			PlayAnimation(
				dialogAnimation, "ChainDirectionOut",
				delegate() {
					waitCount--;
				});

			//ボタン
			string closeButtonAnimName = "ButtonFade";
			// Playing ButtonFade at speed -1 from its end runs the fade-in backwards, so the close
			// button fades out.
			this.closeButtonAnimation[closeButtonAnimName].speed = -1;
			this.closeButtonAnimation[closeButtonAnimName].normalizedTime = 1;
			
			waitCount++;
			PlayAnimation(
				this.closeButtonAnimation, closeButtonAnimName,
				delegate() {
					waitCount--;
				});
			
			while (waitCount > 0) {
				yield return null;
			}
			
			if (callback != null) {
				callback();
			}
		}

		/// <summary>
		/// Exitで逃げるCutSceneを行くときに呼ばれるメソッドです。
		/// </summary>
		/// <param name="callback">コールバック</param>
		public void PlayExitCutScene(System.Action callback)
		{
			StartCoroutine(this.PlayExitCutSceneRoutine(callback));
		}
		
		/// <summary>
		/// Exitで逃げるCutSceneを行くときに呼ばれるコルーチンです。
		/// </summary>
		/// <param name="callback">コールバック</param>
		private IEnumerator PlayExitCutSceneRoutine(System.Action callback)
		{
			//Count
			nextChainCountLabel.text = chainCount.ToString();
			// The exit scene shows the count reached, not the next one. With chainCount 3, both
			// labels show 3 where Setup showed 4.
			effectNextChainCountLabel.text = nextChainCountLabel.text;
			
			int waitCount = 0;
			
			//Exitチェイン確認ダイアログを隠す
			waitCount++;
			PlayAnimation(
				dialogAnimation, "ExitChainDialogOut",
				delegate() {
					waitCount--;
				});
			
			while (waitCount > 0) {
				yield return null;
			}
			
			DeALAudio.Instance.Play("WarField3DSE", "Win");
			
			//最終的なスコアのダイアログを表示する
			waitCount++;
			// The final-score panel comes in only after the exit panel has fully left.
			PlayAnimation(
				dialogAnimation, "FinalScoreDialogIn",
				delegate() {
					waitCount--;
				});
			
			while (waitCount > 0) {
				yield return null;
			}
			
			//ボタンは表示する
			chainButtonContainerGO.SetActive(false);
			exitChainButtonContainerGO.SetActive(false);
			closeButtonContainerGO.SetActive(true);
			closeButtonContainerGO.GetComponent<AnimatedAlpha>().alpha = 1;
			
			buttonContainerGO.SetActive(true);
			
			string closeButtonAnimName = "ButtonFade";
			// Resets the clip to play forward from the start. Unlike the chain cut scene, only
			// PlayAnimation starts the clip here.
			this.closeButtonAnimation[closeButtonAnimName].speed = 1;
			this.closeButtonAnimation[closeButtonAnimName].normalizedTime = 0;
			
			waitCount = 1;
			PlayAnimation(
				this.closeButtonAnimation, closeButtonAnimName,
				delegate() {
					waitCount--;
				});
			
			while (waitCount > 0) {
				yield return null;
			}
			
			if (callback != null) {
				callback();
			}
		}
		
		/// <summary>
		/// Exitで逃げるCutSceneの演出が終わった後に隠すメソッドです。
		/// </summary>
		/// <param name="callback">コールバック</param>
		public void HideAfterExitCutScene(System.Action callback)
		{
			StartCoroutine(this.HideAfterExitCutSceneRoutine(callback));
		}
		
		/// <summary>
		/// Exitで逃げるCutSceneの演出が終わった後に隠すコルーチンです。
		/// </summary>
		/// <param name="callback">コールバック</param>
		private IEnumerator HideAfterExitCutSceneRoutine(System.Action callback)
		{
			int waitCount = 0;
			
			//最終的なスコアのダイアログを隠す
			waitCount++;
			// The final-score panel and the close button fade out in parallel, matching
			// HideAfterChainCutSceneRoutine.
			PlayAnimation(
				dialogAnimation, "FinalScoreDialogOut",
				delegate() {
					waitCount--;
				});

			//ボタン
			string closeButtonAnimName = "ButtonFade";
			this.closeButtonAnimation[closeButtonAnimName].speed = -1;
			this.closeButtonAnimation[closeButtonAnimName].normalizedTime = 1;
			
			waitCount++;
			PlayAnimation(
				this.closeButtonAnimation, closeButtonAnimName,
				delegate() {
					waitCount--;
				});
			
			while (waitCount > 0) {
				yield return null;
			}
			
			if (callback != null) {
				callback();
			}
		}

		/// <summary>
		/// キャラクターライフを更新するメソッドです。
		/// 戻り値 : なし
		/// </summary>
		/// <param name="lifeBySlotID">スロットID別ライフディクショナリ</param>
		/// <param name="immediately">ImmediatelyUpdateするかどうか</param>
		/// <param name="callback">コールバック</param>
		private void UpdateCharacterLife(
			Dictionary<byte, uint> lifeBySlotID,
			bool immediately,
			System.Action callback = null)
		{
			// Called with immediately true from Setup, and with false plus a callback from the
			// chain cut scene.
			StartCoroutine(this.UpdateCharacterLifeRoutine(lifeBySlotID, immediately, callback));
		}

		/// <summary>
		/// キャラクターライフを更新するコルーチンです。
		/// </summary>
		/// <param name="lifeBySlotID">スロットID別ライフディクショナリ</param>
		/// <param name="immediately">ImmediatelyUpdateするかどうか</param>
		/// <param name="callback">コールバック</param>
		private IEnumerator UpdateCharacterLifeRoutine(
			Dictionary<byte, uint> lifeBySlotID,
			bool immediately,
			System.Action callback = null)
		{
			int waitCount = 0;

			// Slot IDs follow list position from 1, and only slots present in the table get
			// ChangeLife. The routine waits until every started change has called back. With an
			// empty table nothing is waited for, and callback runs inside the StartCoroutine call.
			byte slotID = 1;
			this.resultUnitCharacterIconControllers.ForEach(
				characterIconController => {
					if (lifeBySlotID.ContainsKey(slotID)) {
						waitCount++;

						characterIconController.ChangeLife(
							lifeBySlotID[slotID],
							immediately,
							delegate() {
								waitCount--;
							});
					}

					slotID++;
				});

			while (waitCount > 0) {
				yield return null;
			}

			if (callback != null) {
				callback();
			}
		}

		#endregion // Methods
	}
}
