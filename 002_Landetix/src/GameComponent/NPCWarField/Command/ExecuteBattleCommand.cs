/*
 * Turns the current NPC war field encounter into a battle. It either builds fresh battle
 * parameters, charging battle power and saving the session, or reloads the parameters kept from a
 * skipped battle for replay. Execute hands parameters and results to other scenes through
 * HeapManager entries keyed by string, so those key names must match what the reading scenes
 * expect. A skipped battle is resolved at once by SummarizedAutoBattle and the player returns to
 * the war field, with its parameters kept under a replay key; replays and normal battles go to the
 * battle scene. PreProcessBattle builds the attacking unit, the helper and the chain of opposing
 * units fought in turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Model;
using Landetix.Model.Battle;
using Landetix.Model.City;
using Landetix.Model.Event;
using Landetix.Model.NPCWarField;
using Landetix.Model.WarField.Loot;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Command
{
	public class ExecuteBattleCommand : CommandBase
	{
		public ExecuteBattleCommand()
		{
		}

		public override IEnumerator Execute()
		{
			// The touch guard blocks input for the whole routine and is released only after the
			// scene switch coroutine has returned.
			string touchGuardKey = "NPCBattleDialog.ExecuteBattle";
			TouchGuardManager.Guard(touchGuardKey);

			// The session model is rebuilt on every run, so PreProcessBattle checks the current
			// session state rather than an older one.
			this.sessionModel = new UserNPCWarFieldSessionModelBuilder().Build();

			BattleInitParam battleInitParam = null;
			// A replay takes the parameters stored by an earlier skipped run, so PreProcessBattle
			// is not called and no battle power is charged.
			if (this.WarField.IsReplayBattle)
			{
				battleInitParam = GetReplayBattleInitParam();
				if (battleInitParam == null)
				{
					throw new Exception("npc warfield battle replay param is null");
				}
			}
			else
			{
				battleInitParam = this.PreProcessBattle();
				// isSkipBattle is set only on this path; during a replay it keeps its previous
				// value, which is false on a new instance.
				isSkipBattle = this.WarField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.IsSkipBattle;
				this.sessionModel.SessionData.SaveData = this.WarField.ToSaveData();

				// Persists the changed data before the scene changes; the loop keeps yielding
				// until IsSuccess turns true.
				IWaitObject waitObject = HeapManager.UpdateDirtyDao(false, null, true);
				while (!waitObject.IsSuccess)
				{
					yield return null;
				}
			}

			this.WarFieldController.UIRootController.HideAreaFlags();
			this.WarFieldController.UIRootController.HideUnitStatusView();
			this.WarFieldController.UIRootController.HideDimmer(null);

			// Replays and skipped battles are simulated here. The empty ResultKey and the result
			// stored under "NPCWarField.BattleResult" mean the outcome already exists before any
			// scene change.
			if (this.WarField.IsReplayBattle || isSkipBattle)
			{
				battleInitParam.ResultKey = string.Empty;
				SummarizedAutoBattle autoBattle = new SummarizedAutoBattle(battleInitParam);
				autoBattle.Execute();

				HeapManager.Remove("NPCWarField.BattleResult");
				HeapManager.Add("NPCWarField.BattleResult", autoBattle.Result);
			}
			else
			{
				// Transit to Battle Scene
				battleInitParam.ResultKey = "NPCWarField.BattleResult";
			}

			// Removing before adding replaces any parameters left under this key by an earlier
			// battle.
			HeapManager.Remove("NPCWarField.BattleInitParam");
			HeapManager.Add("NPCWarField.BattleInitParam", battleInitParam);
			// Normal battles and replays both open the battle scene. A skipped battle that is not
			// a replay keeps its parameters under replayParamKey and goes back to the war field
			// scene.
			if (isSkipBattle == false || this.WarField.IsReplayBattle)
			{
				yield return base.StartCoroutine(SwitchSceneRoutine(Scenes.Battle, battleInitParam, "BattlePrologueSceneTransition"));
			}
			else
			{

				// GetReplayBattleInitParam reads this entry back when the battle is later run as a
				// replay.
				HeapManager.Add(this.replayParamKey, battleInitParam);

				yield return base.StartCoroutine(SwitchSceneRoutine(Scenes.NpcWarField, null, "BattlePrologueSceneTransition"));
			}

			TouchGuardManager.Unguard(touchGuardKey);
		}

		private BattleInitParam PreProcessBattle()
		{
			if (this.WarField.CurrentBattleDeck == null)
			{
				throw new Exception("UsrDeckModel is null");
			}

			if (this.sessionModel.HasSession == false)
			{
				throw new Exception("npc warfield session data is null");
			}

			if (this.sessionModel.BattleStatus == UserNPCWarFieldSessionDataEntry.BattleStatusType.None)
			{
				throw new Exception("npc warfield session data's battle status is invalid");
			}

			UserNPCWarFieldSessionDataEntry sessionData = this.sessionModel.SessionData;
			// Battle power is charged only while UsedBattlePower is zero or less. Recording the
			// amount afterwards stops a second call for the same session from charging again.
			if (sessionData.UsedBattlePower <= 0)
			{
				BattlePower battlePower = ModelFacade.Get<UserModel>().BattlePower;
				// The explicit comparison throws before Reduce is tried, and a false result from
				// Reduce is still treated as a failure.
				if (battlePower.Value < this.WarField.UseBattlePower)
				{
					throw new Exception("too much useBP");
				}

				bool isReduce = battlePower.Reduce((int)this.WarField.UseBattlePower);
				if (isReduce == false)
				{
					throw new Exception("BP Reduce failed");
				}

				sessionData.UsedBattlePower = this.WarField.UseBattlePower;
			}

			SingleHelperData sindleHelperData = new SingleHelperDataBuilder().BuildByDict(sessionData.HelperInfoMap);
			uint enemyUnitID = 0;
			// BattleStatus is offset by one into the EnemyUnitIdMap keys, so a status whose value
			// is 2 looks up key 1. A missing key leaves the ID at 0, and the check below throws.
			int battleStatusIndex = (int)sessionData.BattleStatus - 1;
			if (this.WarField.EnemyUnitIdMap.ContainsKey(battleStatusIndex))
			{
				enemyUnitID = this.WarField.EnemyUnitIdMap[battleStatusIndex];
			}

			if (enemyUnitID <= 0)
			{
				throw new Exception("battle status is invalid");
			}

			// Copies each character of a unit field by field into CharacterData, keeping the
			// unit's order; this is used for every opposing unit.
			Func<IUnit, List<CharacterData>> retrieveCharacterData = delegate(IUnit unit)
			{
				List<CharacterData> characterData = new List<CharacterData>();
				unit.Characters.ForEach(delegate(ICharacter character)
				{
					CharacterData unitCharacter = new CharacterData(
						character.SlotID,
						character.CharacterID,
						character.Name,
						character.AttributeID,
						character.Rarity,
						character.Lv,
						character.MaxLv,
						character.ExpForCurrentLv,
						character.MaxExpForCurrentLv,
						character.BelongingTo,
						character.JobID,
						character.MaxLife,
						character.CurrentLife,
						character.LastLife,
						character.Atk,
						character.Def,
						character.Wis,
						character.BattleAIID,
						character.CurrentBtlSklGauge,
						character.MaxBtlSklGauge,
						null,
						character.Trait,
						character.Resistance,
						character.Luck,
						character.CurrentCharacterTypeID,
						character.CurrentCharacterTypeMaturity,
						null);
					characterData.Add(unitCharacter);
				});
				return characterData;
			};

			// Used for the attacking unit. When helperSlotID has a value, the helper's data comes
			// first and the unit's own character in that slot is dropped. For slots 1, 2 and 3
			// with a helper in slot 2, the list becomes helper(2), 1, 3.
			Func<IUnit, byte?, List<CharacterData>> retrieveCharacterDataForEnemy = delegate(IUnit unit, byte? helperSlotID)
			{
				List<CharacterData> characterData = new List<CharacterData>();
				if (helperSlotID != null)
				{
					// The helper entry carries -1 for both experience fields and for type
					// maturity, and uint.MaxValue as BattleAIID, the same values that
					// RetrieveHelperCharacterData uses.
					CharacterData helperCharacter = new CharacterData(
						sindleHelperData.SlotID.Value,
						sindleHelperData.CharacterID,
						sindleHelperData.CharacterName,
						sindleHelperData.AttributeID,
						sindleHelperData.Rarity,
						sindleHelperData.Level,
						sindleHelperData.MaxLevel,
						-1,
						-1,
						sindleHelperData.BelongingTo,
						sindleHelperData.JobID,
						sindleHelperData.MaxLife,
						sindleHelperData.CurrentLife, sindleHelperData.CurrentLife,
						sindleHelperData.EffectiveAtk,
						sindleHelperData.EffectiveDef,
						sindleHelperData.EffectiveWis,
						uint.MaxValue,
						(int)sindleHelperData.CurrentSkillGauge,
						sindleHelperData.MaxSkillGauge,
						null,
						sindleHelperData.Trait,
						sindleHelperData.Resistance,
						sindleHelperData.CharacterLuck,
						sindleHelperData.CharacterCurrentCharacterTypeID,
						-1, null);
					characterData.Add(helperCharacter);
				}

				foreach (var character in unit.Characters)
				{
					if (helperSlotID != null && character.SlotID == helperSlotID.Value)
					{
						continue;
					}

					CharacterData unitCharacter = new CharacterData(
						character.SlotID,
						character.CharacterID,
						character.Name,
						character.AttributeID,
						character.Rarity,
						character.Lv,
						character.MaxLv,
						character.ExpForCurrentLv,
						character.MaxExpForCurrentLv,
						character.BelongingTo,
						character.JobID,
						character.MaxLife,
						character.CurrentLife,
						character.LastLife,
						character.Atk,
						character.Def,
						character.Wis,
						character.BattleAIID,
						character.CurrentBtlSklGauge,
						character.MaxBtlSklGauge,
						null,
						character.Trait,
						character.Resistance,
						character.Luck,
						character.CurrentCharacterTypeID,
						character.CurrentCharacterTypeMaturity,
						null);
					characterData.Add(unitCharacter);
				}

				return characterData;
			};

			IUnit attackingUnit = this.WarField.AttackingUnit;
			IUnit defendingUnit = this.WarField.DefendingUnit;
			// A helper with a SlotID is merged into the unit's list above. Without one, this call
			// returns a separate helper record instead, so only one of the two forms is filled.
			CharacterData helperCharacterData = this.RetrieveHelperCharacterData(sindleHelperData);
			CharacterData mainCharacterData = null;
			IArea enemyArea = defendingUnit.CurrentArea;
			IPlayer enemyPlayer = this.WarField.GetPlayerBySide(WarFieldSide.Player);

			CharacterData mainCharacter = null;
			// The main character is copied from the unit's own list, so the copy survives even
			// when the helper takes its slot. Without a helper slot, mainCharacter stays null.
			if (sindleHelperData.SlotID != null)
			{
				byte mainCharacterSlotID = this.WarField.AttackingUnit.MainCharacter.SlotID;
				foreach (ICharacter character in attackingUnit.Characters)
				{
					if (character.SlotID == mainCharacterSlotID)
					{
						mainCharacter = new CharacterData(character.SlotID, character.CharacterID, character.Name, character.AttributeID, character.Rarity, character.Lv, character.MaxLv, character.ExpForCurrentLv, character.MaxExpForCurrentLv, character.BelongingTo, character.JobID, character.MaxLife, character.CurrentLife, character.LastLife, character.Atk, character.Def, character.Wis, character.BattleAIID, character.CurrentBtlSklGauge, character.MaxBtlSklGauge, null, character.Trait, character.Resistance, character.Luck, character.CurrentCharacterTypeID, character.CurrentCharacterTypeMaturity, null);
					}
				}
			}

			Dictionary<uint, uint> droppedLootMap = new Dictionary<uint, uint>();
			IEnumerator lootTypeIterator = LootType.GetLootTypeIterator();
			while (lootTypeIterator.MoveNext())
			{
				uint lootType = (uint)lootTypeIterator.Current;
				droppedLootMap[lootType] = enemyPlayer.GetDroppedLootCount(lootType);
			}

			// ３連戦
			List<BattleInitParam.ThreeContinuousBattleUnit> enemyUnitDataList = new List<BattleInitParam.ThreeContinuousBattleUnit>();
			// Every living opposing unit in the current unit's area becomes one battle in the
			// chain, numbered from 1. With three units they get 1, 2 and 3, and only the third has
			// isLastUnit set.
			IPlayer myPlayer = this.WarField.GetCurrentPlayer();
			IUnit currentUnit = myPlayer.Deck.CurrentUnit;
			List<IUnit> opponentAliveUnits = currentUnit.CurrentArea.GetOpponentAliveUnits(myPlayer);
			for (int i = 0; i < opponentAliveUnits.Count; i++)
			{
				IUnit opponentUnit = opponentAliveUnits[i];
				bool isLastUnit = i == (opponentAliveUnits.Count - 1);
				BattleInitParam.UnitData unitData = new BattleInitParam.UnitData(opponentUnit.Side, opponentUnit.UnitID, retrieveCharacterData(opponentUnit), opponentUnit.MainCharacter.SlotID, mainCharacterData, isLastUnit);
				BattleInitParam.ThreeContinuousBattleUnit threeContinuousBattleUnit = new BattleInitParam.ThreeContinuousBattleUnit((uint)(i + 1), unitData);
				enemyUnitDataList.Add(threeContinuousBattleUnit);
			}

			// Passes the current battle's random seed, along with a background built from the
			// defending unit's area and the war field's weather.
			BattleInitParam param =
				BattleInitParam.BuildForThreeContinuousBattle(
					"NPCWarField.BattleInitParam",
					new BattleInitParam.UnitData(
						attackingUnit.Side,
						attackingUnit.UnitID,
						retrieveCharacterDataForEnemy(attackingUnit, sindleHelperData.SlotID),
						attackingUnit.MainCharacter.SlotID,
						helperCharacterData,
						attackingUnit.IsMainUnit
					),
					enemyUnitDataList,
					new BattleInitParam.BGParam(
						enemyArea.AreaType,
						this.WarField.Weather,
						enemyArea.StageType
					),
					this.WarField.CurrentBattle.RandomSeed,
					mainCharacter,
					null
				);
			// After the battle the game returns to the NPC war field. BattlePowerNum carries
			// UseBattlePower, the cost of this encounter.
			param.TransSceneOnBattleFinished = Scenes.NpcWarField;
			param.BattlePowerNum = this.WarField.UseBattlePower;
			return param;
		}

		private BattleInitParam GetReplayBattleInitParam()
		{
			// The as-cast yields null for a missing or differently typed entry, and Execute turns
			// that null into an exception. IsReplay is set on the stored object itself.
			var battleInitParam = HeapManager.Get(this.replayParamKey) as BattleInitParam;
			if (battleInitParam != null)
			{
				battleInitParam.IsReplay = true;
			}

			return battleInitParam;
		}

		/// <summary>
		/// Returns a separate helper record only when the helper has no slot. Before copying, it
		/// attaches the city power-up params for the helper's attribute to the SingleHelperData; in
		/// slot mode it returns null.
		/// </summary>
		private CharacterData RetrieveHelperCharacterData(SingleHelperData singleHelperData)
        {
            if (singleHelperData.SlotID == null)
            {
                CityModel.PowerUpParams cityPowerUpParams = this.GetCityPowerUpParams(singleHelperData.AttributeID);
                singleHelperData.CityPowerUpParams = cityPowerUpParams;
                return new CharacterData(
                    0,
                    singleHelperData.CharacterID,
                    singleHelperData.CharacterName,
                    singleHelperData.AttributeID,
                    singleHelperData.Rarity,
                    singleHelperData.Level,
                    singleHelperData.MaxLevel,
                    -1,
                    -1,
                    singleHelperData.BelongingTo,
                    singleHelperData.JobID,
                    singleHelperData.MaxLife,
                    singleHelperData.CurrentLife, 
                    singleHelperData.CurrentLife,
                    singleHelperData.EffectiveAtk,
                    singleHelperData.EffectiveDef,
                    singleHelperData.EffectiveWis,
                    uint.MaxValue,
                    (int)singleHelperData.CurrentSkillGauge,
                    singleHelperData.MaxSkillGauge,
                    null,
                    singleHelperData.Trait,
                    singleHelperData.Resistance,
                    singleHelperData.CharacterLuck, 
                    singleHelperData.CharacterCurrentCharacterTypeID,
                    -1, null);
            }

            return null;
        }

		/// <summary>
		/// Maps attribute IDs 2 to 5 to the spear, horse, bow and gun city params. Any other ID,
		/// such as 1, throws ArgumentException, which aborts PreProcessBattle.
		/// </summary>
		private CityModel.PowerUpParams GetCityPowerUpParams(uint attributeID)
		{
			CityModel cityModel = ModelFacade.Get<CityModel>();
			cityModel.Initialize(null);
			CityModel.CityParams cityParams = cityModel.GetCityParams();
			switch (attributeID)
			{
				case 2U:
					return cityParams.SpearParams;
				case 3U:
					return cityParams.HorseParams;
				case 4U:
					return cityParams.BowParams;
				case 5U:
					return cityParams.GunParams;
				default:
					throw new ArgumentException(string.Format("Invalid attributeID:{0}", attributeID));
			}
		}

		/// <summary>
		/// Retries a refused switch every 0.2 seconds. The 50th refusal throws, after 49 waits or
		/// about 9.8 seconds.
		/// </summary>
		private IEnumerator SwitchSceneRoutine(Scenes scene, object sceneSwitchParam = null, string transitionPrefab = "")
		{
			int tryCount = 0;
			while (!SceneSwitcher.SwitchScene(scene, sceneSwitchParam, transitionPrefab))
			{
				tryCount++;
				if (tryCount >= 50)
				{
					throw new Exception("SceneSwitcher.SwitchScene failed.");
				}

				yield return new WaitForSeconds(0.2f);
			}

			yield break;
		}
		/// <summary>
		/// Taken from the user's war field entry on a normal run; it decides whether the battle is
		/// simulated instead of shown.
		/// </summary>
		private bool isSkipBattle;
		private UserNPCWarFieldSessionModel sessionModel;

		/// <summary>
		/// Heap key that carries a skipped battle's parameters over to the later replay run.
		/// </summary>
		private string replayParamKey = "NPCWarField.ForReplay.BattleInitParam";
	}
}
