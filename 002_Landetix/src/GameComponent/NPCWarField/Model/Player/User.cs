/*
 * Drives the user's side of an NPC war field. Initialize stores the deck, win condition and
 * reserved loot, and PostInitialize builds the win condition and sets the per-turn action count.
 * The turn and unit-action coroutines are then stepped by a caller through MoveNext. StartAuto and
 * StopAuto switch automatic play, and the user's current unit acts by itself only while it is on.
 * When the acting unit has no moves left, a loot event for its area is drawn, the matching
 * reserved loot is dropped, and a GetLootEvent command is dispatched and awaited.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using Landetix.Dao.MasterData;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.NPCWarField.Model.Command;
using Landetix.GameComponent.NPCWarField.Model.Deck;
using Landetix.GameComponent.NPCWarField.Model.WinCondition;
using Landetix.GameComponent.Tutorial;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using UnityEngine;
namespace Landetix.GameComponent.NPCWarField.Model.Player
{
	public class User : PlayerBase
	{
		private uint winConditionType;
		private string winConditionText;
		/// <summary>
		/// Always one group holding one string, the text passed to Initialize.
		/// </summary>
		public override List<List<string>> WinConditionDescriptions
		{
			get
			{
				return new List<List<string>>
				{
					new List<string>
					{
						this.winConditionText
					}
				};
			}
		}
		public User()
		{
		}
		/// <summary>
		/// Must run before PostInitialize, which reads the stored win condition type and needs the
		/// Deck set here.
		/// </summary>
		public void Initialize(uint side, global::Landetix.GameComponent.NPCWarField.Model.Deck.User deck, uint winConditionType, string winConditionText, List<ILootModel> loots, List<WarFieldEventMasterEntry> warFieldEventMasters)
		{
			Initialize(warFieldEventMasters);
			this.Side = side;
			this.Deck = deck;
			this.winConditionType = winConditionType;
			this.winConditionText = winConditionText;
			this.reservedLoots = loots;
		}
		public override void PostInitialize(IWarField warField)
		{
			// The base call comes first so that base.WarField, which the factory below uses, is
			// already set.
			base.PostInitialize(warField);
			this.IsAuto = false;
			this.CurrentActionCount = 0u;
			IWinCondition winCondition = new WinConditionFactory().Create(this.winConditionType, this, base.WarField);
			base.WinCondition = winCondition;
			(this.Deck as global::Landetix.GameComponent.NPCWarField.Model.Deck.User).PostInitialize(warField, this);
			// Runs last because it counts the deck's units, so the deck must be post-initialized
			// first.
			this.ResetActionCountPerTurn();
		}
		public override IEnumerator ProcessBeginningOfTurn()
		{
			IEnumerator baseRoutine = base.ProcessBeginningOfTurn();
			// The tutorial hears of the new turn before the base routine is stepped, and the
			// action count is reset only once that routine has finished. Each inner step becomes
			// one yielded frame, and the inner routine's own yielded values are dropped.
			Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.BeginTurn, null);
			while (baseRoutine.MoveNext())
			{
				yield return null;
			}
			this.ResetActionCountPerTurn();
			yield break;
		}
		public override IEnumerator ProcessMainOfUnitAction()
		{
			// In manual play nothing happens here; the unit acts by itself only when auto is on
			// and this player holds the turn.
			if (!this.IsAuto)
			{
				yield break;
			}
			if (this != base.WarField.GetCurrentPlayer())
			{
				yield break;
			}
			Debug.Log("Process auto unit action of user player");
			IUnit unit = this.Deck.CurrentUnit;
			IEnumerator unitRoutine = unit.ProcessMainOfUnitAction();
			while (unitRoutine.MoveNext())
			{
				yield return null;
			}
			yield break;
		}
		public override IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit)
		{
			IPlayer currentPlayer = base.WarField.GetCurrentPlayer();
			// Loot events are checked only for the current player once its unit can no longer
			// move, and they finish before the base ending routine starts.
			bool unitCanMove = this == currentPlayer && this.Deck.CurrentUnit.CanMove();
			if (this == currentPlayer && !unitCanMove)
			{
				IEnumerator eventRoutine = this.ProcessEventsOnEndingOfUnitAction();
				while (eventRoutine.MoveNext())
				{
					yield return null;
				}
			}
			IEnumerator baseRoutine = base.ProcessEndingOfUnitAction(currentUnit);
			while (baseRoutine.MoveNext())
			{
				yield return null;
			}
			yield break;
		}
		private IEnumerator ProcessEventsOnEndingOfUnitAction()
		{
			// An area ID of 0 stands for no unit or no area and ends the routine without events.
			uint currentUnitAreaID = (uint)((this.Deck.CurrentUnit == null || this.Deck.CurrentUnit.CurrentArea == null) ? 0 : this.Deck.CurrentUnit.CurrentArea.ID);
			if (currentUnitAreaID == 0u)
			{
				yield break;
			}
			if (this.warFieldEventMastersByType.ContainsKey(701u))
			{
				List<WarFieldEventMasterEntry> warFieldEventMasters = this.FindAllValidWarFieldEventMasters(WarFieldEventType.GetLoot, currentUnitAreaID);
				// Only entries with a reserved loot of the same event ID can be returned, so the
				// Find below yields a loot whenever an entry was selected.
				WarFieldEventMasterEntry selectedWarFieldEventMaster = this.DrawWarFieldGetLootEventActivation(warFieldEventMasters);
				if (selectedWarFieldEventMaster != null)
				{
					ILootModel droppledLoot = this.reservedLoots.Find((ILootModel reservedLoot) => {
						return reservedLoot.UserLootData.WarFieldEventID == selectedWarFieldEventMaster.ID;
					});
					this.DropLoot(droppledLoot);
					base.UpdateDroppedLootsMap();
					bool completed = false;
					// The entry is held in HandlingWarFieldEventMaster only while the command
					// runs. The loop waits one frame per pass until the dispatcher's completion
					// callback sets completed.
					this.HandlingWarFieldEventMaster = selectedWarFieldEventMaster;
					base.WarField.CommandDispatcher.Dispatch(CommandType.GetLootEvent, this, delegate
					{
						completed = true;
					});
					while (!completed)
					{
						yield return null;
					}
					this.HandlingWarFieldEventMaster = null;
					// A process count above 0 makes FindAllValidWarFieldEventMasters skip this
					// entry afterwards.
					base.IncrementWarFieldEventProcessCount(selectedWarFieldEventMaster.ID);
				}
			}
			yield break;
		}
		private List<WarFieldEventMasterEntry> FindAllValidWarFieldEventMasters(WarFieldEventType warFieldEventType, uint areaID)
		{
			return this.warFieldEventMastersByType[(uint)warFieldEventType].FindAll((WarFieldEventMasterEntry entry) => {
				// Entries already processed at least once are excluded.
				if (this.warFieldEventProcessCountMap.ContainsKey(entry.ID) && this.warFieldEventProcessCountMap[entry.ID] > 0u)
				{
					return false;
				}
				// An empty area list matches any area. Find returns 0 when no ID matches, so an
				// area ID of 0 counts as no match.
				if (entry.WarFieldAreaIDs.Count > 0 && entry.WarFieldAreaIDs.Find((uint eachAreaID) => {
					return areaID == eachAreaID;
				}) == 0u)
				{
					return false;
				}
				return true;
			});
		}
		private WarFieldEventMasterEntry DrawWarFieldEventActivation(List<WarFieldEventMasterEntry> warFieldEventMasters)
		{
			if (warFieldEventMasters.Count == 0)
			{
				return null;
			}
			// The comparison returns a random -1, 0 or 1, so the order in which entries are tried
			// varies between calls.
			warFieldEventMasters.Sort((WarFieldEventMasterEntry a, WarFieldEventMasterEntry b) => {
				return UnityEngine.Random.Range(-1, 2);
			});
			using (List<WarFieldEventMasterEntry>.Enumerator warFieldEventMasterEnumerator = warFieldEventMasters.GetEnumerator())
			{
				while (warFieldEventMasterEnumerator.MoveNext())
				{
					WarFieldEventMasterEntry warFieldEventMaster = warFieldEventMasterEnumerator.Current;
					// An entry without a rate is accepted at once. An entry with a rate passes
					// with probability Rate/10000, so 2500 gives 0.25, and otherwise the next
					// entry is tried. Returns null if none pass.
					uint? rate = warFieldEventMaster.Rate;
					if (rate.HasValue)
					{
						rate = warFieldEventMaster.Rate;
						if (!this.Lot((float)rate.Value / 10000f))
						{
							continue;
						}
					}
					return warFieldEventMaster;
				}
			}
			return null;
		}
		private WarFieldEventMasterEntry DrawWarFieldGetLootEventActivation(List<WarFieldEventMasterEntry> warFieldEventMasters)
		{
			if (warFieldEventMasters.Count == 0)
			{
				return null;
			}
			// The randomized order decides which of several entries with reserved loot is chosen.
			warFieldEventMasters.Sort((WarFieldEventMasterEntry a, WarFieldEventMasterEntry b) => {
				return UnityEngine.Random.Range(-1, 2);
			});
			WarFieldEventMasterEntry selectedWarFieldEventMaster = warFieldEventMasters.Find((WarFieldEventMasterEntry eventMaster) => {
				return this.reservedLoots.Find((ILootModel loot) => {
					return loot.UserLootData.WarFieldEventID == eventMaster.ID;
				}) != null;
			});
			return selectedWarFieldEventMaster;
		}
		private bool Lot(float rate)
		{
			// A rate of 0 never passes and a rate above 1 always does.
			return UnityEngine.Random.Range(0f, 1f) < rate;
		}
		protected override void HandleSerialBattle()
		{
			IUnit attackingUnit = base.WarField.AttackingUnit;
			// Marks the attacking unit's current area as the area in serial battle.
			base.WarField.SetAreaInSerialBattle(attackingUnit.CurrentArea);
		}
		protected override void ResetActionCountPerTurn()
		{
			// Gives one action per unit standing on any area, so three placed units give 3.
			base.ActionCountPerTurn = (uint)this.Deck.UnitsOnAnyArea().Count;
		}
		public override void DropLoot(ILootModel loot)
		{
			// The order counter is incremented before the drop, so the first loot dropped gets
			// order 1.
			this.currentDropOrder += 1u;
			loot.Drop(this.currentDropOrder);
			base.UpdateDroppedLootsMap();
		}
		public override bool StartAuto()
		{
			// Returns false without dispatching anything when auto is already on.
			if (this.IsAuto)
			{
				return false;
			}
			this.IsAuto = true;
			// Once the StartAuto command completes, unit action restarts so that the now-automatic
			// ProcessMainOfUnitAction can act.
			base.WarField.CommandDispatcher.Dispatch(CommandType.StartAuto, this, delegate
			{
				base.WarField.RestartUnitAction();
			});
			return true;
		}
		public override bool StopAuto()
		{
			// Returns false when auto is already off. The StopAuto command is dispatched without a
			// completion callback.
			if (!this.IsAuto)
			{
				return false;
			}
			this.IsAuto = false;
			base.WarField.CommandDispatcher.Dispatch(CommandType.StopAuto, this, null);
			return true;
		}
		protected override IEnumerator RecoverEmptyLifeRoutine(IUnit unit, Action callback = null)
		{
			// The callback is held back from the base routine and invoked only after all of its
			// steps have run.
			IEnumerator baseRoutine = base.RecoverEmptyLifeRoutine(unit, null);
			while (baseRoutine.MoveNext())
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}
		protected override void AdjustActionCountPerTurnAfterRecoverEmptyLife()
		{
			uint actionCount = 0u;
			// Sums each placed unit's MaxMoveCount instead of counting units, so units with 2 and
			// 3 moves give 5.
			this.Deck.UnitsOnAnyArea().ForEach(delegate(IUnit unit)
			{
				actionCount += unit.MaxMoveCount;
			});
			base.ActionCountPerTurn = actionCount;
		}
	}
}
