/*
 * Static helpers that carry out battle phase steps on the scene. They deploy and undeploy
 * characters to squads, react to damage and to squads being wiped out, switch the fight camera,
 * and drive the enemy deployment coroutine. They reach shared state through singletons
 * (BattleGameInfo, BattleHUD, BattleMainSceneRoot and BattleSceneSingletonBase instances), so they
 * must run while the battle scene exists. DeployEnemey builds SelectParam values and feeds them to
 * DeployBattleCharaToSquad, or calls UndepolyBattleCharaFromSquad. The tutorial helpers limit the
 * HUD's input to skills only or to normal attacks only.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;
using static Landetix.Dao.MasterData.TutorialProcess;
using TeldaRel.Localize;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトルフェイズコマンドクラス
	/// </summary>
	public static class BattlePhaseCommand
	{
		/// <summary>
		/// フェイズコマンドに渡すパラメタ
		/// </summary>
		public struct SelectParam {
			/// <summary>
			/// キャラのインデックス(1～)
			/// Sideに対してユニーク
			/// </summary>

			public int		battleCharaIdx;
			/// <summary>
			/// 自軍/敵軍
			/// </summary>
			public Side		side;
			/// <summary>
			/// ポジションインデックス
			/// </summary>
			public int		posIdx;
			/// <summary>
			/// 後衛かどうか
			/// </summary>
			public bool		bRear;
			/// <summary>
			/// 特技発動かどうか
			/// </summary>
			public bool		isSkill;
		}

		/// <summary>
		/// 特技発動のみ受付可能にするチュートリアルアクションをセットします
		/// </summary>
		public static void SetOnlySkillInputTutorialAction(System.Action callback)
		{
			// The callback given to the skill-only restriction reports
			// CHARA_SELECT_ANIMATION_FINISHED to the tutorial. The caller's own callback runs
			// straight after the restriction is set, not when input arrives.
			SetOnlySkillInput(delegate() {
				BattleTutorialUtil.TryProgress(TutorialFlowTrigger.CHARA_SELECT_ANIMATION_FINISHED);
			});

			if(callback != null) {
				callback();
			}
		}
		
		/// <summary>
		/// 通常攻撃のみ受付可能にするチュートリアルアクションをセットします
		/// </summary>
		public static void SetOnlyNormalInputTutorialAction(System.Action callback)
		{
			SetOnlyNormalInput();

			if(callback != null) {
				callback();
			}
		}

		/// <summary>
		/// 特技発動のみ受付可能にします
		/// </summary>
		public static void SetOnlySkillInput(System.Action inputtedCallback = null)
		{
			// Does nothing when the HUD or its CharaStatus is missing.
			if(BattleHUD.Instance != null && BattleHUD.Instance.CharaStatus != null){
				BattleHUD.Instance.CharaStatus.SetOnlySkillInput(inputtedCallback);
			}
		}
		
		/// <summary>
		/// 通常攻撃のみ受付可能にします
		/// </summary>
		public static void SetOnlyNormalInput()
		{
			if(BattleHUD.Instance != null && BattleHUD.Instance.CharaStatus != null){
				BattleHUD.Instance.CharaStatus.SetOnlyNormalInput();
			}
		}

		/// <summary>
		/// キャラが攻撃を喰らった
		/// </summary>
		public static void OnSquadTakenDamage( BattleSquad victim , BattleDamageInfo damageInfo,int count){
			// DamageType.Nothing skips only the number popup; the abnormal-state, aura and trait
			// checks below still run.
			if(damageInfo.damageType != DamageType.Nothing){
				var isFightScene = BattleGameInfo.Instance.plaiedFighCamera;
				if(damageInfo.damageType == DamageType.ReoverHp){
					// Recovery negates the amount before showing it, so a DamageAmount of -30 is
					// passed as 30.
					BattleHUD.Instance.ShowUnitRecoverUI(victim, -damageInfo.DamageAmount,count,isFightScene);
				}else{
					BattleHUD.Instance.ShowUnitDamageUI(victim, damageInfo.DamageAmount,count,isFightScene,damageInfo.Weakness);
				}
			}

			// Only a living friendly victim that gains at least one abnormal state sets the flag.
			// Nothing here clears it again.
			if(victim.IsFriend && damageInfo.AddedAbnormalStates.Count > 0){
				var chara = victim.GetThisBattleChara();
				if(chara != null && chara.IsAlive()){
					BattleGameInfo.Instance.isAddedAbnormalStateToSideA = true;
				}
			}
			// Only enemy victims drop aura, so the victim.IsFriend passed below is always false
			// here.
			if(!victim.IsFriend && damageInfo.DropSkillAuraAmount > 0){
				BattleMainSceneRoot.Instance.DropAuraDirector.CreateDropAura(victim.SpawnPointForGeneral.transform.position, damageInfo.DropSkillAuraAmount, victim.IsFriend);
			}
			if(damageInfo.TriggeredBattleParametersByReceiver != null){
				TraitLogParameter  traitParam=TraitLogParameter.BuildParam(victim.GetThisBattleChara(),damageInfo.TriggeredBattleParametersByReceiver);
				BattleHUD.Instance.ShowTraitLogAndEffect(traitParam);
			}
		}

		/// <summary>
		/// Seconds added to the drop delay for each drop stage.
		/// </summary>
		private static readonly float DropItemDropTime = 1.5f;
		/// <summary>
		/// スクワッドが全滅した
		/// </summary>
		public static void OnSquadCompletelyDestroyed(BattleSquad squad){
			if(!squad.IsFriend){
				// Enemy characters are looked up on Side.B by their squad index.
				var chara = BattleGameInfo.Instance.battle.GetCharaIF(squad.SquadIndex,Side.B);

				// アイテムドロップ
				var dropItems = chara.GetDropItemData();
				if(dropItems.Count > 0){
					var dropFloodItems = dropItems.FindAll(x => x.lootType == Landetix.Dao.MasterData.LootMasterEntry.LootType.Flood);
					float dropWaitTime = 0.0f;
					// Flood drops alone get a 1.5 s delay. A GotItem capture after flood drops
					// gets 3.0 s, and a capture alone gets 1.5 s. A pressed screen resets the
					// delay to 0 at each stage.
					if(dropFloodItems.Count > 0){
						dropWaitTime += DropItemDropTime;
						if(BattleTapSpeedupUtil.IsScreenPressed) {
							dropWaitTime = 0.0f;
						}
						BattleMainSceneRoot.Instance.DropItemDirector.DropItemList(squad.transform.position,dropFloodItems,dropWaitTime);
					}

					var getItem = dropItems.Find(x => x.lootType == Landetix.Dao.MasterData.LootMasterEntry.LootType.GotItem);
					if(getItem != null){
						dropWaitTime += DropItemDropTime;
						if(BattleTapSpeedupUtil.IsScreenPressed) {
							dropWaitTime = 0.0f;
						}
						BattleSceneSingletonBase<BattleCutScene>.Instance.StartCaptureChara(chara, dropWaitTime);
					}
				}
			}
		}

		/// <summary>
		/// FightCamera指定
		/// </summary>
		public static void SetFightCamera()
		{
			// SetFightCamera sets plaiedFighCamera, and ResetFightCamera only acts while it is
			// set, so a second reset does not replay BattleToDeploy. OnSquadTakenDamage also reads
			// this flag.
			BattleSceneSingletonBase<BattleCameraDirector>.Instance.ActiveCamera.PlayAnimation("DeployToBattle", 1);
			BattleSceneSingletonBase<BattleLightDirector>.Instance.DisableStormBillboardEffect(); // 出陣時にStorm吹雪エフェクトを非表示にする.
			BattleSceneSingletonBase<BattleGameInfo>.Instance.plaiedFighCamera = true;
		}
		/// <summary>
		/// FightCameraからNormalカメラに戻す
		/// </summary>
		public static void ResetFightCamera()
		{
			if(BattleSceneSingletonBase<BattleGameInfo>.Instance.plaiedFighCamera){
				BattleSceneSingletonBase<BattleCameraDirector>.Instance.ActiveCamera.PlayAnimation("BattleToDeploy", 1);
				BattleSceneSingletonBase<BattleLightDirector>.Instance.EnableStormBillboardEffect(); // Storm吹雪エフェクトを再表示にする.
				BattleSceneSingletonBase<BattleGameInfo>.Instance.plaiedFighCamera = false;
			}
		}

		/// <summary>
		/// バトルユニットをスクワッドに配置
		/// </summary>
		public static void DeployBattleCharaToSquad(SelectParam selectParam){
			// Side.A uses the friend unit and any other side uses the enemy unit. The same choice
			// is made when undeploying.
			BattleUnit	unit= selectParam.side==Side.A ? BattleSceneSingletonBase<BattleGameInfo>.Instance.FriendUnit : BattleSceneSingletonBase<BattleGameInfo>.Instance.EnemyUnit;
			IBattleUnit	unitIF=BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetUnitIF(selectParam.side);
			IBattleChara charaIF = unitIF.GetCharaOfIF(selectParam.battleCharaIdx);
			BattleSquad	squad=unit.SquadOfIndex(selectParam.posIdx);


			// An invalid posIdx throws here, after the character lookup and before any squad state
			// changes.
			if(squad == null){
				throw new System.Exception("The squad index "+selectParam.posIdx+" of side "+selectParam.side+" is invalid.");
			}

			bool isFriend = (selectParam.side == Side.A);
			// Two templates are fetched for the squad: damyPawn always uses the Sword attribute,
			// and basePawn uses the character's own attribute.
			BattlePawn damyPawn=BattleSceneSingletonBase<BattleGameInfo>.Instance.GetBattlePawnTemplate(isFriend, PawnAttribute.Sword);
			BattlePawn basePawn=BattleSceneSingletonBase<BattleGameInfo>.Instance.GetBattlePawnTemplate(isFriend, charaIF.GetAttribute());

			// Rear and SkillAura are set before Deploy runs.
			squad.Rear		 = selectParam.bRear;
			squad.SkillAura  = selectParam.isSkill;
			squad.Deploy(damyPawn, basePawn,charaIF.GetHpMax(),charaIF.GetHp());

			if(squad.IsFriend){
				BattleDeployPosTargetIndicator.ShowDeployEffect(squad, selectParam.isSkill);
			}

			// Counts Side.A even when an enemy is deployed. Hiding only when the count is exactly
			// 1 means only the move from 0 to 1 staged friends hides the auto-mode UI, and a
			// second friend leaves it alone.
			var stagedCharaNum = BattleHUD.Instance.CharaStatus.GetStagedCharaNum(Side.A);

			// ステージに登録されている人数が1人になったらオートモードUIを隠す
			if(stagedCharaNum == 1 && !BattleGameInfo.Instance.battle.IsAutoMode) {
				BattleHUD.Instance.GetAutoModeUI().HideAutoModeUI(false);
			}
			BattleHUD.Instance.CharaStatus.UpdateEnemeyTargetMark();
		}

		/// <summary>
		/// スクワッドからバトルユニットの配置を解除
		/// </summary>
		public static void UndepolyBattleCharaFromSquad(int squadIndex, Side side){
			BattleUnit	unit= side==Side.A ? BattleSceneSingletonBase<BattleGameInfo>.Instance.FriendUnit : BattleSceneSingletonBase<BattleGameInfo>.Instance.EnemyUnit;
			BattleSquad	squad=unit.SquadOfIndex(squadIndex);

			if(squad == null){
				throw new System.Exception("The squad index "+squadIndex+" of side "+side+" is invalid.");
			}

			squad.Undeploy();

			// Undeploying the last staged friend (count back to 0) shows the auto-mode UI again,
			// mirroring the hide in DeployBattleCharaToSquad.
			var stagedCharaNum = BattleHUD.Instance.CharaStatus.GetStagedCharaNum(Side.A);

			// ステージに登録されている人数が0人になったらオートモードUIを表示
			if(stagedCharaNum == 0 && !BattleGameInfo.Instance.battle.IsAutoMode) {
				BattleHUD.Instance.GetAutoModeUI().ShowAutoModeUI(false, false);
			}
			BattleHUD.Instance.CharaStatus.UpdateEnemeyTargetMark();
		}

		/// <summary>
		/// 敵の出陣コルーチン.
		/// アニメも含む
		/// </summary>
		/// <param name="finishCallBack">Finish call back.</param>
		/// <param name="squadDeployInterval"></param>
		public static IEnumerator DeployEnemey(System.Action finishCallBack, float squadDeployInterval = 0.5f){
			// ステータスウィンドウの敵アイコンに選択可能状態を設定
			BattleHUD.Instance.CharaStatus.SetSelectable(true, Side.B);

			// 特技の発動判定などの更新
			BattleGameInfo.Instance.battle.Operator.UpdateSelectEnemyCharaOrder();

			// 敵出陣情報
			var enemyPlayer = BattleGameInfo.Instance.battle.GetPlayerIF(Side.B);
			// スクワッドの表示
			foreach(BattleSquad squad in BattleGameInfo.Instance.EnemyUnit.Squads){
				// Every enemy squad is activated before its deployment info is checked, including
				// squads that are then undeployed.
				squad.gameObject.SetActive(true);
				// 敵の出陣情報
				var deployInfo = enemyPlayer.DeploymentInfoIF.FindIF(squad.SquadIndex);
				if(deployInfo != null){
					squad.SkillAura = deployInfo.IsInvokeSkill;
					// A changed position means a full deploy followed by a wait. With the default
					// 0.5 s and three changed squads, about 1.5 s pass before the rear squads are
					// shown.
					if(deployInfo.IsPositionChanged){
						var selectParam = new BattlePhaseCommand.SelectParam();
						selectParam.posIdx 			 = squad.SquadIndex;
						selectParam.side 			 = Side.B;
						selectParam.battleCharaIdx 	 = deployInfo.CharaIF.GetId();
						selectParam.bRear 			 = deployInfo.IsThisInRear;
						selectParam.isSkill 		 = deployInfo.IsInvokeSkill;

						BattleHUD.Instance.CharaStatus.OnCharaSelect(Side.B, deployInfo.CharaIF.GetId(), deployInfo.IsInvokeSkill);
						DeployBattleCharaToSquad(selectParam);
						yield return BattleTapSpeedupUtil.WaitTime(squadDeployInterval);
					}else if(deployInfo.IsInvokeSkill){
						// A skill with no position change only plays the HUD skill effect, with no
						// redeploy and no wait.
						BattleHUD.Instance.CharaStatus.OnCharaSelectOnlySkillInputEffect(Side.B, deployInfo.CharaIF.GetId(), deployInfo.IsInvokeSkill);
					}
				}else{
					// 敵の出陣情報がないならば配置解除する
					UndepolyBattleCharaFromSquad(squad.SquadIndex, Side.B);
				}
			}

			// 後衛スクワッドの表示
			List<BattleSquad> squadRears = BattleGameInfo.Instance.EnemyUnit.GetSquadRears();
			foreach(BattleSquad rearSquad in squadRears) {
				rearSquad.Show(0.2f);
			}

			// The callback runs after every deploy wait has finished and the rear squads have
			// started showing.
			if(finishCallBack != null) {
				finishCallBack();
			}
		}
	}
}
