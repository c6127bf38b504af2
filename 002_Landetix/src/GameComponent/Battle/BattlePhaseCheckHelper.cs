/*
 * Phase "check_helper" asks the battle operator to add a helper character. If one is added, it
 * plays the join presentation in order: cut-in, helper icon animation, swap of the dead
 * character's icon for the helper's, and a status log entry. Each animation step waits for its
 * completion callback before the next one starts. Afterwards the phase moves to "deploy" once no
 * quit dialog blocks the switch.
 */
using Landetix.GameComponent.Battle;
using Landetix.Model;
using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// ヘルパーキャラの参戦をチェックするフェイズの実装
	/// </summary>
	public class BattlePhaseCheckHelper : BattlePhase
	{
		/// <summary>
		/// 戦線できる最大キャラクター数。
		/// 三連戦の場合を除くと常に 5 キャラになる
		/// </summary>
		private const int MaxCharaNum = 5;

		public BattlePhaseCheckHelper() : base()
		{
			// This name is the key other code uses to reach this phase.
			stateName = "check_helper";
		}

		/// <summary>
		/// バトル中にBackキーが入力されたとき処理するかどうか
		/// </summary>
		protected override bool IsBackkeyAcceptable()
		{
			// Back key is handled here, so the base registers this phase with HistoryManager while
			// it runs.
			return true;
		}

		/// <summary>
		/// ステート開始時の処理
		/// </summary>
		/// <param name="previousPhase"></param>
		protected override void OnBeginState( string previousPhase )
		{
		}

		/// <summary>
		/// ステート終了時の処理
		/// </summary>
		/// <param name="nextPhase"></param>
		protected override void OnEndState( string nextPhase )
		{
		}

		/// <summary>
		/// 毎フレーム処理
		/// </summary>
		protected override IEnumerator Coroutine()
		{
			// Waits for the whole helper check and presentation to finish before moving on.
			yield return StartCoroutine( this.TryAddHelpChara() );
			// SwitchPhaseRoutine holds off until any open quit dialog closes, then goes to
			// "deploy".
			yield return SwitchPhaseRoutine( "deploy" );
		}


		// ヘルパーキャラを集合させるかどうかをチェックする
		// 集合できるなら実行する
		private IEnumerator TryAddHelpChara()
		{
			// A null result means no helper joins, and the presentation is skipped.
			var appearanceInfo = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.Operator.TryAddHelper();
			if (appearanceInfo == null)
			{
				yield break;
			}
			yield return StartCoroutine(this.AppearHelpChara(appearanceInfo));

			// ヘルパーキャラに変更
			BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.UpdateSkillAvailableEffect();
			// A short pause after the skill-available effects refresh, before the phase switches.
			yield return new WaitForSeconds(0.4f);

		}

		// ヘルプキャラが所定の位置に到達して、専用のアイコンバナーは選出画面に現れ、
		// 選出するキャラクターは演出が完了したのでタップできるようになる
		private IEnumerator AppearHelpChara( global::Landetix.Model.Battle.HelperAppearanceInfo helperAppearanceInfo )
		{
			// フォーカスカットイン演出
			BattleSceneSingletonBase<BattleCutScene>.Instance.PlayHelperAppearanceCutIn(null);

			// ヘルパーアイコン演出
			var finishedHelperIconAnime = false;
			// The callback sets the flag, and the following loop yields one frame at a time until
			// it is set.
			BattleSceneSingletonBase<BattleHUD>.Instance.PlayHelperIconJoinAnimation(() => {
				finishedHelperIconAnime = true;
			});
			while (!finishedHelperIconAnime) yield return null;

			// アイコンを交代する
			var finishedSelectorButtonAnime = false;
			// Swaps the replaced character's selector icon for the helper's, then waits for the
			// swap animation's callback.
			BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.ReplaceDeadCharaWithHelperChara(
				helperAppearanceInfo.ReplacedChara,
				helperAppearanceInfo.HelperChara,
				() => {
					finishedSelectorButtonAnime = true;
				}
			);
			while (!finishedSelectorButtonAnime) yield return null;

			// 強化状態ログ追加
			BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow.ShowStatusLog(
				helperAppearanceInfo.HelperChara,
				AbnormalAndBufDirectionType.CharacterTypeUnitEffect,
				AbnormalStateID.InvalidID, BufID.InvalidID, 0,
				false
			);
		}
	}
}
