/*
 * Base for a deck unit: numbered slots 1 through SlotNum, each holding an organized character or
 * null. Derived classes convert a raw character into its organized form, and SetCharacter writes
 * it into the backing list and rebuilds the CharacterTypeEffectApplicationModel from every
 * occupant's basic type effects, which the constructor also does. Reads go through Characters,
 * which returns a copy, and the totals, validation and what-if cost checks all sum over that copy,
 * skipping empty slots.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Deck;
using Landetix.Model.SpecialFeature.Character;

namespace Landetix.Model.DeckUnit {
	public abstract class DeckUnitBase<T, U> : IDeckUnit<T, U> 
		where T : class, ILeveledCharacter, IOrganizedInDeck
		where U : class, ILeveledCharacter {

		/// <summary>
		/// Slot n lives at index n - 1; the list must hold at least SlotNum entries for GetSlotID
		/// and IsFullyFilled to stay in range.
		/// </summary>
		IList<T> userCharacters;
		IList<byte> slotIds;

		/// <summary>
		/// Overload taking an already organized character; its storage rules are up to the derived
		/// class.
		/// </summary>
		public abstract T SetCharacter (byte slotID, T userCharacterModel);
		protected abstract T GetOrganizedUserCharacter (U userCharacter);

		/// <summary>
		/// The character list is stored without copying, so SetCharacter writes into the caller's
		/// list. SlotNum 3 yields slot IDs [1, 2, 3]. The effect model must be non-null because it
		/// is filled before the constructor returns.
		/// </summary>
		public DeckUnitBase (CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel, byte unitID, byte slotNum, IList<T> userCharacters) {
			this.UnitID = unitID;
			this.SlotNum = slotNum;
			this.Characters = userCharacters;
			this.CharacterTypeEffectApplicationModel = characterTypeEffectApplicationModel;
			
			IList<byte> slotIds = new List<byte>();
			for (byte i = 1; i <= this.SlotNum; ++i) slotIds.Add (i);
			this.SlotIds = slotIds;
			
			this.UpdateAppliedCharacterTypes();
		}
		
		/// <summary>
		/// Accepts only 1 to 5 regardless of SlotNum, so in a unit with fewer slots an ID above
		/// SlotNum passes validation and then depends on the list length.
		/// </summary>
		public static void ValidateSlotID (byte slotID) {
			if (slotID < 1) throw new ArgumentOutOfRangeException ("slot id should be greater than 0!");
			if (5 < slotID) throw new ArgumentOutOfRangeException ("slot index should be less than " + 5);
		}
		
		#region interfaces
		
		/// <summary>
		/// Every read allocates a fresh copy; callers cannot change slots through it, and loops
		/// calling GetCharacter copy the list once per call.
		/// </summary>
		public IList<T> Characters { 
			get { return new List<T>(this.userCharacters); } 
			private set { this.userCharacters = value; }
		}
		
		public byte UnitID { get; private set; }
		
		public byte SlotNum { get; private set; }
		
		/// <summary>
		/// The leader always sits in slot 1 and the strategist in slot 2.
		/// </summary>
		public byte LeaderCharacterSlotID { get { return 1; } }
		
		public byte StrategistCharacterSlotID { get { return 2; } }

		public IList<byte> SlotIds {
			get { return new List<byte>(this.slotIds); }
			private set { this.slotIds = value; }
		}

		/// <summary>
		/// A null character clears the slot. The type effects are rebuilt after every change so
		/// they always match the current occupants.
		/// </summary>
		public virtual T SetCharacter (byte slotID, U userCharacterModel) {
			DeckUnitBase<T, U>.ValidateSlotID (slotID);
			
			T organizedUserCharacter = null == userCharacterModel ? null : this.GetOrganizedUserCharacter (userCharacterModel);

			this.userCharacters[slotID - 1] = organizedUserCharacter;
			this.UpdateAppliedCharacterTypes();
			
			return organizedUserCharacter;
		}

		public T GetCharacter (byte slotID) {
			DeckUnitBase<T, U>.ValidateSlotID (slotID);
			return this.Characters [slotID - 1];
		}
		
		public T GetLeaderCharacter () {
			return this.GetCharacter (this.LeaderCharacterSlotID);
		}
		
		public T GetStrategistCharacter () {
			return this.GetCharacter (this.StrategistCharacterSlotID);
		}

		public bool IsSlotFilled (byte slotID) {
			DeckUnitBase<T, U>.ValidateSlotID (slotID);
			return null != this.GetCharacter (slotID);
		}

		public bool IsFullyFilled () {
			foreach(byte slotID in this.SlotIds) if (false == this.IsSlotFilled (slotID)) return false;
			return true;
		}
		
		/// <summary>
		/// Matches on InstanceID and returns the lowest slot holding it, or null when the character
		/// is not in this unit.
		/// </summary>
		public byte? GetSlotID (uint id) {
			for (byte i = 1; i <= this.SlotNum; ++i) {
				var userCharacter = this.GetCharacter (i);
				if (userCharacter != null && userCharacter.InstanceID == id) return i;
			}
			
			return null;
		}
		
		/// <summary>
		/// With slots [1, 2, 3], slot 2 gives 3, slot 3 gives null, and slot 9 throws.
		/// </summary>
		public byte? GetNextSlotID(byte slotID) {
			var index = this.SlotIds.IndexOf(slotID);
			if (index < 0) throw new ArgumentOutOfRangeException("Invalid slot id! ID=" + slotID);
			if (index == this.SlotIds.Count - 1) return null;
			else return this.SlotIds[index + 1];
		}

		/// <summary>
		/// NotSpecifiedLeader is reported only when slot 1 is empty while some other slot is
		/// filled, so an entirely empty unit passes. CostOver requires TotalCost to exceed the
		/// limit strictly, so a total equal to maxUnitCost passes.
		/// </summary>
		public IList<ValidationError> Validate (uint maxUnitCost) {
			IList<ValidationError> validationErrors = new List<ValidationError>();
			if (null == this.GetLeaderCharacter()) {
				foreach(byte slotID in this.SlotIds) {
					if (null != this.GetCharacter(slotID)) {
						validationErrors.Add(ValidationError.NotSpecifiedLeader);
						break;
					}
				}
			}
			if (maxUnitCost < this.TotalCost) validationErrors.Add (ValidationError.CostOver);
			return validationErrors;
		}

		/// <summary>
		/// The stat totals below add unsigned values from every filled slot; an empty unit totals
		/// 0.
		/// </summary>
		public uint TotalAttack {
			get { 
				uint result = 0;
				foreach(T userCharacter in this.Characters) {
					if (null != userCharacter) result += userCharacter.Attack;
				}
				return result;
			}
		}
		
		public uint TotalDefense {
			get { 
				uint result = 0;
				foreach(T userCharacter in this.Characters) {
					if (null != userCharacter) result += userCharacter.Defense;
				}
				return result;
			}
		}
		
		public uint TotalWisdom {
			get {
				uint result = 0;
				foreach (T userCharacter in Characters) {
					if (null != userCharacter) {
						result += userCharacter.Wisdom;
					}
				}
				return result;
			}
		}
		
		public uint TotalLife {
			get { 
				uint result = 0;
				foreach(T userCharacter in this.Characters) {
					if (null != userCharacter) result += userCharacter.Life;
				}
				return result;
			}
		}
		
		public uint TotalCost {
			get { 
				uint result = 0;
				foreach(T userCharacter in this.Characters) {
					if (null != userCharacter) result += userCharacter.Cost;
				}
				return result;
			}
		}
		
		public uint TotalLuck {
			get { 
				uint result = 0;
				foreach(T userCharacter in this.Characters) {
					if (null != userCharacter) result += userCharacter.Luck;
				}
				return result;
			}
		}
		
		public uint TotalRarity {
			get {
				uint result = 0;
				foreach (T userCharacter in Characters) {
					if (null != userCharacter) {
						result += userCharacter.Rarity;
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Predicts TotalCost after placing the character, counting a move within the unit as a
		/// swap. Example: slot 1 holds cost 4, slot 2 holds cost 3, total 7. Moving the slot-2
		/// character into slot 1 removes 4 + 3 and adds 3 + 4, leaving 7; placing an outside
		/// character of cost 6 gives 7 - 4 + 6 = 9. A null character predicts the slot being
		/// cleared. The slot ID is validated through GetCharacter.
		/// </summary>
		public bool IsCostOverIfSet (byte slotID, U userCharacterModel, uint maxCost) {
			uint currentCharacterCost = 0;
			uint setCharacterCost = 0;
			uint currentTotalCost = this.TotalCost;
			
			if (null != GetCharacter(slotID)) currentCharacterCost += GetCharacter(slotID).Cost;
			if (null != userCharacterModel) {
				// swap within the same unit
				if ((this.GetSlotID(userCharacterModel.InstanceID)).HasValue) {
					currentCharacterCost += userCharacterModel.Cost;
				}
			}
			
			if (null != userCharacterModel) setCharacterCost += userCharacterModel.Cost;
			if (null != GetCharacter (slotID) && null != userCharacterModel) {
				// swap within the same unit
				if ((this.GetSlotID (userCharacterModel.InstanceID)).HasValue) {
					setCharacterCost += GetCharacter (slotID).Cost;
				}
			}
			
			return maxCost < currentTotalCost - currentCharacterCost + setCharacterCost;
		}
		
		/// <summary>
		/// Same prediction as IsCostOverIfSet, using Rarity summed against TotalRarity and compared
		/// with maxRarityCost.
		/// </summary>
		public bool IsRarityCostOverIfSet (byte slotID, U userCharacterModel, uint maxRarityCost) {
			uint currentCharacterCost = 0;
			uint setCharacterCost = 0;
			uint currentTotalCost = this.TotalRarity;
			
			if (null != GetCharacter(slotID)) currentCharacterCost += GetCharacter(slotID).Rarity;
			if (null != userCharacterModel) {
				// swap within the same unit
				if ((this.GetSlotID(userCharacterModel.InstanceID)).HasValue) {
					currentCharacterCost += userCharacterModel.Rarity;
				}
			}
			
			if (null != userCharacterModel) setCharacterCost += userCharacterModel.Rarity;
			if (null != GetCharacter (slotID) && null != userCharacterModel) {
				// swap within the same unit
				if ((this.GetSlotID (userCharacterModel.InstanceID)).HasValue) {
					setCharacterCost += GetCharacter (slotID).Rarity;
				}
			}
			
			return maxRarityCost < currentTotalCost - currentCharacterCost + setCharacterCost;
		}
		
		public override string ToString () {
			var characterTexts = new List<string>();
			foreach (var userCharacter in this.Characters) characterTexts.Add (null == userCharacter ? "null" : userCharacter.ToString());
			return string.Format ("[UserDeckUnitModel: UserCharacters={0}]", string.Join(", ", characterTexts.ToArray()));
		}
		#endregion
		
		#region applied character types
		public CharacterTypeEffectApplicationModel CharacterTypeEffectApplicationModel { get; private set; }
		
		/// <summary>
		/// Clears and rebuilds the whole effect list rather than patching it, so the removed
		/// character's effects disappear. Effects are added in slot order, duplicates included, and
		/// each one is logged as a warning.
		/// </summary>
		void UpdateAppliedCharacterTypes () {
			this.CharacterTypeEffectApplicationModel.CharacterTypeEffects.Clear();
			foreach (var userCharacter in this.Characters) {
				if (null == userCharacter) continue;
				foreach (var characterTypeEffect in userCharacter.CurrentCharacterTypeModel.BasicEffects) {
					global::Debug.LogWarning(string.Format ("ICharacterTypeEffect: {0}", characterTypeEffect.ToString()));
					this.CharacterTypeEffectApplicationModel.CharacterTypeEffects.Add(characterTypeEffect);
				}
			}
		}
		#endregion
	}
}
