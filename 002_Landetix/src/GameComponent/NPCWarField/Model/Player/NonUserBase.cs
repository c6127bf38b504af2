/*
 * Shared base for computer-controlled players: it marks them automatic, runs the deck's current
 * unit on its own turn, and spawns reinforcements when an area is occupied.
 * SpawnReinforcementsOnOccupyArea selects unprocessed enemy-appear events tied to that area and
 * passes them to SpawnReinforcements. For each event, SpawnReinforcements places the unit in a
 * chosen area, waits for a dispatched command's callback, and then has the unit occupy that area.
 * Inner coroutines are drained with MoveNext while yielding null, so each inner step costs one
 * frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.NPCWarField.Model.Algorithm;
using Landetix.GameComponent.NPCWarField.Model.Command;
using Landetix.GameComponent.NPCWarField.Model.Deck;
using Landetix.GameComponent.NPCWarField.Model.Unit;
using Landetix.Model.WarField.Loot;
using TeldaRel;

using Landetix.GameComponent.NPCWarField.Model.WinCondition;

namespace Landetix.GameComponent.NPCWarField.Model.Player
{
	public abstract class NonUserBase : PlayerBase
	{
		#region public method

		public void Initialize(uint side, global::Landetix.GameComponent.NPCWarField.Model.Deck.Enemy deck, List<WarFieldEventMasterEntry> warFieldEventMasters) {
			this.Initialize(warFieldEventMasters);
			this.Side = side;
			this.Deck = deck;
			this.reservedLoots = new List<ILootModel>();
		}

		public override void PostInitialize(IWarField warField)
		{
			base.PostInitialize (warField);
			
			this.IsAuto = true;

			this.CurrentActionCount = 0;
		}
		
		public override IEnumerator ProcessBeginningOfTurn()
		{
			var baseRoutine = base.ProcessBeginningOfTurn ();
			while (baseRoutine.MoveNext ())
			{
				yield return null;
			}
		}
		
		/// <summary>
		/// Ends without moving when another player is current or the deck has no current unit;
		/// otherwise it runs that unit's action routine to completion.
		/// </summary>
		public override IEnumerator ProcessMainOfUnitAction()
		{
			// 自分のターンでなければ移動しない
			if (this != this.WarField.GetCurrentPlayer())
			{
				yield break;
			}

			Debug.Log ("Process unit action of non-user player");

			// 移動ユニットを取得
			var unit = this.Deck.CurrentUnit;

			if (unit == null)
			{
				Debug.Log ("No current unit.");

				//移動可能なユニットがいないので、自身の行動も終了させない
				yield break;
			}

			var unitRoutine = unit.ProcessMainOfUnitAction ();
			while (unitRoutine.MoveNext ())
			{
				yield return null;
			}

		}

		public override IEnumerator SpawnReinforcementsOnOccupyArea (IArea area)
		{
			if(area == null) {
				yield break;
			}

			var areaID = area.ID;

			List<WarFieldEventMasterEntry> eventMasters = null;
			if(this.warFieldEventMastersByType.ContainsKey((uint)Landetix.Model.WarField.WarFieldEventType.EnemyAppear)) {
				// Keeps EnemyAppear events that have no recorded processing and whose area list
				// contains the occupied area. Find returns 0 when no ID matches, so a non-zero
				// result means the area is listed.
				eventMasters = this.warFieldEventMastersByType[(uint)Landetix.Model.WarField.WarFieldEventType.EnemyAppear].FindAll(each => {
					// 処理済みならスキップ
					if(this.warFieldEventProcessCountMap.ContainsKey(each.ID) && this.warFieldEventProcessCountMap[each.ID] > 0) {
						return false;
					}
					return (each.WarFieldAreaIDs.Find(eachAreaID => {
						return eachAreaID == areaID;
					}) != 0);
				});
			}

			if(eventMasters == null || eventMasters.Count == 0) {
				yield break;
			}

			var routine = this.SpawnReinforcements(eventMasters);
			while(routine.MoveNext()) {
				yield return null;
			}
		}
		#endregion
		
		#region private method
		
		protected virtual IEnumerator SpawnReinforcements (List<WarFieldEventMasterEntry> eventMasters) {
			// Indexes the deck's units by enemy unit ID so each event can find its unit; Add
			// throws if two units share an ID.
			var unitByEnemyUnitID = new Dictionary<uint, global::Landetix.GameComponent.NPCWarField.Model.Unit.NonUserBase>();
			this.Deck.Units.ForEach (unit => {
				var nonUser = unit as global::Landetix.GameComponent.NPCWarField.Model.Unit.NonUserBase;
				unitByEnemyUnitID.Add (nonUser.EnemeyUnitID, nonUser);
			});

			foreach (var eventMaster in eventMasters) {

				if(eventMaster.WarFieldEnemyUnitID == 0 || !unitByEnemyUnitID.ContainsKey(eventMaster.WarFieldEnemyUnitID)) {
					continue;
				}

				var unit = unitByEnemyUnitID[eventMaster.WarFieldEnemyUnitID];

				IArea selectedArea = null;
				List<IArea> areas = null;

				// A unit with an initial area takes that area when no opponent unit is alive
				// there, otherwise a random area free of opponent units. A unit without one picks
				// at random among areas that are unowned or owned by a non-opponent.
				if (unit.InitialAreaID > 0) {

					// candidate areas are those without opponent's alive units.

					areas = this.WarField.Areas.FindAll (area => {
						return (area.GetOpponentAliveUnits (this).Count == 0);
					});

					selectedArea = this.WarField.NPCAreas.GetAreaByID (unit.InitialAreaID);
					if (!areas.Contains (selectedArea)) { 
						selectedArea = null;
					}

				} else {

					var opponentPlayerSet = new HashSet<IPlayer>();
					this.WarField.GetOpponentPlayersBySide(this.Side).ForEach(player => {
						opponentPlayerSet.Add(player);
					});

					// areas not owned by an opponent
					areas = this.WarField.Areas.FindAll(area => {
						return (area.CurrentOwnerPlayer == null || !opponentPlayerSet.Contains(area.CurrentOwnerPlayer));
					});
				}

				if (selectedArea == null && areas.Count > 0)
				{
					// Integer Random.Range excludes the upper bound, so the index stays within
					// 0..Count-1.
					var rand = UnityEngine.Random.Range (0, areas.Count);
					selectedArea = areas [rand];
				}

				// When no area qualifies, the event is skipped without being counted, so a later
				// occupation can trigger it again.
				if (selectedArea != null && eventMaster != null)
				{
					// Raising the count first makes later occupations treat this event as
					// processed.
					IncrementWarFieldEventProcessCount (eventMaster.ID);
					unit.SpawnReinforcement(this, selectedArea);

					// These expose the unit and event being handled while the command runs, and
					// are cleared after the unit occupies its area.
					SpawningReinforcementUnit = unit;
					HandlingWarFieldEventMaster = eventMaster;
					
					bool completed = false;
					this.WarField.CommandDispatcher.Dispatch (
						CommandType.SpawningReinforcementUnit,
						this,
						() => {
							completed = true;
						}
					);

					while (!completed) {
						yield return null;
					}
				
					//うめる
					var occupyRoutine = unit.OccupyCurrentArea(null);
					while(occupyRoutine.MoveNext()) {
						yield return null;
					}

					SpawningReinforcementUnit = null;
					HandlingWarFieldEventMaster = null;
				}
			}
		}
		
		#endregion

		#region private class
		/// <summary>
		/// Pairs a reinforcement unit with the event entry that calls it in.
		/// </summary>
		protected class Reinforcement {
			public Reinforcement(IUnit unit, WarFieldEventMasterEntry warFieldEventMaster)
			{
				this.Unit = unit;
				this.WarFieldEventMaster = warFieldEventMaster;
			}

			public IUnit Unit { get; private set; }	// 援軍のユニット
			public WarFieldEventMasterEntry WarFieldEventMaster { get; private set; }	// 援軍のWarFieldEventのマスターエントリ
		}

		#endregion
		#region protected member

		protected AreaPathFinder areaPathFinder;
		#endregion
	}
}
