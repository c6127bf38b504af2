/*
 * Plays out the end of a battle as a coroutine. It pushes the user's dropped loot counts to the
 * UI, refreshes sprites for helper characters, and waits for both units to finish appearing. It
 * then plays any win or lose cut scenes tied to non-user units and plays both deaths. If the user
 * has no units left on any area, it offers the recover dialog. Each wait uses a flag or counter
 * that a callback clears, polled once per frame, so the steps run strictly in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Battle;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using Landetix.GameComponent.WarField.Model.Unit;
using Landetix.Model.CutScene;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using NonUserBase = Landetix.GameComponent.WarField.Model.Unit.NonUserBase;

namespace Landetix.GameComponent.WarField.Command.PlayerCommand {
	public class WinOrLoseBattleCommand : PlayerCommandBase{
		public WinOrLoseBattleCommand(){
		}

		public override IEnumerator Execute(){
			IWarField warField = WarField;

			IUnit attackingUnit = warField.AttackingUnit;
			IUnit defendingUnit = warField.DefendingUnit;
			var attackingUnitController = WarFieldController.GetUnitControllerByUnit(attackingUnit);
			var defendingUnitController = WarFieldController.GetUnitControllerByUnit(defendingUnit);

			// Both death states are read once, before any frame passes, and every later branch
			// uses these snapshots rather than asking the units again.
			bool attackingUnitIsDead = ! attackingUnit.IsAlive();
			bool defendingUnitIsDead = ! defendingUnit.IsAlive();

			// CutScene の再生や否応によっては、途中でゲームが終了する可能性があるので
			// 先に LootController に値を反映
			IPlayer userPlayer = WarField.GetPlayerBySide(Side.User);
			var it = LootType.GetLootTypeIterator();
			while(it.MoveNext()){
				// The iterator yields each loot type, which is cast to uint so it can be used as
				// the key for both the UI update and the player's dropped count.
				uint lootType = (uint)it.Current;
				WarFieldController.UIRootController.UpdateLoot(lootType, userPlayer.GetDroppedLootCount(lootType));
			}

			Model.Battle.Battle.ResultVelueObject battleResult = WarField.CurrentBattle.BattleResult;
			// BattleResult can be null, and then neither unit's sprites are refreshed. Each helper
			// slot is still checked for null inside the helper method.
			if(battleResult != null){
				UpdateCharacterSpriteWithHelperCharacter(attackingUnit, battleResult.AttackingUnitHelperCharacterSlot);
				UpdateCharacterSpriteWithHelperCharacter(defendingUnit, battleResult.DefendingUnitHelperCharacterSlot);
			}
			WarFieldController.UIRootController.UpdateUnitCharacterIcons(null);
			WarFieldController.UIRootController.UpdateLowLifeAlertStatus();


			// unit の出現が終了するまで待つ
			int appearingCount = 0;
			if(! defendingUnitController.HasAppeared){
				appearingCount++;
				WarFieldController.StartCoroutine(defendingUnitController.AppearDefendingUnit(delegate{
					appearingCount--;
				}));
			}else{
				defendingUnitController.UpdateLifeText();
			}

			if(! attackingUnitController.HasAppeared){
				appearingCount++;
				WarFieldController.StartCoroutine(attackingUnitController.AppearAttackingUnit(delegate{
					appearingCount--;
				}));
			}else{
				attackingUnitController.UpdateLifeText();
			}

			while(appearingCount > 0){
				yield return null;
			}


			// 勝敗決着演出
			List<ICutScene> cutScenes = new List<ICutScene>();

			NonUserBase defendingNonUserUnit = defendingUnit as NonUserBase;
			NonUserBase attackingNonUserUnit = attackingUnit as NonUserBase;
			// A dead non-user unit pulls WinBattle events keyed by its own enemy unit ID, and a
			// non-user unit whose opponent died pulls LoseBattle events keyed by its ID. For
			// example, if both units die and both are non-user, four queries run: attacker
			// WinBattle, defender LoseBattle, attacker LoseBattle, defender WinBattle.
			if(attackingUnitIsDead){
				if(attackingNonUserUnit != null){
					cutScenes.AddRange(WarField.GetCutScenes(WarFieldEventType.WinBattle, delegate(WarFieldEventMasterEntry eventMaster){
						return(eventMaster.WarFieldEnemyUnitID == attackingNonUserUnit.EnemeyUnitID);
					}));
				}
				if(defendingNonUserUnit != null){
					cutScenes.AddRange(WarField.GetCutScenes(WarFieldEventType.LoseBattle, delegate(WarFieldEventMasterEntry eventMaster){
						return(eventMaster.WarFieldEnemyUnitID == defendingNonUserUnit.EnemeyUnitID);
					}));
				}
			}
			if(defendingUnitIsDead){
				if(attackingNonUserUnit != null){
					cutScenes.AddRange(WarField.GetCutScenes(WarFieldEventType.LoseBattle, delegate(WarFieldEventMasterEntry eventMaster){
						return(eventMaster.WarFieldEnemyUnitID == attackingNonUserUnit.EnemeyUnitID);
					}));
				}
				if(defendingNonUserUnit != null){
					cutScenes.AddRange(WarField.GetCutScenes(WarFieldEventType.WinBattle, delegate(WarFieldEventMasterEntry eventMaster){
						return(eventMaster.WarFieldEnemyUnitID == defendingNonUserUnit.EnemeyUnitID);
					}));
				}
			}

			// The background talk is stopped and finished before the cut scenes play, and nothing
			// happens at all when no event matched.
			if(cutScenes.Count > 0){
				bool isStoppingTalk = true;
				WarFieldController.GetComponent<BackgroundCharacterTalkController>().Stop(delegate{
					isStoppingTalk = false;
				});
				while(isStoppingTalk){
					yield return null;
				}

				bool isPlayingCutScene = true;
				WarFieldController.PlayCutScene(cutScenes, delegate{
					isPlayingCutScene = false;
				});
				while(isPlayingCutScene){
					yield return null;
				}
			}



			// LifePlate Unit が死んでいたら消滅
			List<IUnit> unitsAlive = userPlayer.Deck.UnitsOnAnyArea();
			int dyingCount = 0;
			bool attackAgainAfterRecover = false;
			bool defendAgainAfterRecover = false;
			if(attackingUnitIsDead){
				if(unitsAlive.Count == 0 && attackingUnit.Side == userPlayer.Side){
					attackAgainAfterRecover = true;
				}

				dyingCount++;
				// The attacker's Die always passes true. Only the defender's call below can pass
				// false.
				attackingUnitController.Die(defendingUnitController, true, delegate{
					dyingCount--;
				});
			}
			if(defendingUnitIsDead){
				if(unitsAlive.Count == 0 && defendingUnit.Side == userPlayer.Side){
					defendAgainAfterRecover = true;
				}

				// This is false only when the dead defender is the user's unit and the user has no
				// units on any area.
				bool advanceAttackingUnit = (! defendAgainAfterRecover);

				dyingCount++;
				defendingUnitController.Die(attackingUnitController, advanceAttackingUnit, delegate{
					dyingCount--;
				});
			}

			// Both deaths run at the same time, and this waits until both callbacks have fired.
			while(dyingCount > 0){
				yield return null;
			}


			// UserPlayer が全滅していたら復活の石を持っていたら、
			// 復活の石ボタンを出して選択されるまで待つ
			GemHandler gemHandler = (userPlayer as Component).GetComponent<GemHandler>();
			if(gemHandler != null){
				if(attackAgainAfterRecover || defendAgainAfterRecover){
					// alert dialog が表示されていたら閉じるまで待つ
					while(UnityEngine.Object.FindObjectOfType(typeof(Common.UI.AlertDialog)) != null){
						yield return null;
					}

					bool isStoppingTalk = true;
					WarFieldController.GetComponent<BackgroundCharacterTalkController>().Stop(delegate{
						isStoppingTalk = false;
					});
					while(isStoppingTalk){
						yield return null;
					}

					WarFieldController.GetComponent<WarFieldAudioController>().PlayLostBGM(null);

					bool showingRecoverDialog = true;
					// If both flags are set, the attacking unit is the one offered for recovery.
					IUnit recoverTargetUnit = attackAgainAfterRecover ? attackingUnit : defendingUnit;
					var recoverEmptyLifeConfirmationDialogController = WarFieldController.UIRootController.RecoverEmptyLifeConfirmationDialogController;
					recoverEmptyLifeConfirmationDialogController.ShowBackgroundOnShow = true;
					recoverEmptyLifeConfirmationDialogController.HideHudBeforeShow = false;
					recoverEmptyLifeConfirmationDialogController.HideFooterBeforeShow = false;
					recoverEmptyLifeConfirmationDialogController.DialogTransitionMode = DialogTransitionMode.Normal;
					recoverEmptyLifeConfirmationDialogController.Show(RecoverEmptyLifeConfirmationDialogController.Mode.UnitsAliveNotExist, recoverTargetUnit, delegate{
						showingRecoverDialog = false;
					});
					while(showingRecoverDialog){
						yield return null;
					}
				}
			}


			// MiniGameGauge 復活するかもなので復活演出が終わるまでは表示しない
			Controller.Chain.ScoreController scoreController = WarFieldController.GetComponentInChildren<Controller.Chain.ScoreController>();
			// The score is refreshed only when a ScoreController exists in the children and its
			// GameObject is active.
			if(scoreController != null && scoreController.gameObject.activeSelf){
				scoreController.UpdateScore();
			}
		}

		/// <summary>
		/// Refreshes a unit's sprites, attribute and name only when the battle result names a
		/// helper slot equal to its main character's SlotID, for example slot 2 against main
		/// character slot 2. A null slot returns at once. The appearance controller and the unit
		/// button are each skipped if not found.
		/// </summary>
		private void UpdateCharacterSpriteWithHelperCharacter(IUnit unit, byte? helperCharacterSlotID){
			if(helperCharacterSlotID == null){
				return;
			}

			if(unit.MainCharacter.SlotID == helperCharacterSlotID.Value){
				var uc = WarFieldController.GetUnitControllerByUnit(unit);
				var appearanceController = uc.GetComponent<UnitAppearanceController>();
				if(appearanceController != null){
					appearanceController.UpdateCharacterSprite();
					appearanceController.UpdateAttributeSprite();
					appearanceController.UpdateNameText();
				}
				UnitButtonController unitButtonController = WarFieldController.UIRootController.GetUnitButtonControllerByUnit(unit);
				if(unitButtonController != null){
					unitButtonController.UpdateCharacterSprite();
					unitButtonController.UpdateAttributeSprite();
				}
			}
		}
	}
}
