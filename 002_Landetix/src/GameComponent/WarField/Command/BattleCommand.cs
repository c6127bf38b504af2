/*
 * Prepares and starts the battle between the war field's attacking and defending units. It builds
 * a BattleInitParam from both units' characters, any helper characters, the user player's
 * dropped-loot counts and a BGM bank chosen for the enemy unit, and lets an optional WarFieldChain
 * adjust it. It then waits for both units' appear animations to finish. After that it either
 * resolves the battle on the spot with SummarizedAutoBattle or stores the param in HeapManager
 * under "WarField.BattleInitParam" and switches to the Battle scene, clearing any earlier
 * "WarField.BattleResult" first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.GameComponent.WarField.Model.Unit;
using Landetix.Model.Battle;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Command
{
	public class BattleCommand : CommandBase
	{
		/// <summary>
		/// Defaults to the war field scene and is copied into the init param only on the
		/// scene-switch path, so setting it has no effect when the battle is summarized in place.
		/// </summary>
		private Scenes sceneAfterBattle = Scenes.WarField;

		public Scenes SceneAfterBattle {
			get {
				return this.sceneAfterBattle;
			}
			set {
				this.sceneAfterBattle = value;
			}
		}

		public BattleCommand()
		{
		}

		public override IEnumerator Execute()
		{
			// Turns each character of a unit into a battle CharacterData in the order of
			// unit.Characters, converting reserved loots through CharacterReservedLootBuilder and
			// passing null as the last argument.
			Func<IUnit, List<CharacterData>> buildCharacterDataList = delegate(IUnit unit)
			{
				List<CharacterData> characterDataList = new List<CharacterData>();
				unit.Characters.ForEach(delegate(ICharacter character)
				{
					CharacterData characterData = new CharacterData(character.SlotID, character.CharacterID, character.Name, character.AttributeID, character.Rarity, character.Lv, character.MaxLv, character.ExpForCurrentLv, character.MaxExpForCurrentLv, character.BelongingTo, character.JobID, character.MaxLife, character.CurrentLife, character.LastLife, character.Atk, character.Def, character.Wis, character.BattleAIID, character.CurrentBtlSklGauge, character.MaxBtlSklGauge, CharacterReservedLootBuilder.BuildByLootList(character.ReservedLoots), character.Trait, character.Resistance, character.Luck, character.CurrentCharacterTypeID, character.CurrentCharacterTypeMaturity, null);
					characterDataList.Add(characterData);
				});
				return characterDataList;
			};
			IUnit attackingUnit = this.WarField.AttackingUnit;
			IUnit defendingUnit = this.WarField.DefendingUnit;
			// Either helper value may be null when the side's player has no
			// UserHelperCharacterSelector or the selector picks no one.
			global::Landetix.Model.Battle.CharacterData attackingUnitHelperCharacterData = this.GetHelperCharacterData(attackingUnit);
			global::Landetix.Model.Battle.CharacterData defendingUnitHelperCharacterData = this.GetHelperCharacterData(defendingUnit);
			IArea area = defendingUnit.CurrentArea;
			IPlayer userPlayer = this.WarField.GetPlayerBySide(Model.Side.User);
			// Records the user player's current dropped-loot count for every loot type the
			// iterator yields, keyed by loot type, regardless of which side attacks.
			Dictionary<uint, uint> droppedLootCountMap = new Dictionary<uint, uint>();
			IEnumerator lootTypeIterator = global::Landetix.Model.WarField.Loot.LootType.GetLootTypeIterator();
			while (lootTypeIterator.MoveNext()) {
				uint lootType = (uint)lootTypeIterator.Current;
				droppedLootCountMap[lootType] = userPlayer.GetDroppedLootCount(lootType);
			}
			// The enemy is the attacker whenever the attacker is not on the user side; otherwise
			// the defender is taken, even if it is also a user unit.
			uint enemyUnitID = (attackingUnit.Side != Model.Side.User) ? attackingUnit.UnitID : defendingUnit.UnitID;
			WarFieldBattleBGMMaster warFieldBattleBGMMasterDao = (WarFieldBattleBGMMaster)TeldaRel.Transaction.HeapManager.Get(typeof(WarFieldBattleBGMMaster).ToString());
			List<WarFieldBattleBGMMasterEntry> warFieldBattleBGMMasters = warFieldBattleBGMMasterDao.FindAllByWarFieldID(this.WarField.ID);
			// Takes the first BGM entry of this war field whose UnitID matches the enemy; with no
			// match the bank name stays null.
			WarFieldBattleBGMMasterEntry warFieldBattleBGMMasterEntry = warFieldBattleBGMMasters.Find((WarFieldBattleBGMMasterEntry entry) => entry.UnitID == enemyUnitID);
			string bankName = (warFieldBattleBGMMasterEntry == null) ? null : warFieldBattleBGMMasterEntry.BankName;
			// The first-attacking side and the random seed come from WarField.CurrentBattle, so
			// that battle must already be set up when this runs.
			BattleInitParam initParam = BattleInitParam.Build("WarField.BattleInitParam", new BattleInitParam.UnitData(attackingUnit.Side, attackingUnit.UnitID, buildCharacterDataList(attackingUnit), attackingUnit.MainCharacter.SlotID, attackingUnitHelperCharacterData, attackingUnit.IsMainUnit), new BattleInitParam.UnitData(defendingUnit.Side, defendingUnit.UnitID, buildCharacterDataList(defendingUnit), defendingUnit.MainCharacter.SlotID, defendingUnitHelperCharacterData, defendingUnit.IsMainUnit), this.WarField.CurrentBattle.FirstAttackUnit.Side, new BattleInitParam.BGParam(area.AreaType, this.WarField.Weather, area.StageType), this.WarField.CurrentBattle.RandomSeed, droppedLootCountMap, null, bankName);
			WarFieldChain chain = this.WarField.GetGameObject().GetComponent<WarFieldChain>();
			if (chain != null) {
				chain.ArrangeBattleInitParam(initParam);
			}
			UnitController attackingUnitController = WarFieldController.GetUnitControllerByUnit(this.WarField.AttackingUnit);
			UnitController defendingUnitController = WarFieldController.GetUnitControllerByUnit(this.WarField.DefendingUnit);
			// Counts the appear coroutines still running. Each started coroutine adds one and its
			// callback subtracts one, so the loop below waits for zero, one or two animations. The
			// defender is started first.
			int appearingCount = 0;
			if (!defendingUnitController.HasAppeared) {
				appearingCount++;
				WarFieldController.StartCoroutine(defendingUnitController.AppearDefendingUnit(delegate()
				{
					appearingCount--;
				}));
			}
			if (!attackingUnitController.HasAppeared) {
				appearingCount++;
				WarFieldController.StartCoroutine(attackingUnitController.AppearAttackingUnit(delegate()
				{
					appearingCount--;
				}));
			}
			while (appearingCount > 0) {
				yield return null;
			}
			bool switchScene = false;
			// The full battle scene is needed unless both players have SkipBattleEnabled.
			if (!this.WarField.GetPlayerBySide(attackingUnit.Side).SkipBattleEnabled || !this.WarField.GetPlayerBySide(defendingUnit.Side).SkipBattleEnabled) {
				switchScene = true;
			}
			bool allowSkipBossBattle = false;
			// With allowSkipBossBattle false, a main unit fighting a user unit always forces the
			// battle scene, whatever the skip settings.
			if (!allowSkipBossBattle) {
				if (attackingUnit.IsMainUnit && defendingUnit.Side == Model.Side.User) {
					switchScene = true;
				}
				if (defendingUnit.IsMainUnit && attackingUnit.Side == Model.Side.User) {
					switchScene = true;
				}
			}
			if (!switchScene) {
				// The battle is simulated synchronously and its result goes straight to
				// FinishBattle, with no scene change.
				SummarizedAutoBattle battle = new SummarizedAutoBattle(initParam);
				battle.Execute();
				this.WarField.FinishBattle(battle.Result);
			} else {
				// Ends the command dispatcher before the param is stored and the scene is left.
				this.WarField.FinalizeCommandDispatcher();
				initParam.TransSceneOnBattleFinished = this.sceneAfterBattle;
				initParam.ResultKey = "WarField.BattleResult";
				TeldaRel.Transaction.HeapManager.Remove("WarField.BattleResult");
				TeldaRel.Transaction.HeapManager.Remove("WarField.BattleInitParam");
				TeldaRel.Transaction.HeapManager.Add("WarField.BattleInitParam", initParam);
				// Waits until no TutorialCutSceneController remains in the scene before stopping
				// audio and switching.
				while (UnityEngine.Object.FindObjectOfType(typeof(TutorialCutSceneController)) != null) {
					yield return null;
				}
				WarFieldController.GetComponent<WarFieldAudioController>().Stop();
				int tryCount = 0;
				// Retries a refused switch every 0.2 s. The 50th failure throws immediately
				// without waiting, so at most 49 waits (about 9.8 s) happen before the exception.
				while (!SceneSwitcher.SwitchScene(Scenes.Battle, initParam, "BattlePrologueSceneTransition")) {
					tryCount++;
					if (tryCount >= 50) {
						throw new Exception("SceneSwitcher.SwitchScene failed.");
					}
					bool waiting = true;
					WarFieldController.StartCoroutine(this.Wait(0.2f, delegate()
					{
						waiting = false;
					}));
					while (waiting) {
						yield return null;
					}
				}
				TouchGuardManager.UnguardAllIfNecessary("WarFieldUI");
			}
			yield break;
		}

		/// <summary>
		/// Waits the given seconds, then runs the callback; BattleCommand starts it through
		/// WarFieldController so the retry loop can poll a flag.
		/// </summary>
		private IEnumerator Wait(float time, Action callback)
		{
			yield return new WaitForSeconds(time);
			callback();
			yield break;
		}

		/// <summary>
		/// Returns null when the unit's player has no UserHelperCharacterSelector component or its
		/// selection is null; otherwise returns the helper's battle CharacterData.
		/// </summary>
		private CharacterData GetHelperCharacterData(IUnit unit)
		{
			IPlayer player = this.WarField.GetPlayerBySide(unit.Side);
			UserHelperCharacterSelector userHelperCharacterSelector = player.GetGameObject().GetComponent<UserHelperCharacterSelector>();
			if (userHelperCharacterSelector == null) {
				return null;
			}
			UserHelperCharacter userHelperCharacter = userHelperCharacterSelector.SelectUserHelperCharacter();
			if (userHelperCharacter == null) {
				return null;
			}
			CharacterData helperCharacterData = userHelperCharacter.MakeBattleCharacterData();
			return helperCharacterData;
		}
	}
}
