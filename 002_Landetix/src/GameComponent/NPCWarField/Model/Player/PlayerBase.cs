/*
 * Holds one side's state in an NPC war field: its deck, win condition, per-turn action budget,
 * dropped loot and how many times each war field event has been processed. Initialize groups event
 * master entries by type and PostInitialize binds the war field and builds the dropped-loot map,
 * so both must run before any phase coroutine. Each phase coroutine first steps the deck's
 * matching routine, then adds player-level work, such as checking the win condition after a unit
 * acts. When a battle ends with no living opponents left in the area, or when a unit stops moving
 * with no attack pending, the unit occupies its area and applies the area effect, and every other
 * player may spawn reinforcements there. State is saved and loaded as nested string-keyed
 * dictionaries under the "Player" key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;

using Landetix.Model.WarField.Loot;

using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Battle;
using Landetix.GameComponent.NPCWarField.Model.Command;
using Landetix.GameComponent.NPCWarField.Model.Deck;
using Landetix.GameComponent.NPCWarField.Model.WinCondition;

namespace Landetix.GameComponent.NPCWarField.Model.Player
{
	/// <summary>
	/// Side, Deck, WinCondition and reservedLoots are read here without null checks, so they need
	/// values before PostInitialize or any phase method runs.
	/// </summary>
	public abstract class PlayerBase : ModelBase, IPlayer, IModelBase
	{
		// ハンドルしうる戦場イベントを種類ごとにまとめたMapコレクション
		protected Dictionary<uint, List<WarFieldEventMasterEntry>> warFieldEventMastersByType;

		// この戦場中のそれぞれの戦場イベントが処理された回数
		protected Dictionary<uint, uint> warFieldEventProcessCountMap;

		/// <summary>
		/// Every loot this player can drop; only those whose Dropped flag is set are copied into
		/// droppedLootsMap.
		/// </summary>
		protected List<ILootModel> reservedLoots;
		/// <summary>
		/// Maps loot type to dropped loots; it is rebuilt from scratch on each update, so it
		/// reflects Dropped flags as of the last rebuild, not live.
		/// </summary>
		protected Dictionary<uint, List<ILootModel>> droppedLootsMap;

		/// <summary>
		/// Reset to 0 by Initialize and carried through save data as CurrentDropOrder.
		/// </summary>
		protected uint currentDropOrder;

		public abstract IEnumerator ProcessMainOfUnitAction();

		protected abstract void ResetActionCountPerTurn();

		protected IWarField WarField { get; set; }

		public uint Side { get; protected set; }

		public IDeck Deck { get; protected set; }

		public uint ActionCountPerTurn { get; protected set; }

		// アクションが消費された回数
		public uint CurrentActionCount { get; protected set; }

		// 勝敗条件
		public IWinCondition WinCondition { get; protected set; }

		public IWinCondition PrimaryWinCondition { get { return WinCondition.PrimaryCondition; } }

		public virtual List<List<string>> WinConditionDescriptions { get { return WinCondition.Descriptions; } }

		public List<List<string>> WinConditionDescriptionsAsDefeatConditionOfOpponents { get { return WinCondition.DescriptionsAsDefeatConditionOfOpponents; } }

		// === モデルを画面に連携 ===

		public IUnit SpawningReinforcementUnit { get; protected set; }

		public WarFieldEventMasterEntry HandlingWarFieldEventMaster { get; protected set; }

		public bool IsAuto { get; protected set; }

		/// <summary>
		/// Entries of the same Type end up in one list, in input order, and a type absent from the
		/// input gets no key; the process-count map is replaced with an empty one, which
		/// LoadSaveData later fills.
		/// </summary>
		public void Initialize(List<WarFieldEventMasterEntry> warFieldEventMasters)
		{
			currentDropOrder = 0;

			Dictionary<uint, List<WarFieldEventMasterEntry>> warFieldEventMastersByType =
				new Dictionary<uint, List<WarFieldEventMasterEntry>>();

			warFieldEventMasters.ForEach(delegate(WarFieldEventMasterEntry warFieldEventMaster)
			{
				if (!warFieldEventMastersByType.ContainsKey(warFieldEventMaster.Type))
				{
					warFieldEventMastersByType.Add(warFieldEventMaster.Type, new List<WarFieldEventMasterEntry>());
				}
				warFieldEventMastersByType[warFieldEventMaster.Type].Add(warFieldEventMaster);
			});

			this.warFieldEventMastersByType = warFieldEventMastersByType;
			warFieldEventProcessCountMap = new Dictionary<uint, uint>();
		}

		public virtual void PostInitialize(IWarField warField)
		{
			// Every phase coroutine reads WarField, so this must run before any of them.
			this.WarField = warField;
			UpdateDroppedLootsMap();
		}

		/// <summary>
		/// Every type from LootType's iterator gets an empty list first, so count and list lookups
		/// for those types succeed even when nothing has dropped.
		/// </summary>
		protected virtual void UpdateDroppedLootsMap()
		{
			droppedLootsMap = new Dictionary<uint, List<ILootModel>>();

			IEnumerator lootTypeIterator = LootType.GetLootTypeIterator();
			while (lootTypeIterator.MoveNext())
			{
				uint lootType = (uint)lootTypeIterator.Current;
				droppedLootsMap[lootType] = new List<ILootModel>();
			}

			reservedLoots.ForEach(delegate(ILootModel loot)
			{
				if (loot.Dropped)
				{
					droppedLootsMap[LootType.GetLootType(loot.GetType())].Add(loot);
				}
			});
		}

		/// <summary>
		/// The action count is reset here, at turn start; the deck routine is driven with MoveNext
		/// and this yields null per step, so whatever the deck yields is discarded and each step
		/// costs one frame.
		/// </summary>
		public virtual IEnumerator ProcessBeginningOfTurn()
		{
			CurrentActionCount = 0;

			IEnumerator deckRoutine = Deck.ProcessBeginningOfTurn();
			while (deckRoutine.MoveNext())
			{
				yield return null;
			}
		}

		public virtual IEnumerator ProcessEndingOfTurn()
		{
			IEnumerator deckRoutine = Deck.ProcessEndingOfTurn();
			while (deckRoutine.MoveNext())
			{
				yield return null;
			}
		}

		public virtual IEnumerator ProcessBeginningOfUnitAction()
		{
			IEnumerator deckRoutine = Deck.ProcessBeginningOfUnitAction();
			while (deckRoutine.MoveNext())
			{
				yield return null;
			}

			// Selectable areas are logged only for the player whose turn it currently is.
			if (this == WarField.GetCurrentPlayer())
			{
				List<IArea> areas = Deck.CurrentUnit.GetCurrentSelectableAreas();
				Debug.Log(Area.ToStatusString(areas));
			}
		}

		public virtual IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit)
		{
			IEnumerator deckRoutine = Deck.ProcessEndingOfUnitAction(currentUnit);
			while (deckRoutine.MoveNext())
			{
				yield return null;
			}

			// A winner is set only when the win condition's end-of-action step returns true and it
			// then reports IsSatisfied.
			if (WinCondition.ProcessEndingOfUnitAction())
			{
				if (WinCondition.IsSatisfied)
				{
					// An enemy-side player records itself as winner; a player on any other side
					// records the war field's user-side player.
					WarField.SetWinnerPlayer(Side == WarFieldSide.Enemy ? this : WarField.GetPlayerBySide(WarFieldSide.User));
				}
			}
		}

		/// <summary>
		/// Only the player whose side owns the attacking unit handles the battle end; every other
		/// player returns at once.
		/// </summary>
		public virtual IEnumerator ProcessEndingOfBattle()
		{
			if (WarField.AttackingUnit.Side != Side)
			{
				yield break;
			}

			List<Battle.Battle.ResultCharacterValueObject> attakingUnitCharacters = 
				WarField.CurrentBattle.BattleResult.AttackingUnitCharacters;
			List<Battle.Battle.ResultCharacterValueObject> defendingUnitCharacters =
				WarField.CurrentBattle.BattleResult.DefendingUnitCharacters;

			Dictionary<byte, Battle.Battle.ResultCharacterValueObject> attakingCharacterBySlotID =
				new Dictionary<byte, Battle.Battle.ResultCharacterValueObject>();

			attakingUnitCharacters.ForEach(delegate(Battle.Battle.ResultCharacterValueObject resultCharacter)
			{
				// Add throws if two result characters share a SlotID, so slot IDs within each
				// result list must be unique.
				attakingCharacterBySlotID.Add(resultCharacter.SlotID, resultCharacter);
			});

			Dictionary<byte, Battle.Battle.ResultCharacterValueObject> defendingCharacterBySlotID =
				new Dictionary<byte, Battle.Battle.ResultCharacterValueObject>();

			defendingUnitCharacters.ForEach(delegate(Battle.Battle.ResultCharacterValueObject resultCharacter)
			{
				defendingCharacterBySlotID.Add(resultCharacter.SlotID, resultCharacter);
			});

			System.Action<Battle.Battle.ResultCharacterValueObject, ICharacter> applyBattleResult =
				delegate(Battle.Battle.ResultCharacterValueObject resultCharacter, ICharacter character)
			{
				// Life is moved to the result by damage or recovery rather than set directly; for
				// example, life 100 with result 70 calls Damage(30), and result 120 calls
				// RecoverLife(20). The gauge is set directly.
				if (resultCharacter.CurrentLife < character.CurrentLife)
				{
					character.Damage((int)(character.CurrentLife - resultCharacter.CurrentLife));
					Debug.Log(character.CurrentLife);
				}
				else if (resultCharacter.CurrentLife > character.CurrentLife)
				{
					character.RecoverLife((int)(resultCharacter.CurrentLife - character.CurrentLife));
				}
				character.SetCurrentBtlSklGauge(resultCharacter.CurrentBtlSklGauge);
			};

			IPlayer userPlayer = WarField.GetPlayerBySide(WarFieldSide.User);
			// The user's units on any area are counted before this battle's results are applied;
			// an empty list ends the method after the win/lose command, with no occupation.
			List<IUnit> unitsAlive = userPlayer.Deck.UnitsOnAnyArea();

			IUnit buddyUnit = WarField.AttackingUnit;
			buddyUnit.Characters.ForEach(delegate(ICharacter character)
			{
				// The indexer throws if a character has no result entry with its SlotID.
				Battle.Battle.ResultCharacterValueObject resultCharacter = attakingCharacterBySlotID[character.SlotID];
				applyBattleResult(resultCharacter, character);
			});

			// When the user side won, defending units in the area are handled by
			// ApplyDeadToDefendingUnits; otherwise the defending unit's characters get their
			// result values the same way as the attackers.
			if (WarField.CurrentBattle.WonSide == WarFieldSide.User)
			{
				buddyUnit.CurrentArea.ApplyDeadToDefendingUnits();
			}
			else
			{
				IUnit opponentUnit = WarField.DefendingUnit;
				opponentUnit.Characters.ForEach(delegate(ICharacter character)
				{
					Battle.Battle.ResultCharacterValueObject resultCharacter = defendingCharacterBySlotID[character.SlotID];
					applyBattleResult(resultCharacter, character);
				});
			}

			// Rebuilt so loot that became Dropped during the battle is counted.
			UpdateDroppedLootsMap();

			bool completed = false;
			// The coroutine polls once per frame until the dispatcher invokes the callback; if it
			// never does, this coroutine never finishes.
			WarField.CommandDispatcher.Dispatch(CommandType.WinOrLoseBattle, this, () =>
			{
				completed = true;
			});

			while (!completed)
			{
				yield return null;
			}

			if (unitsAlive.Count == 0)
			{
				yield break;
			}

			if (!buddyUnit.IsAlive())
			{
				yield break;
			}

			// Occupation follows only when the surviving attacking unit has no living opponents
			// left in its area.
			List<IUnit> opponentUnits = buddyUnit.CurrentArea.GetOpponentAliveUnits(this);
			if (opponentUnits.Count == 0)
			{
				IEnumerator occupyRoutine = buddyUnit.OccupyCurrentArea(null);
				while (occupyRoutine.MoveNext())
				{
					yield return null;
				}

				IEnumerator applyAreaEffectRoutine = buddyUnit.ApplyAreaEffect();
				while (applyAreaEffectRoutine.MoveNext())
				{
					yield return null;
				}

				foreach (IPlayer player in WarField.Players)
				{
					// This is a reference comparison that skips only this player; a player that is
					// not a PlayerBase casts to null and is never skipped.
					if (player as PlayerBase == this)
					{
						continue;
					}

					IEnumerator spawnRoutine = player.SpawnReinforcementsOnOccupyArea(buddyUnit.CurrentArea);
					while (spawnRoutine.MoveNext())
					{
						yield return null;
					}
				}
				yield break;
			}
		}

		/// <summary>
		/// Sends the attacking unit back; nothing in this class calls it.
		/// </summary>
		protected virtual void HandleSerialBattle()
		{
			IUnit currentUnit = WarField.AttackingUnit;
			currentUnit.MoveBack();
		}

		public virtual IEnumerator MovingUnitStopped()
		{
			if (WarField.CurrentMovingUnit.Side != Side)
			{
				yield break;
			}

			// Occupation after a stop happens only when the war field has no attacking unit.
			if (WarField.AttackingUnit != null)
			{
				yield break;
			}

			IUnit unit = WarField.CurrentMovingUnit;
			IEnumerator occupyRoutine = unit.OccupyCurrentArea(null);
			while (occupyRoutine.MoveNext())
			{
				yield return null;
			}

			IEnumerator applyAreaEffectRoutine = unit.ApplyAreaEffect();
			while (applyAreaEffectRoutine.MoveNext())
			{
				yield return null;
			}

			foreach (IPlayer player in WarField.Players)
			{
				if (player as PlayerBase == this)
				{
					continue;
				}

				IEnumerator spawnRoutine = player.SpawnReinforcementsOnOccupyArea(unit.CurrentArea);
				while (spawnRoutine.MoveNext())
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// Does nothing by default; the occupy paths above call it on every player except the
		/// occupier.
		/// </summary>
		public virtual IEnumerator SpawnReinforcementsOnOccupyArea(IArea area)
		{
			yield break;
		}

		public uint RemainingActionCount()
		{
			// Unsigned subtraction: if CurrentActionCount ever exceeds ActionCountPerTurn, the
			// result is 0.
			if (CurrentActionCount >= ActionCountPerTurn)
			{
				return 0u;
			}
			// Example: 3 actions per turn with 1 used returns 2.
			return ActionCountPerTurn - CurrentActionCount;
		}

		public void AddActionCountPerTurn(uint count)
		{
			ActionCountPerTurn += count;
		}

		public void ChangeActionCountPerTurn(uint count)
		{
			// Replaces the budget outright and leaves CurrentActionCount as is, so the remaining
			// count can drop to 0 at once.
			ActionCountPerTurn = count;
		}

		private uint IncrementActionCount()
		{
			return ++CurrentActionCount;
		}

		// === 取得アイテム ===

		public uint GetDroppedLootCount(uint lootType)
		{
			// Throws if lootType is not a key, or if called before PostInitialize builds the map.
			List<ILootModel> loots = droppedLootsMap[lootType];
			return (uint)loots.Count;
		}

		public List<ILootModel> GetDroppedLoots(uint lootType)
		{
			// A copy, so callers changing the returned list leave the stored map unchanged.
			List<ILootModel> loots = new List<ILootModel>(droppedLootsMap[lootType]);
			return loots;
		}

		// === オート実装 ===

		public virtual bool StartAuto()
		{
			return false;
		}

		public virtual bool StopAuto()
		{
			return false;
		}

		// === ユーザーアクション ===

		public virtual void UpdateCharacterTypeEffects()
		{
			foreach (IUnit unit in Deck.Units)
			{
				unit.UpdateCharacterTypeEffects();
			}
		}

		public virtual void RecoverEmptyLife(IUnit unit, System.Action callback = null)
		{
			IEnumerator routine = RecoverEmptyLifeRoutine(unit, callback);
			// Runs without waiting; the optional callback is the only signal that recovery has
			// finished.
			StartCoroutine(routine);
		}

		public virtual void RecoverEmptyLifeWithoutSklGauge(IUnit unit, System.Action callback = null)
		{
			IEnumerator routine = RecoverEmptyLifeWithoutSklGaugeRoutine(unit, callback);
			StartCoroutine(routine);
		}

		protected virtual IEnumerator RecoverEmptyLifeRoutine(IUnit unit, System.Action callback = null)
		{
			List<IUnit> unitsAlive = Deck.UnitsOnAnyArea();
			// True only when the deck still has a unit on some area; it is passed to the unit and
			// also decides whether the action-count hook runs.
			bool resetMoveCount = unitsAlive.Count > 0;

			// The second argument is true here and false in the variant without the gauge; the two
			// routines otherwise match.
			IEnumerator recoverRoutine = unit.RecoverEmptyLife(resetMoveCount, true);
			while (recoverRoutine.MoveNext())
			{
				yield return null;
			}

			if (resetMoveCount)
			{
				AdjustActionCountPerTurnAfterRecoverEmptyLife();
			}

			if (callback != null)
			{
				callback();
			}
		}

		protected virtual IEnumerator RecoverEmptyLifeWithoutSklGaugeRoutine(IUnit unit, System.Action callback = null)
		{
			List<IUnit> unitsAlive = Deck.UnitsOnAnyArea();
			bool resetMoveCount = unitsAlive.Count > 0;

			IEnumerator recoverRoutine = unit.RecoverEmptyLife(resetMoveCount, false);
			while (recoverRoutine.MoveNext())
			{
				yield return null;
			}

			if (resetMoveCount)
			{
				AdjustActionCountPerTurnAfterRecoverEmptyLife();
			}

			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Empty in the base class; it runs after a recovery only when resetMoveCount was true.
		/// </summary>
		protected virtual void AdjustActionCountPerTurnAfterRecoverEmptyLife()
		{
		}

		// === 戦場イベント ===

		public virtual void DropLoot(ILootModel loot)
		{
			// for overriding
		}

		/// <summary>
		/// The first call for an ID stores 1, and later calls add 1.
		/// </summary>
		protected void IncrementWarFieldEventProcessCount(uint warFieldEventMasterID)
		{
			if (!warFieldEventProcessCountMap.ContainsKey(warFieldEventMasterID))
			{
				warFieldEventProcessCountMap.Add(warFieldEventMasterID, 1);
			}
			else
			{
				++warFieldEventProcessCountMap[warFieldEventMasterID];
			}
		}

		// === セーブ／ロード ===

		public virtual void LoadSaveData(Dictionary<string, object> saveData)
		{
			// Reads the layout ToSaveData writes under the Player key; Side is written there but
			// not read back.
			Dictionary<string, object> data = saveData["Player"] as Dictionary<string, object>;

			// Values go through ToString and uint.Parse, so any numeric type the deserializer
			// produced loads; a missing key or a negative or non-numeric value throws.
			currentDropOrder = uint.Parse(data["CurrentDropOrder"].ToString());
			ActionCountPerTurn = uint.Parse(data["ActionCountPerTurn"].ToString());
			CurrentActionCount = uint.Parse(data["CurrentActionCount"].ToString());

			Dictionary<string, object> warFieldEventProcessCountMap =
				data["WarFieldEventProcessCountMap"] as Dictionary<string, object>;

			// Entries are added into the existing map, and Add throws on an ID already present, so
			// this expects the empty map from Initialize and a single load.
			foreach (KeyValuePair<string, object> pair in warFieldEventProcessCountMap)
			{
				this.warFieldEventProcessCountMap.Add(
					uint.Parse(pair.Key.ToString()),
					uint.Parse(pair.Value.ToString()));
			}

			Deck.LoadSaveData(data["Deck"] as Dictionary<string, object>);
		}

		public virtual Dictionary<string, object> ToSaveData()
		{
			Dictionary<string, object> rootData = new Dictionary<string, object>();

			Dictionary<string, object> data = new Dictionary<string, object>();
			data["Side"] = Side;
			data["CurrentDropOrder"] = currentDropOrder;
			data["ActionCountPerTurn"] = ActionCountPerTurn;
			data["CurrentActionCount"] = CurrentActionCount;
			data["Deck"] = Deck.ToSaveData();

			Dictionary<string, object> warFieldEventProcessCountMap =
				new Dictionary<string, object>();

			// Event IDs become string keys to match the rest of the save layout; LoadSaveData
			// parses them back to uint.
			foreach (KeyValuePair<uint, uint> pair in this.warFieldEventProcessCountMap)
			{
				warFieldEventProcessCountMap.Add(pair.Key.ToString(), pair.Value);
			}

			data["WarFieldEventProcessCountMap"] = warFieldEventProcessCountMap;

			rootData["Player"] = data;

			return rootData;
		}
	}
}
