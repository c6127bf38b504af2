/*
 * Finds the restriction that applies to a deck or to a deck unit. A wrapped IUnitRestrictions,
 * when one is given, is asked first. Only if it returns null is this object's own list searched,
 * in insertion order. The first match wins, and null means nothing applies. UnitRestriction is the
 * immutable record stored in that list.
 */
using System.Collections.Generic;
using Landetix.Model.Character;

namespace Landetix.Model.DeckOrganize
{
	public class UnitRestrictions : IUnitRestrictions
	{
		/// <summary>
		/// An optional delegate consulted first; its results override this object's own
		/// restrictions.
		/// </summary>
		private IUnitRestrictions unitRestrictions;
		private IList<IUnitRestriction> restrictions = new List<IUnitRestriction>();

		public UnitRestrictions()
		{
		}

		public UnitRestrictions(IUnitRestrictions unitRestrictions)
		{
			this.unitRestrictions = unitRestrictions;
		}
		
		public IUnitRestriction GetRestriction(byte deckID, byte unitID)
		{
			if (unitRestrictions != null) {
				var restriction = unitRestrictions.GetRestriction(deckID, unitID);
				if (restriction != null) {
					return restriction;
				}
			}
			foreach (var restriction in restrictions) {
				if (restriction.DeckID == deckID && restriction.UnitID == unitID) {
					return restriction;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Ignores the unit ID and returns the first restriction recorded for the deck.
		/// </summary>
		public IUnitRestriction GetRestriction(byte deckID)
		{
			if (unitRestrictions != null) {
				var restriction = unitRestrictions.GetRestriction(deckID);
				if (restriction != null) {
					return restriction;
				}
			}
			foreach (var restriction in restrictions) {
				if (restriction.DeckID == deckID) {
					return restriction;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Appends without checking for duplicates, so an earlier restriction for the same deck and
		/// unit shadows later ones in the lookups.
		/// </summary>
		public IUnitRestriction AddRestriction(byte deckID, byte unitID, string message)
		{
			IUnitRestriction restriction = new UnitRestriction(deckID, unitID, message);
			restrictions.Add(restriction);
			return restriction;
		}
	}

	public class UnitRestriction : IUnitRestriction
	{
		public UnitRestriction(byte deckID, byte unitID, string message)
		{
			DeckID = deckID;
			UnitID = unitID;
			Message = message;
		}

		public byte DeckID {
			private set;
			get;
		}

		public byte UnitID {
			private set;
			get;
		}

		public string Message {
			private set;
			get;
		}
	}
}
