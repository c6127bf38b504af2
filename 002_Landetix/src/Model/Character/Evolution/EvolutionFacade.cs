/*
 * Runs one character evolution for the current user. A caller picks a base character by instance
 * ID, and the facade gives it to the evolution model and rebuilds the list of required evolution
 * materials from the model's evolution set. The Has* and IsAbleToEvolve properties report
 * readiness from that state. Exec then swaps the old character for the evolved one, carries its
 * attributes across, charges money, consumes materials, sends logs and calls Reset. Reset replaces
 * the user, model, builders, material list and inventory, so no base character stays selected
 * after an evolution.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.HadoopLogs;
using Landetix.Model.Character.Trait;
using Landetix.Model.DeckCharacter;
using Landetix.Model.Inventory;

namespace Landetix.Model.Character.Evolution
{
	public class EvolutionFacade
	{
		private UserCharacterModel baseCharacter;
		private EvolutionModel evolutionModel;
		private UserCharacterBuilder userCharacterBuilder;
		private UserRequiredEvolutionMaterialItemBuilder userRequiredEvolutionMaterialBuilder;
		private IList<IUserRequiredItem> userRequiredItem;
		private CharacterInventory characterInventory;

		public UserModel User { get; private set; }

		public EvolutionModel EvolutionModel
		{
			get { return evolutionModel; }
			private set { evolutionModel = value; }
		}

		public UserCharacterModel BaseCharacter
		{
			get { return baseCharacter; }
			// The model must receive the character before UpdateEvolutionMaterial runs, because
			// that method reads the model's EvolutionSet to rebuild the material list.
			private set
			{
				baseCharacter = value;
				evolutionModel.BaseCharacter = value;
				UpdateEvolutionMaterial();
			}
		}

		public IList<IUserRequiredItem> UserRequiredItem
		{
			get { return userRequiredItem; }
			private set { userRequiredItem = value; }
		}

		public bool HasRequiredMoney
		{
			get { return evolutionModel.RequiredMoney <= User.Money; }
		}

		public bool HasRequiredMaterials
		{
			get
			{
				// An empty material list leaves ret true, so a set with no required items counts
				// as satisfied.
				bool ret = true;
				foreach (IUserRequiredItem userRequiredItem in UserRequiredItem)
				{
					ret &= userRequiredItem.HasRequiredNum;
				}
				return ret;
			}
		}

		public bool HasBaseCharacter
		{
			get { return !(BaseCharacter == null); }
		}

		public bool IsBaseCharacterLevelMax
		{
			// This dereferences BaseCharacter directly and fails when none is set; callers check
			// HasBaseCharacter first.
			get { return BaseCharacter.IsCharacterAtEnhancementLevelMax; }
		}

		public bool HasEvolutionSet
		{
			get { return !(EvolutionModel.EvolutionSet == null); }
		}

		public bool IsAbleToEvolve
		{
			get
			{
				// HasBaseCharacter is evaluated before IsBaseCharacterLevelMax, so the &&
				// short-circuit keeps the level check from touching a null base character.
				bool ret = (HasEvolutionSet &&
				            HasRequiredMoney &&
				            HasRequiredMaterials &&
				            HasBaseCharacter &&
				            IsBaseCharacterLevelMax);
				return ret;
			}
		}

		public EvolutionFacade()
		{
			Reset();
		}

		/// <summary>
		/// Returns true when at least one evolution set starts from the given master character ID;
		/// it needs no facade instance.
		/// </summary>
		public static bool HasAnyEvolutionSet(uint characterID)
		{
			EvolutionSetBuilder evolutionSetBuilder = new EvolutionSetBuilder();
			return 1 <= evolutionSetBuilder.BuildByFromCharacterID(characterID).Count;
		}

		public UserCharacterModel SetBaseCharacter(uint id)
		{
			// The previous base character is passed to the builder's Remove before a new one is
			// built, so at most one base character is held through this builder.
			if (!(BaseCharacter == null))
			{
				userCharacterBuilder.Remove(BaseCharacter);
			}
			BaseCharacter = userCharacterBuilder.BuildByID(id);
			return BaseCharacter;
		}

		public void UnsetBaseCharacter()
		{
			if (!(BaseCharacter == null))
			{
				userCharacterBuilder.Remove(BaseCharacter);
			}
			BaseCharacter = null;
		}

		public EvolutionResult Exec()
		{
			if (!HasBaseCharacter)
			{
				throw new Exception("Set base character first!");
			}
			if (!HasEvolutionSet)
			{
				throw new Exception("The base character does not have any evolution set!");
			}
			if (!HasRequiredMoney)
			{
				throw new Exception("The user doesn't have enough money!");
			}
			if (!HasRequiredMaterials)
			{
				throw new Exception("The user doesn't have required items!");
			}
			if (!IsBaseCharacterLevelMax)
			{
				throw new Exception("Base character's level should be at max!");
			}

			// Everything needed from the old character is read here, because RemoveBaseCharacter
			// deletes its inventory entry further down.
			uint requiredMoney = EvolutionModel.RequiredMoney;
			FavoriteCharacterDetectionModel fcdm = new FavoriteCharacterDetectionModel();
			bool isProteced = BaseCharacter.IsProtected;
			bool isFavotite = fcdm.IsFavoriteCharacter(BaseCharacter);
			IDictionary<uint, uint?> traitSlots = new Dictionary<uint, uint?>();
			// Trait slots are copied into a dictionary keyed by slot ID and later replayed onto
			// the new character; slots whose TraitID is null are skipped then.
			foreach (IInheritedTraitSlot traitSlot in BaseCharacter.InheritedTraitSlots)
			{
				traitSlots[traitSlot.SlotID] = traitSlot.TraitID;
			}

			EvolutionResult evolutionResult = new EvolutionResult();
			evolutionResult.MaterialItems = GetMaterialItems();
			evolutionResult.BeforeMoney = (uint)User.Money;
			evolutionResult.BeforeCharacterID = BaseCharacter.CharacterID;
			evolutionResult.BeforeCharacterInstanceID = BaseCharacter.InstanceID;
			evolutionResult.BeforeLuck = EvolutionModel.ExpectedLuck;
			evolutionResult.BeforeActiveSkillName = BaseCharacter.BattleActiveSkillName;

			RemoveBaseCharacter();

			// AddEntry returns a list of created entries; one is requested, so element 0 is the
			// new character and supplies its instance ID.
			InventoryItemCharacter inventoryItemCharacter =
				(InventoryItemCharacter)characterInventory.AddEntry(EvolutionModel.EvolutionSet.ToCharacter, 1)[0];

			UserCharacterModel newBaseCharacter = userCharacterBuilder.BuildByID(inventoryItemCharacter.InstanceID);
			// Luck comes from the model's ExpectedLuck rather than the old character. IsEvolved,
			// protection and favorite status are set explicitly on the new instance.
			newBaseCharacter.Luck = evolutionResult.BeforeLuck;
			newBaseCharacter.IsEvolved = true;
			newBaseCharacter.IsProtected = isProteced;
			if (isFavotite)
			{
				fcdm.SetFavoriteCharacter(newBaseCharacter);
			}
			foreach (KeyValuePair<uint, uint?> pair in traitSlots)
			{
				if (pair.Value.HasValue)
				{
					newBaseCharacter.GetInheritedTraitSlotByID(pair.Key).TraitID = pair.Value;
				}
			}

			// Deck slots that pointed at the old instance ID are repointed to the new instance, so
			// the evolved character keeps the old one's deck positions.
			IList<UserDeckCharacterModel> userDeckCharacters
				= new UserDeckCharacterBuilder().BuildByUserCharacterID(evolutionResult.BeforeCharacterInstanceID);
			foreach (UserDeckCharacterModel userDeckCharacter in userDeckCharacters)
			{
				userDeckCharacter.UserCharacterID = inventoryItemCharacter.InstanceID;
			}

			// Money is stored as int while the cost is uint. For example, with 5000 money and a
			// cost of 1200 the user ends with 3800.
			User.Money = User.Money - (int)requiredMoney;
			User.HasEvolvedCharacter = true;
			// Materials are consumed while userRequiredItem still holds this evolution's list.
			// Reset runs only after GetMaterialItemIDs has read that list for the evolution log.
			ConsumeMaterials();

			evolutionResult.AfterMoney = (uint)User.Money;
			evolutionResult.AfterCharacterInstanceID = inventoryItemCharacter.InstanceID;
			evolutionResult.AfterCharacterID = EvolutionModel.EvolutionSet.ToCharacter;
			evolutionResult.AfterCharacterLevel = EvolutionModel.ExpectedLevel;
			evolutionResult.AfterLuck = newBaseCharacter.Luck;
			evolutionResult.AfterActiveSkillName = newBaseCharacter.BattleActiveSkillName;

			CurrencyMaster currencyMaster = DaoFacade.GetDao<CurrencyMaster>();
			// The currency master entry is looked up by the money element ID as a string, to get
			// the name written in the money usage log.
			CurrencyMasterEntry currencyMasterEntry =
				(CurrencyMasterEntry)currencyMaster.GetEntry(InventoryItemType.Money.ElementID.ToString());
			UseItemLog useItemLog
				= new UseItemLog(
					InventoryItemType.Money.TypeID,
					InventoryItemType.Money.ElementID,
					UseItemLog.UsePurposeType.OBJ_EVOLUTION,
					requiredMoney,
					0,
					0,
					0,
					currencyMasterEntry.Name,
					string.Empty,
					string.Empty,
					0,
					0);
			useItemLog.Send();

			GetCardLog getCardLog
				= new GetCardLog(
					evolutionResult.AfterCharacterID,
					newBaseCharacter.Rarity,
					4);
			getCardLog.Send();

			EvolutionLog evolutionLog
				= new EvolutionLog(
					evolutionResult.BeforeCharacterID,
					evolutionResult.AfterCharacterID,
					newBaseCharacter.Rarity,
					requiredMoney,
					InventoryItemType.EvolutionMaterial.TypeID,
					GetMaterialItemIDs());
			evolutionLog.Send();

			// After Reset the facade has no base character, so the caller must call
			// SetBaseCharacter again before another Exec.
			Reset();
			return evolutionResult;
		}

		/// <summary>
		/// Each max-level character is set as the base character in turn. The loop stops at the
		/// first one that can evolve, and that character remains the selected base character
		/// afterwards.
		/// </summary>
		public bool HasEvolutionableCharacter()
		{
			bool hasEvolutionableCharacter = false;
			IList<UserCharacterModel> userCharacters = userCharacterBuilder.BuildAll(
				character => character.IsCharacterAtEnhancementLevelMax);
			foreach (UserCharacterModel userCharacter in userCharacters)
			{
				SetBaseCharacter(userCharacter.InstanceID);
				if (IsAbleToEvolve)
				{
					hasEvolutionableCharacter = true;
					break;
				}
			}
			return hasEvolutionableCharacter;
		}

		private void Reset()
		{
			// evolutionModel and userRequiredItem are created before BaseCharacter is set to null,
			// because that setter writes to the model and clears the list.
			User = ModelFacade.Get<UserModel>();
			evolutionModel = new EvolutionModel();
			userCharacterBuilder = new UserCharacterBuilder();
			userRequiredItem = new List<IUserRequiredItem>();
			userRequiredEvolutionMaterialBuilder = new UserRequiredEvolutionMaterialItemBuilder();
			BaseCharacter = null;
			characterInventory = InventoryModel.GetInventory<CharacterInventory>();
		}

		private void RemoveBaseCharacter()
		{
			// ID, name and rarity are read before RemoveEntry so the usage log can still describe
			// the removed character.
			uint characterID = BaseCharacter.CharacterID;
			string characterName = BaseCharacter.Name;
			uint rarity = BaseCharacter.Rarity;
			characterInventory.RemoveEntry(BaseCharacter.InstanceID);
			UseItemLog useItemLog =
				new UseItemLog(
					InventoryItemType.Character.TypeID,
					characterID,
					UseItemLog.UsePurposeType.OBJ_EVOLUTION,
					1,
					0,
					0,
					0,
					characterName,
					string.Empty,
					string.Empty,
					rarity,
					0);
			useItemLog.Send();
		}

		private void UpdateEvolutionMaterial()
		{
			// The list is cleared first so items from a previous base character never remain. When
			// there is no evolution set, the list stays empty.
			userRequiredItem.Clear();
			if (EvolutionModel.EvolutionSet != null)
			{
				foreach (RequiredItem requiredItem in EvolutionModel.EvolutionSet.RequiredItems)
				{
					// Only evolution-material requirements are supported; any other required item
					// type throws.
					if (requiredItem.Type == InventoryItemType.EvolutionMaterial.TypeID)
					{
						UserRequiredEvolutionMaterialItemModel userRequiredEvolutionMaterial
							= userRequiredEvolutionMaterialBuilder.BuildByRequiredItem(requiredItem);
						userRequiredItem.Add(userRequiredEvolutionMaterial);
					}
					else
					{
						throw new Exception("Impossible!");
					}
				}
			}
		}

		/// <summary>
		/// Collects the IDs of evolution-material requirements for the evolution log.
		/// </summary>
		private IList<uint> GetMaterialItemIDs()
		{
			IList<uint> satData = new List<uint>();
			foreach (IUserRequiredItem target in UserRequiredItem)
			{
				if (target is UserRequiredEvolutionMaterialItemModel)
				{
					satData.Add((target as UserRequiredEvolutionMaterialItemModel).ID);
				}
			}
			return satData;
		}

		/// <summary>
		/// Returns the same requirement objects rather than copies, filtered to evolution
		/// materials, for EvolutionResult.MaterialItems.
		/// </summary>
		private IList<IRequiredItem> GetMaterialItems()
		{
			IList<IRequiredItem> requiredItems = new List<IRequiredItem>();
			foreach (IUserRequiredItem target in UserRequiredItem)
			{
				if (target is UserRequiredEvolutionMaterialItemModel)
				{
					requiredItems.Add(target);
				}
			}
			return requiredItems;
		}

		private void ConsumeMaterials()
		{
			foreach (IUserRequiredItem target in userRequiredItem)
			{
				if (target is UserRequiredEvolutionMaterialItemModel)
				{
					UserRequiredEvolutionMaterialItemModel userRequiredEvolutionMaterial =
						(UserRequiredEvolutionMaterialItemModel)target;
					// Consume is called on each requirement before its usage log is sent; the log
					// records the requirement's Num as the amount used.
					userRequiredEvolutionMaterial.Consume();
					UseItemLog useItemLog =
						new UseItemLog(
							InventoryItemType.EvolutionMaterial.TypeID,
							userRequiredEvolutionMaterial.ID,
							UseItemLog.UsePurposeType.OBJ_EVOLUTION,
							userRequiredEvolutionMaterial.Num,
							0,
							0,
							0,
							userRequiredEvolutionMaterial.Name,
							string.Empty,
							string.Empty,
							0,
							0);
					useItemLog.Send();
				}
				else
				{
					throw new Exception("Impossible!");
				}
			}
		}
	}
}
