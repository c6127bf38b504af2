using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.PlayerData;
using Landetix.Model.Character;
using Landetix.Model.DeckUnit;

namespace Landetix.Model.Deck
{
	/// <summary>
	/// A deck of units, whose name is kept in the user's deck data. A character stands at most
	/// once in a deck: setting one that is already placed swaps it with the slot's occupant.
	/// </summary>
	public abstract class DeckModelBase<T, U, W> : IDeck<T, U, W>
		where T : class, IDeckUnit<U, W>
		where U : class, ILeveledCharacter, IOrganizedInDeck
		where W : class, ILeveledCharacter
	{
		private readonly UserDeckDataEntry userDeckDataEntry;
		private readonly IList<T> deckUnits;

		protected DeckModelBase(UserDeckDataEntry userDeckDataEntry, byte deckID, byte unitNum, IList<T> deckUnits)
		{
			this.userDeckDataEntry = userDeckDataEntry;
			this.DeckID = deckID;
			this.UnitNum = unitNum;
			this.deckUnits = deckUnits;
		}

		public abstract CharacterChange<U> SetCharacter(byte unitID, byte slotID, U characterModel);

		public string Name
		{
			get { return userDeckDataEntry.Name; }
			set { userDeckDataEntry.Name = value; }
		}

		public byte DeckID { get; private set; }

		public byte UnitNum { get; private set; }

		public IList<T> DeckUnits
		{
			get { return new List<T>(deckUnits); }
		}

		public IList<byte> UnitIds
		{
			get { return deckUnits.Select(unit => unit.UnitID).ToList(); }
		}

		/// <summary>
		/// The placed characters of every unit, empty slots left out.
		/// </summary>
		public IList<U> AllCharacters
		{
			get { return deckUnits.SelectMany(unit => unit.Characters).Where(character => character != null).ToList(); }
		}

		public uint TotalAttack { get { return Sum(unit => unit.TotalAttack); } }
		public uint TotalLife { get { return Sum(unit => unit.TotalLife); } }
		public uint TotalCost { get { return Sum(unit => unit.TotalCost); } }
		public uint TotalLuck { get { return Sum(unit => unit.TotalLuck); } }
		public uint TotalRarity { get { return Sum(unit => unit.TotalRarity); } }

		private uint Sum(System.Func<T, uint> value)
		{
			uint total = 0;
			foreach (T unit in deckUnits) { total += value(unit); }
			return total;
		}

		/// <summary>
		/// The unit with the ID, or null.
		/// </summary>
		public T GetDeckUnit(byte unitID)
		{
			return deckUnits.FirstOrDefault(unit => unit.UnitID == unitID);
		}

		/// <summary>
		/// The unit holding the character with the instance ID, or null.
		/// </summary>
		public T GetDeckUnit(uint id)
		{
			return deckUnits.FirstOrDefault(unit => unit.GetSlotID(id).HasValue);
		}

		/// <summary>
		/// Whether the character would share its job with another one of the deck, or with one
		/// of jobIDs, once set in the slot. The slot's occupant counts only if it stays in the deck,
		/// that is if it is swapped to the set character's old slot.
		/// </summary>
		public bool IsSameNameIfSet(byte unitID, byte slotID, W characterModel, IList<uint> jobIDs = null)
		{
			if (characterModel == null) { return false; }
			if (jobIDs != null && jobIDs.Contains(characterModel.JobID)) { return true; }
			bool isPlaced = GetDeckUnit(characterModel.InstanceID) != null;
			U occupant = GetDeckUnit(unitID).GetCharacter(slotID);
			foreach (U character in AllCharacters)
			{
				if (character.InstanceID == characterModel.InstanceID) { continue; }
				if (!isPlaced && occupant != null && character.InstanceID == occupant.InstanceID) { continue; }
				if (character.JobID == characterModel.JobID) { return true; }
			}
			return false;
		}

		/// <summary>
		/// Empties every slot but the first that holds the same character.
		/// </summary>
		public void ValidateDuplicatedCharacter()
		{
			HashSet<uint> seen = new HashSet<uint>();
			foreach (T unit in deckUnits)
			{
				foreach (byte slotID in unit.SlotIds)
				{
					U character = unit.GetCharacter(slotID);
					if (character != null && !seen.Add(character.InstanceID))
					{
						unit.SetCharacter(slotID, (W)null);
					}
				}
			}
		}

		/// <summary>
		/// Each unit's errors, NoUnitAvailable for a deck with no character and DupulicatedJobID
		/// when two characters share a job; each error once.
		/// </summary>
		public IList<ValidationError> Validate(uint maxUnitCost)
		{
			List<ValidationError> errors = new List<ValidationError>();
			foreach (T unit in deckUnits) { errors.AddRange(unit.Validate(maxUnitCost)); }
			IList<U> characters = AllCharacters;
			if (characters.Count == 0) { errors.Add(ValidationError.NoUnitAvailable); }
			if (characters.Select(character => character.JobID).Distinct().Count() < characters.Count)
			{
				errors.Add(ValidationError.DupulicatedJobID);
			}
			return errors.Distinct().ToList();
		}

		/// <summary>
		/// Sets the character, or empties the slot for null. A character already in the deck
		/// changes places with the slot's occupant; otherwise the occupant leaves the deck.
		/// </summary>
		public CharacterChange<U> SetCharacter(byte unitID, byte slotID, W characterModel)
		{
			T unit = GetDeckUnit(unitID);
			U occupant = unit.GetCharacter(slotID);
			T formerUnit = characterModel == null ? null : GetDeckUnit(characterModel.InstanceID);
			if (formerUnit == null)
			{
				U set = unit.SetCharacter(slotID, characterModel);
				return new CharacterChange<U>(set, occupant, 0, null);
			}

			byte formerSlotID = formerUnit.GetSlotID(characterModel.InstanceID).Value;
			if (formerUnit.UnitID == unitID && formerSlotID == slotID)
			{
				return new CharacterChange<U>(occupant, null, 0, null);
			}
			formerUnit.SetCharacter(formerSlotID, occupant);
			U specified = unit.SetCharacter(slotID, characterModel);
			return new CharacterChange<U>(specified, occupant, formerUnit.UnitID, formerSlotID);
		}

		/// <summary>
		/// Copies the name and every slot to a deck of the same shape.
		/// </summary>
		public void CopyTo<V>(IDeck<V, U, W> dest) where V : class, IDeckUnit<U, W>
		{
			dest.Name = Name;
			foreach (T unit in deckUnits)
			{
				V destUnit = dest.GetDeckUnit(unit.UnitID);
				foreach (byte slotID in unit.SlotIds)
				{
					destUnit.SetCharacter(slotID, unit.GetCharacter(slotID));
				}
			}
		}

		/// <summary>
		/// Whether the same characters stand in the same slots.
		/// </summary>
		public bool IsSame<V>(IDeck<V, U, W> deck) where V : class, IDeckUnit<U, W>
		{
			foreach (T unit in deckUnits)
			{
				V other = deck.GetDeckUnit(unit.UnitID);
				if (other == null) { return false; }
				foreach (byte slotID in unit.SlotIds)
				{
					U mine = unit.GetCharacter(slotID);
					U theirs = other.GetCharacter(slotID);
					if ((mine == null) != (theirs == null)) { return false; }
					if (mine != null && mine.InstanceID != theirs.InstanceID) { return false; }
				}
			}
			return true;
		}
	}
}
