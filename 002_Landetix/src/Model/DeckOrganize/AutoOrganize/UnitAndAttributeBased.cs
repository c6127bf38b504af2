/*
 * Fills a deck from a candidate character list, one character per round, and yields null after
 * each round so a caller can run it as a coroutine. Units are visited in rotation; a unit is
 * marked finished when no candidate fits. Each round takes the first candidate whose own cost is
 * within allowedCost and whose JobID is unused. A suitable candidate goes into the first empty
 * slot of the chosen unit. Otherwise it is dropped. Because each round either uses up a JobID or
 * removes a candidate, the candidates run out, every unit is finished, and the rotation ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.DeckCharacter;
using Landetix.Model.DeckUnit;
using System.Collections;
using Landetix.Model.SpecialFeature.Character;

namespace Landetix.Model.DeckOrganize.AutoOrganize
{
	public class UnitAndAttributeBased :
		IAutoOrganize<
	TmpSpecialFeatureUserDeckUnitModel,
	IOrganizedSpecialFeatureUserCharacter,
	ISpecialFeatureUserCharacter>
	{
		
		private IComparer<ISpecialFeatureUserCharacter> comparer;
		
		public UnitAndAttributeBased ()
		{
			comparer = new CharacterPropertyComparer();
			// Target units start empty; the filter helpers read this list and AttributeFilter.
			UnitTarget = new List<byte>();
		}
		
		public IList<byte> UnitTarget { get; set; }
		//絞り込みするユニットの属性
		public CharacterAttributeModel AttributeFilter { get; set; }
		
		/// <summary>
		/// Adds only IDs not already listed, so the list never holds duplicates.
		/// </summary>
		public void AddTargetUnit(byte unitID)
		{
			if (UnitTarget.IndexOf (unitID) < 0) {
				UnitTarget.Add (unitID);
			}
		}
		
		public void RemoveTargetUnit(byte unitID)
		{
			if (0 <= UnitTarget.IndexOf (unitID)) {
				UnitTarget.Remove (unitID);
			}
		}
		
		public void RemoveAllTargets()
		{
			UnitTarget.Clear ();
		}
		
		
		public System.Collections.IEnumerator AutoOrganize (IDeck<TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deck, IList<ISpecialFeatureUserCharacter> characters, uint allowedCost)
		{
			// Maps JobID to used; at most one character per job is placed.
			var usedJobs = new Dictionary<uint, bool>();	
			var units = deck.DeckUnits;
			// Shared with GetUnitEnumerator, which reads these flags lazily, so a flag set in one
			// round takes effect before the next unit is chosen; a repeated UnitID in DeckUnits
			// makes Add throw.
			var unitFinished = new Dictionary<byte, bool>();
			
			foreach (var unit in units) {
				unitFinished.Add(unit.UnitID, false);
			}
			
			//ユニットごとに処理
			var candidates = new List<ISpecialFeatureUserCharacter>(characters);
			foreach (var unit in GetUnitEnumerator (units, unitFinished)) {

				var nextCharacter = GetNextCharacter(candidates, allowedCost, usedJobs);
				
				//割り当てキャラクターがなければ終了
				if(nextCharacter == null){
					unitFinished[unit.UnitID] = true;
					continue;
				}

				TmpSpecialFeatureUserDeckUnitModel lastUnit = null;
				uint cost;
				
				//各ユニットの条件を順番にチェック
				foreach (var currentUnit in units) {
					// TotalCost is read from the deck on each pass, so it includes characters
					// placed in earlier rounds.
					var currentCost = deck.GetDeckUnit(currentUnit.UnitID).TotalCost;

					if (lastUnit == null || lastUnit.UnitID < currentUnit.UnitID) {
						lastUnit = currentUnit;
					}

					cost = currentCost + nextCharacter.Cost;

					if (currentUnit.UnitID == unit.UnitID && cost <= allowedCost) {
						lastUnit = currentUnit;
					}
				}

				cost = deck.GetDeckUnit(lastUnit.UnitID).TotalCost + nextCharacter.Cost;

				// When the cost does not fit, nothing is recorded and the character is dropped from
				// the candidates: the loop above ends on the unit with the highest ID whatever the
				// round's unit, so it would never fit on a retry.
				if (cost <= allowedCost) {
					// Needs at least one unfilled slot in the chosen unit; if there is none, First
					// throws InvalidOperationException.
					deck.SetCharacter(lastUnit.UnitID, lastUnit.SlotIds.First(slotID => !lastUnit.IsSlotFilled(slotID)), nextCharacter);
					// Cannot throw on a duplicate key, because GetNextCharacter skips every JobID
					// already in usedJobs; the placed character stays in the candidate list but is
					// skipped from then on.
					usedJobs.Add(nextCharacter.JobID, true);	
				} else {
					candidates.Remove(nextCharacter);
				}
				yield return null;
			}
		}
		
		/// <summary>
		/// Endless round-robin over units that wraps the index back to zero; it stops only when
		/// every flag in isFinished is true, and yields nothing for a null or empty list.
		/// </summary>
		private IEnumerable<TmpSpecialFeatureUserDeckUnitModel> GetUnitEnumerator(IList<TmpSpecialFeatureUserDeckUnitModel> units, IDictionary<byte, bool> isFinished ) {
			if (units == null || units.Count == 0) {
				yield break;
			}
			
			var index = 0;
			while(true){

				var isAllFinished = true;
				// The flags are re-read before every step, so changes the caller makes between
				// yields are seen.
				foreach(var isUnitFinished in isFinished.Values){
					isAllFinished &= isUnitFinished;
				}
				 
				if (isAllFinished == true) {
					yield break;
				}

				if(units.Count <= index) {
					index = 0;
				}

				if(isFinished[units[index].UnitID] == false){
					yield return units[index];
				}
				index++;
			}
		}
		
		/// <summary>
		/// Returns the first match in list order, or null when no candidate is affordable with an
		/// unused job.
		/// </summary>
		private ISpecialFeatureUserCharacter GetNextCharacter(IList<ISpecialFeatureUserCharacter> userCharacters, uint allowedCost, IDictionary<uint, bool> usedJobs)
		{
			foreach (var userCharacter in userCharacters) {
				if (userCharacter.Cost <= allowedCost && !usedJobs.ContainsKey(userCharacter.JobID)) {
					return userCharacter;
				}
			}
			return null;
		}
		

		
		/// <summary>
		/// True when the unit's ID is in UnitTarget.
		/// </summary>
		private bool FilterUnit(IDeckUnit<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> unit)
		{
			return 0 <= UnitTarget.IndexOf (unit.UnitID);
		}
		
		private bool FilterNegativeUnit(IDeckUnit<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> unit)
		{
			return UnitTarget.IndexOf (unit.UnitID) < 0;
		}
		
		/// <summary>
		/// With no AttributeFilter every character passes; otherwise only characters with that
		/// attribute ID pass.
		/// </summary>
		private bool FilterCharacter(ISpecialFeatureUserCharacter userCharacter)
		{
			if (AttributeFilter == null) {
				return true;
			}
			
			return userCharacter.AttributeID == AttributeFilter.ID;
		}
	}
}
