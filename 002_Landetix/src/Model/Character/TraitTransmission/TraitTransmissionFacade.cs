/*
 * Runs a trait transmission for the current user. A base character is chosen by ID and one of its
 * traits is picked. Exec then checks readiness, removes the character from the character
 * inventory, adds the model's trait book count, deducts the money and sends usage, gain and
 * transmission logs. The facade and the model share the base character: setting it here forwards
 * it to the model, which drops its trait choice when the character changes. SetBaseCharacter must
 * come before setting TraitID. After a successful Exec, Reset reloads the user and inventories and
 * clears the base character.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.HadoopLogs;
using Landetix.Model.Inventory;

namespace Landetix.Model.Character.TraitTransmission
{
	public class TraitTransmissionFacade
	{
		private ITraitTransmissionModel traitTransmissionModel;
		private UserCharacterModel baseCharacter;

		private UserCharacterBuilder userCharacterBuilder;
		private CharacterInventory characterInventory;
		private TraitBookInventory traitBookInventory;

		private FavoriteCharacterDetectionModel favoriteCharacterDetectionModel;
		/// <summary>
		/// GetRestrictionViolations checks these in list order, and any hit blocks transmission.
		/// </summary>
		private IList<ITraitTransmissionRestriction> restrictions;
		
		public TraitTransmissionFacade (ITraitTransmissionModel traitTransmissionModel, IList<ITraitTransmissionRestriction> restrictions, FavoriteCharacterDetectionModel favoriteCharacterDetectionModel)
		{
			this.TraitTransmissionModel = traitTransmissionModel;
			this.restrictions = restrictions;
			this.favoriteCharacterDetectionModel = favoriteCharacterDetectionModel;

			// Reset fills User, the character builder and the inventories that the other members
			// rely on.
			Reset ();
		}

		public UserModel User { get; private set; }
		
		public ITraitTransmissionModel TraitTransmissionModel {
			get { return traitTransmissionModel; }
			private set {
				traitTransmissionModel = value;
			}
		}

		public UserCharacterModel BaseCharacter {
			get { return baseCharacter; }
			private set {
				baseCharacter = value;
				// Forwarding keeps the model in step; the model clears its TraitID when a
				// different character is set.
				this.TraitTransmissionModel.BaseCharacter = value;
			}
		}

		public uint? TraitID
		{
			get { return this.TraitTransmissionModel.TraitID; }
			// The model's setter throws if no base character is set, if the character lacks the
			// trait, or if the trait is not inheritable or has no trait book.
			set { this.TraitTransmissionModel.TraitID = value; }
		}

		public uint RequiredMoney
		{
			get { return this.TraitTransmissionModel.RequiredMoney; }
		}

		public bool HasBaseCharacter { get { return !(BaseCharacter == null); } }

		public bool HasTraitID { get { return TraitID.HasValue; } }

		/// <summary>
		/// Compares the model's cost with the user's money. With no trait chosen the cost is 0, so
		/// this holds; a cost of 500 against 300 money gives false.
		/// </summary>
		public bool HasRequiredMoney { get { return this.TraitTransmissionModel.RequiredMoney <= this.User.Money; } }

		public bool IsBaseCharacterLevelMax {
			get {
				if (BaseCharacter == null) {
					return false;
				}
				return BaseCharacter.IsCharacterAtEnhancementLevelMax;
			}
		}

		public bool IsBaseCharacterProtected {
			get {
				if (BaseCharacter == null) {
					return false;
				}
				return BaseCharacter.IsProtected;
			}
		}

		public bool IsBaseCharacterFavorite {
			get {
				if (BaseCharacter == null) {
					return false;
				}
				return favoriteCharacterDetectionModel.IsFavoriteCharacter (BaseCharacter);
			}
		}

		/// <summary>
		/// Combines selection state, funds and the restriction list. With the default list, this
		/// also covers deck, protected, favorite and level checks.
		/// </summary>
		public bool IsAbleToTransmit { get { var result = HasBaseCharacter && HasTraitID && HasRequiredMoney && IsCharacterActuallyTransmittable (BaseCharacter); return result; } }

		public UserCharacterModel SetBaseCharacter (uint id)
		{
			// Passes the previous character to the builder's Remove before building its
			// replacement.
			if (BaseCharacter != null) {
				userCharacterBuilder.Remove (BaseCharacter);
			}

			BaseCharacter = userCharacterBuilder.BuildByID (id);
			return BaseCharacter;
		}

		/// <summary>
		/// Uses only the model's eligibility rule and ignores the restriction list.
		/// </summary>
		public bool IsCharacterPotentiallyTransmittable (UserCharacterModel userCharacter)
		{
			return this.TraitTransmissionModel.IsCharacterTransmittable (userCharacter);
		}

		public bool IsCharacterActuallyTransmittable (IUserCharacter userCharacter)
		{
			return GetRestrictionViolations (userCharacter).Count == 0;
		}

		/// <summary>
		/// Returns the restrictions that apply, in list order. An empty list means there is no
		/// violation.
		/// </summary>
		public IList<ITraitTransmissionRestriction> GetRestrictionViolations (IUserCharacter userCharacter)
		{
			IList<ITraitTransmissionRestriction> restrictions = new List<ITraitTransmissionRestriction> ();
			foreach (var restriction in this.restrictions) {
				if (restriction.IsRestricted (userCharacter)) {
					restrictions.Add (restriction);
				}
			}
			return restrictions;
		}

		/// <summary>
		/// Preconditions are checked in order, and each failure throws its own message before any
		/// inventory or money changes.
		/// </summary>
		public TraitTransmissionResult Exec ()
		{
			if (!HasBaseCharacter) {
				throw new Exception ("Set base character first!");
			}
			if (!HasTraitID) {
				throw new Exception ("Specify trait id!");
			}
			if (!HasRequiredMoney) {
				throw new Exception ("The user doesn't have enough money!");
			}
			if (!IsBaseCharacterLevelMax) {
				throw new Exception ("Base character's level should be at max!");
			}
			if (IsBaseCharacterProtected) {
				throw new Exception ("Base Character is protected!");
			}
			if (IsBaseCharacterFavorite) {
				throw new Exception ("Base Character is favorite character!");
			}
			if (!IsCharacterActuallyTransmittable (BaseCharacter)) {
				throw new Exception ("Base character isnt actually transmittable! Suspect deck.");
			}

			// Read once and reused for the deduction and for both the money log and the
			// transmission log.
			var requiredMoney = this.TraitTransmissionModel.RequiredMoney;

			var traitTransmissionResult = new TraitTransmissionResult ();
			traitTransmissionResult.BaseCharacterID = BaseCharacter.CharacterID;
			traitTransmissionResult.BaseCharacterInstanceID = BaseCharacter.InstanceID;
			traitTransmissionResult.BaseCharacterRarity = BaseCharacter.Rarity;
			// User.Money is cast to uint here and again after the deduction.
			traitTransmissionResult.BeforeMoney = (uint)User.Money;
			traitTransmissionResult.BeforeTraitID = TraitID.Value;

			// The character leaves the inventory and its use log is sent before the trait book is
			// granted.
			RemoveBaseCharacter ();
			var traitBook = traitBookInventory.GetByElementID (this.TraitTransmissionModel.TraitBookID.Value);
			traitBook.Increase (this.TraitTransmissionModel.TraitBookNum.Value);

			// For example, 1000 money with a cost of 300 leaves 700, which is recorded as
			// AfterMoney.
			this.User.Money = this.User.Money - (int)requiredMoney;
			traitTransmissionResult.AfterMoney = (uint)User.Money;
			traitTransmissionResult.AfterTraitBookID = this.TraitTransmissionModel.TraitBookID.Value;
			traitTransmissionResult.AfterTraitBookNum = this.TraitTransmissionModel.TraitBookNum.Value;
			traitTransmissionResult.AfterTraitBookName = this.TraitTransmissionModel.TraitBookName;

			// The money currency entry supplies the name recorded in the money use log.
			var currencyMaster = DaoFacade.GetDao<CurrencyMaster> ();
			var currencyEntry = (CurrencyMasterEntry)currencyMaster.GetEntry (InventoryItemType.Money.ElementID.ToString ());

			var useMoneyItemLog = new UseItemLog (
				                  InventoryItemType.Money.TypeID,
				                  InventoryItemType.Money.ElementID,
				                  UseItemLog.UsePurposeType.OBJ_TRAIT_TRANSMISSION,
				                  requiredMoney,
				                  0,
				                  0,
				                  0,
				                  currencyEntry.Name,
				                  string.Empty,
				                  string.Empty,
				                  0,
				                  0
								);
			useMoneyItemLog.Send ();

			// The book name for the gain log comes from a newly built trait book model, not from
			// the model's TraitBookName.
			var traitBookModel = new Trait.TraitBookBuilder ().BuildByID (this.TraitTransmissionModel.TraitBookID.Value);
			var getItemLog = new GetItemLog ((int)InventoryItemType.TraitBook.TypeID,
				                 (int)this.TraitTransmissionModel.TraitBookID.Value,
				                 GetItemLog.ItemFromType.TRAIT_TRANSMISSION,
				                 (int)this.TraitTransmissionModel.TraitBookNum.Value,
				                 traitBookModel.Name
								);
			getItemLog.Send ();

			var traitTransmissionLog = new TraitTransmissionLog (traitTransmissionResult.BaseCharacterID,
										   traitTransmissionResult.BaseCharacterRarity,
				                           traitTransmissionResult.BeforeTraitID,
				                           traitTransmissionResult.AfterTraitBookID,
                                           requiredMoney
									);
			traitTransmissionLog.Send ();

			// Clearing the base character also clears the model's trait, and User and the
			// inventories are reloaded for the next run.
			Reset ();

			return traitTransmissionResult;
		}

		/// <summary>
		/// Called from the constructor and at the end of each successful Exec.
		/// </summary>
		private void Reset ()
		{
			User = ModelFacade.Get<UserModel> ();
			userCharacterBuilder = new UserCharacterBuilder ();

			BaseCharacter = null;
			characterInventory = InventoryModel.GetInventory<CharacterInventory> ();
			traitBookInventory = InventoryModel.GetInventory<TraitBookInventory> ();
		}

		/// <summary>
		/// Removes the character by instance ID, then logs one unit of it used for trait
		/// transmission, with its ID, name and rarity.
		/// </summary>
		private void RemoveBaseCharacter ()
		{
			var baseCharacterID = BaseCharacter.CharacterID;
			var baseCharacterName = BaseCharacter.Name;
			var baseCharacterRarity = BaseCharacter.Rarity;
			characterInventory.RemoveEntry (BaseCharacter.InstanceID);
			var useItemLog = new UseItemLog (
				InventoryItemType.Character.TypeID,
				baseCharacterID,
				UseItemLog.UsePurposeType.OBJ_TRAIT_TRANSMISSION,
				1,
				(uint)0,
				0,
				0,
				baseCharacterName,
				string.Empty,
				string.Empty,
				baseCharacterRarity,
				0
				);
			useItemLog.Send ();
		}
	}
}
