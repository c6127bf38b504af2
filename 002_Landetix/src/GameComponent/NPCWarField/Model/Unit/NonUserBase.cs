/*
 * Shared base for units not controlled by the user, built from EnemyUnit data. Initialize stores
 * that data and the event entries, and PostInitialize places the unit in its starting area for its
 * player. The unit-action overrides step the base routines, then clear the move tactic when a
 * matching event exists for the unit's area.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.NPCWarField.Model.Player;
using Landetix.Model.WarField;
using UnityEngine;
namespace Landetix.GameComponent.NPCWarField.Model.Unit
{
	public abstract class NonUserBase : UnitBase
	{
		protected global::Landetix.Model.WarField.EnemyUnit enemyUnit;
		protected List<WarFieldEventMasterEntry> warFieldEventMasters;
		public uint EnemeyUnitID
		{
			get
			{
				return this.enemyUnit.ID;
			}
		}
		public bool IsHidden
		{
			get
			{
				return this.enemyUnit.IsHidden;
			}
		}
		public uint InitialAreaID
		{
			get
			{
				return this.enemyUnit.WarFieldAreaID;
			}
		}
		public override bool IsMainUnit
		{
			get
			{
				return this.enemyUnit.IsMainUnit;
			}
		}
		protected NonUserBase()
		{
		}
		public void Initialize(global::Landetix.Model.WarField.EnemyUnit enemyUnit, List<WarFieldEventMasterEntry> warFieldEventMasters)
		{
			base.Initialize();
			this.enemyUnit = enemyUnit;
			// A null event list becomes an empty one, so later Find calls need no null check.
			if (warFieldEventMasters == null)
			{
				warFieldEventMasters = new List<WarFieldEventMasterEntry>();
			}
			this.warFieldEventMasters = warFieldEventMasters;
			this.UnitID = enemyUnit.UnitID;
		}
		public virtual void PostInitialize(IWarField warField, global::Landetix.GameComponent.NPCWarField.Model.Player.NonUserBase player, global::Landetix.GameComponent.NPCWarField.Model.Deck.Enemy deck)
		{
			base.PostInitialize(warField, player, deck);
			global::Landetix.Model.WarField.EnemyUnit enemyUnit = this.enemyUnit;
			// Only visible units with an area ID above 0 are placed. An ID not found among the war
			// field's areas leaves the unit with no current area.
			if (enemyUnit.WarFieldAreaID > 0u && !enemyUnit.IsHidden)
			{
				IArea area = this.warField.NPCAreas.GetAreaByID(enemyUnit.WarFieldAreaID);
				if (area != null)
				{
					area.AddUnit(this);
					// Placing the unit also gives the area to the owning player.
					area.ChangeOwnerPlayer(player);
					base.CurrentArea = area;
				}
			}
			this.moveTactic = null;
		}
		public override IEnumerator ProcessMainOfUnitAction()
		{
			IEnumerator baseRoutine = base.ProcessMainOfUnitAction();
			while (baseRoutine.MoveNext())
			{
				yield return null;
			}
			// This only logs when no area is selectable, and the routine yields nothing further
			// either way.
			List<IArea> selectableAreas = base.GetCurrentSelectableAreas();
			if (selectableAreas.Count == 0)
			{
				Debug.Log("Non-user player cant move any units. Skip action.");
			}
			yield break;
		}
		public override IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit)
		{
			IEnumerator baseRoutine = base.ProcessEndingOfUnitAction(currentUnit);
			while (baseRoutine.MoveNext())
			{
				yield return null;
			}
			// The move tactic is reconsidered only after the base ending routine has finished.
			this.ChangeMoveTacticOnEndingOfUnitAction(currentUnit);
			yield break;
		}
		protected virtual void ChangeMoveTacticOnEndingOfUnitAction(IUnit unit)
		{
			if (unit == null)
			{
				return;
			}
			uint areaID = unit.CurrentArea.ID;
			// Matches the first entry of type 204 whose area list contains the unit's area ID.
			// Find returns 0 on a miss, so an area ID of 0 never matches, and neither do entries
			// with an empty area list.
			WarFieldEventMasterEntry matchedEventMaster = this.warFieldEventMasters.Find((WarFieldEventMasterEntry eventMaster) => {
				return eventMaster.Type == 204u && this.CurrentArea != null && eventMaster.WarFieldAreaIDs.Find((uint eachAreaID) => {
					return eachAreaID == areaID;
				}) != 0u;
			});
			if (matchedEventMaster != null)
			{
				Debug.Log(string.Format("Change move tactic. Unit:{0}-{1} Event:{2}", this.Side, this.UnitID, matchedEventMaster));
				// Clearing moveTactic is the whole effect of a match.
				this.moveTactic = null;
			}
		}
		public void SpawnReinforcement(IPlayer player, IArea area)
		{
			// Adds the unit to the area and clears its move tactic, as the placement in
			// PostInitialize does, but without changing the area's owner.
			area.AddUnit(this);
			this.CurrentArea = area;
			this.moveTactic = null;
		}
	}
}
