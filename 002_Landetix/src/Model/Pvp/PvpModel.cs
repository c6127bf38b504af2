/*
 * Turns one stored player character into a read-only battle snapshot of a PvP opponent, and wraps
 * an opponent player's ratings, roster and facility data. PvpOpponentCharacter's constructor does
 * all the work: it builds the master character, computes level, stats and ranks, merges innate
 * traits with filled inherited trait slots, and replaces an invalid current character type.
 * PvpOpponentModel takes ratings and player data at construction, rebuilds the two gauge-weight
 * lists from cloned items, and derives city parameters lazily from the facilities on first read.
 * Both classes expose their values through getters with private setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Model.Character.Trait;
using Landetix.Dao.ImmutableDao;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character;
using Landetix.Model.City;
using Landetix.Model.Clan;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.Pvp
{	

	/// <summary>
	/// Snapshot of one opponent character. Every stored value is computed once in the constructor,
	/// and the forwarding getters read from the master CharacterModel built there.
	/// </summary>
	public class PvpOpponentCharacter
	{
		/**
		 * @brief ステータス 
		 */
		CharacterModel characterModel;

		public PvpOpponentCharacter(IUserCharacterDataEntry userCharacter, byte unitID, byte slotID)
		{
			CharacterBuilder characterBuilder = new CharacterBuilder();
			CharacterTypeBuilder characterTypeBuilder = new CharacterTypeBuilder();
			CharacterModel character = characterBuilder.BuildByCharacterID(userCharacter.CharacterID);
			
			// The matured type effects must be assigned before the stat lines below, because
			// GetCharacterTypeEffect loops over them; moving these lines later would leave the
			// list null while the stats are computed.
			MaturedCharacterTypeIDs = userCharacter.MaturedCharacterTypeIDs;
			maturedCharacterTypeEffects = characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs(MaturedCharacterTypeIDs);
			
			this.characterModel = character;
			
			ID = userCharacter.ID;
			UnitID = unitID;
			SlotID = slotID;
			Clan = new ClanBuilder().BuildByClanID(characterModel.BelongingTo);
			
			Exp = userCharacter.CharacterExp;
			// Limit breaks raise the level cap: EnhancementLevelMax 50 with LimitBreakLevel 5
			// gives MaxLv 55.
			MaxLv = character.EnhancementLevelMax + userCharacter.LimitBreakLevel;
			// The level implied by experience is clamped to the cap, so with MaxLv 55 an
			// experience total worth level 60 still yields Lv 55.
			Lv = Math.Min(characterModel.GetLevelOfExp(userCharacter.CharacterExp), MaxLv);
			// Life is the only stat that adds a luck bonus; each stat also adds the summed
			// matured-type bonus for its own property.
			Life = characterModel.GetLifeOfLevel(Lv) + characterModel.GetLuckLifeBonusOfLuck(userCharacter.Luck) + this.GetCharacterTypeEffect(CharacterModel.Properties.Life); 
			Atk = characterModel.GetAtkOfLevel(Lv) + this.GetCharacterTypeEffect(CharacterModel.Properties.Attack);
			Def = characterModel.GetDefenseOfLevel(Lv) + this.GetCharacterTypeEffect(CharacterModel.Properties.Defence);
			Wis = characterModel.GetWisdomOfLevel(Lv) + this.GetCharacterTypeEffect(CharacterModel.Properties.Wisdom);

			// Ranks are taken from the final values, so matured-type bonuses can move a stat into
			// a higher rank.
			CharacterParameterRankStrategy enrankStrategy = new CharacterParameterRankStrategy();
			AtkRank = enrankStrategy.EnrankValue(Atk);
			DefRank = enrankStrategy.EnrankValue(Def);
			WisRank = enrankStrategy.EnrankValue(Wis);
			
			Luck = userCharacter.Luck;

			// Innate trait IDs come from the master character, in its order.
			List<uint> innateTraitIds = new List<uint>();
			characterModel.TraitModel.InnateTraits.ForEach(delegate(ITrait trait) {
				innateTraitIds.Add(trait.ID);
			});
			
			// Inherited traits are read slot by slot from the strategy's slot list; empty slots
			// are skipped, so the list holds only filled slots, in slot order.
			InheritedTraitSlotStrategyBuilder inheritedTraitSlotStrategyBuilder = new InheritedTraitSlotStrategyBuilder();
			IInheritedTraitSlotStrategy inheritedTraitSlotStrategy = inheritedTraitSlotStrategyBuilder.Build();
			List<uint> inheritedTraitIds = new List<uint>();
			foreach (var slotId in inheritedTraitSlotStrategy.SlotIds) {
				var inheritedTraitID = userCharacter.GetInheritedTrait(slotId);
				if (inheritedTraitID.HasValue) {
					inheritedTraitIds.Add(inheritedTraitID.Value);
				}
			}
			Trait = TraitModelBuilder.BuildByTraitIDs(innateTraitIds, inheritedTraitIds);

			// Resistances come from the master data of the character, not from the player's entry.
			Resistance = new ResistanceModelBuilder().BuildByResistanceHolderData(characterModel.CharacterMaster);
			
			CurrentCharacterTypeID = userCharacter.CurrentCharacterTypeID;
			// もし不正な転職を統体が送信してきた場合は現在の最大ランク職の特性を有効化する。
			if (!CharacterTypeModel.IsCharacterTypeIDValid(CurrentCharacterTypeID))
			{
				CurrentCharacterTypeID = character.CharacterTypeID;
			}
		}
		
		/// <summary>
		/// Effects of every matured character type, built from MaturedCharacterTypeIDs; read by
		/// GetCharacterTypeEffect during construction and exposed through
		/// MaturedCharacterTypeEffects.
		/// </summary>
		private IList<CharacterTypeModel.MaturedEffectModel> maturedCharacterTypeEffects;

		public CharacterModel CharacterModel
		{
			get { return this.characterModel; }
		}

		public uint ID { get; private set; }

		public byte UnitID { get; private set;  }
		
		public byte SlotID{ get; private set; }

		public uint CharacterID
		{
			get { return this.characterModel.CharacterID; }
		}

		public string Name
		{
			get { return this.characterModel.Name; }
		}

		public uint AttributeID
		{
			get { return this.characterModel.AttributeID; }
		}

		public uint BelongingTo
		{
			get { return this.characterModel.BelongingTo; }
		}

		public ClanModel Clan { get; private set; }

		public uint Rarity
		{
			get { return this.characterModel.Rarity; }
		}

		public uint Life { get; private set; }

		public uint Exp { get; private set; }

		public uint Lv { get; private set; }

		public uint Atk { get; private set; }

		public uint Def { get; private set; }

		public uint Wis { get; private set; }
		
		public CharacterParameterRankModel AtkRank { get; private set;  }
		
		public CharacterParameterRankModel DefRank { get; private set;  }
		
		public CharacterParameterRankModel WisRank { get; private set;  }
		
		public uint Luck { get; private set; }

		public uint JobID
		{
			get { return this.characterModel.JobID; }
		}

		public TraitModel Trait { get; private set;  }

		public ResistanceModel Resistance { get; private set; }
		
		public uint CurrentCharacterTypeID { get; private set; }
		
		public IList<uint> MaturedCharacterTypeIDs { get; private set; }
		
		public IList<CharacterTypeModel.MaturedEffectModel> MaturedCharacterTypeEffects
		{
			get { return maturedCharacterTypeEffects; }
		}

		public bool IsMainCharacter { 
			get { 
				// Slot 1 marks the main character; any other slot value, including 0, is not main.
				return this.SlotID == 1;
			} 
		}

		public uint MaxLv { get; private set; }

		/// <summary>
		/// Sums the Value of every matured effect whose ParameterType matches: effects Attack 10,
		/// Attack 5 and Defence 3 give 15 for Attack and 0 for Wisdom. Returns 0 when no effect
		/// matches.
		/// </summary>
		private uint GetCharacterTypeEffect(CharacterModel.Properties property)
		{
			uint totalValue = 0;
			foreach (var effect in this.MaturedCharacterTypeEffects)
			{
				if (effect.ParameterType == property)
				{
					totalValue += effect.Value;
				}
			}
			return totalValue;
		}

		public override string ToString() {
			// MaturedCharacterTypeIDs and the effect list are not included in this text.
			return string.Format ("[PvpOpponentCharacter: CharacterModel={0}, ID={1}, UnitID={2}, SlotID={3}, CharacterID={4}, Name={5}, AttributeID={6}, BelongingTo={7}, Clan={8}, Rarity={9}, Life={10}, Exp={11}, Lv={12}, Atk={13}, Def={14}, Wis={15}, AtkRank={16}, DefRank={17}, WisRank={18}, Luck={19}, JobID={20}, Trait={21}, Resistance={22}, CurrentCharacterTypeID={23}, IsMainCharacter={24}, MaxLv={25}]", CharacterModel, ID, UnitID, SlotID, CharacterID, Name, AttributeID, BelongingTo, Clan, Rarity, Life, Exp, Lv, Atk, Def, Wis, AtkRank, DefRank, WisRank, Luck, JobID, Trait, Resistance, CurrentCharacterTypeID, IsMainCharacter, MaxLv);
		}
	}

	/**
	 *	@brief PvP対戦可能なプレイヤー
	 */
	public class PvpOpponentModel
	{
		/// <summary>
		/// Cache for CityParams; null until the property is first read, then kept for the life of
		/// the object.
		/// </summary>
		private CityModel.CityParams cityParams;

		/// <summary>
		/// The player lists are taken from the entry as they are, but both gauge-weight lists are
		/// rebuilt from clones of their items, so adding to or removing from the caller's lists
		/// afterwards does not change this model.
		/// </summary>
		public PvpOpponentModel( uint userID, int internalRating, int rating, string ratingGrade, int ownerInternalRating, int ownerRating,
		                         List<PvpListingDaoEntry.BattleGaugeWeightData> skillGaugeWeigts,
		                         List<PvpListingDaoEntry.BattleGaugeWeightData> ownerSkillGaugeWeigts,
		                         PlayerDaoEntry playerDaoEntry )
		{
			this.ID = userID;
			this.InternalRating = internalRating;
			this.Rating = rating;
			this.OwnerInternalRating = ownerInternalRating;
			this.OwnerRating = ownerRating;
			this.RatingGrade = ratingGrade;
			this.User = playerDaoEntry.User;
			// Records when this snapshot was built, in DateUtil.UnixTime units.
			this.UpdateTime = DateUtil.UnixTime ();
			// A missing User only logs a warning; construction continues, and ToString prints an
			// empty string for it.
			if (this.User == null) {
				global::Debug.LogWarning ("Invalid opponent. opponent doesn't have UserData. It would be a debug user created from debug menu of boumaru. UserID:" + userID);
			}
			this.UserCharacters = playerDaoEntry.UserCharacters;
			// An empty roster also only warns; the opponent is still built.
			if (this.UserCharacters.Count == 0) {
				global::Debug.LogWarning ("PvpOpponentModel UserID: " + userID + " has no characters.");
			}
			this.UserDeckCharacters = playerDaoEntry.UserDeckCharacters;
			this.UserFacilities = playerDaoEntry.UserFacilities;
			
			List<PvpListingDaoEntry.BattleGaugeWeightData> skillGaugeWeigtsClone = new List<PvpListingDaoEntry.BattleGaugeWeightData>();
			skillGaugeWeigts.ForEach (delegate(PvpListingDaoEntry.BattleGaugeWeightData skillGaugeWeight) {
				skillGaugeWeigtsClone.Add (skillGaugeWeight.Clone ());
			});

			SkillGaugeWeights = skillGaugeWeigtsClone;
			
			List<PvpListingDaoEntry.BattleGaugeWeightData> ownerSkillGaugeWeigtsClone = new List<PvpListingDaoEntry.BattleGaugeWeightData>();
			ownerSkillGaugeWeigts.ForEach (delegate(PvpListingDaoEntry.BattleGaugeWeightData skillGaugeWeight) {
				ownerSkillGaugeWeigtsClone.Add (skillGaugeWeight.Clone ());
			});
			
			OwnerSkillGaugeWeights = ownerSkillGaugeWeigtsClone;
		}

		public uint ID { get; private set; }

		public UserDataEntry User { get; private set; }

		public List<UserCharacterDataEntry> UserCharacters { get; private set; }
		
		public List<UserDeckCharacterDataEntry> UserDeckCharacters { get; private set; }
		
		public List<UserFacilityDataEntry> UserFacilities { get; private set; }
		
		public List<PvpListingDaoEntry.BattleGaugeWeightData> OwnerSkillGaugeWeights { get; private set; }
		
		public List<PvpListingDaoEntry.BattleGaugeWeightData> SkillGaugeWeights { get; private set; }

		/// <summary>
		/// Built on first read from the current facility list and the facility master tables; a
		/// null facility list yields an empty level list rather than an error. Later reads return
		/// the cached result even if the facility data has changed since.
		/// </summary>
		public CityModel.CityParams CityParams { 
			get {
				if (cityParams == null)
				{
					List<IUserFacilityLevel> userFacilityLevels = new List<IUserFacilityLevel> ();
					if (this.UserFacilities != null) {
						this.UserFacilities.ForEach (UserFacility => userFacilityLevels.Add (UserFacility));
					}
					FacilityMaster facilityMaster = TeldaRel.Transaction.Dao.GetInstance<FacilityMaster> ();
					FacilityLevelMaster facilityLevelMaster = TeldaRel.Transaction.Dao.GetInstance<FacilityLevelMaster> ();
					cityParams = CityModel.MakeCityParams (userFacilityLevels, facilityMaster, facilityLevelMaster);
				}
				return cityParams;
			} 
		}

		/// <summary>
		/// 内部レート。
		/// </summary>
		public int InternalRating { get; private set; }

		public int Rating { get; private set; }

		public string RatingGrade { get; private set; }

		public int OwnerInternalRating { get; private set; }

		public int OwnerRating { get; private set; }

		public long UpdateTime { get; private set; }

		/// <summary>
		/// Null roster, deck or facility lists print as empty strings, and each gauge weight is
		/// wrapped in braces. The owner's weights are printed before the opponent's, matching the
		/// placeholder order.
		/// </summary>
		public override string ToString() {
			string userCharacterStr = string.Empty;
			if (this.UserCharacters != null) {
				List<string> userCharacterStrs = new List<string>();
				this.UserCharacters.ForEach (userCharacter => userCharacterStrs.Add (userCharacter.ToString ()));
				userCharacterStr = "[" + string.Join (", ", userCharacterStrs.ToArray ()) + "]";
			}
			string userDeckCharacterStr = string.Empty;
			if (this.UserDeckCharacters != null) {
				List<string> userDeckCharacterStrs = new List<string>();
				this.UserDeckCharacters.ForEach (userDeckCharacter => userDeckCharacterStrs.Add (userDeckCharacter.ToString ()));
				userDeckCharacterStr = "[" + string.Join (", ", userDeckCharacterStrs.ToArray ()) + "]";
			}
			string userFacilityStr = string.Empty;
			if (this.UserFacilities != null) {
				List<string> userFacilityStrs = new List<string>();
				this.UserFacilities.ForEach (userFacility => userFacilityStrs.Add (userFacility.ToString ()));
				userFacilityStr = "[" + string.Join (", ", userFacilityStrs.ToArray ()) + "]";
			}
			List<string> skillGaugeWeightStrs = new List<string>();
			this.SkillGaugeWeights.ForEach (skillGaugeWeight => skillGaugeWeightStrs.Add ("{ " + skillGaugeWeight.ToString () + " }"));
			string skillGaugeWeightStr = "[" + string.Join (", ", skillGaugeWeightStrs.ToArray ()) + "]";
			List<string> ownerSkillGaugeWeightStrs = new List<string>();
			this.OwnerSkillGaugeWeights.ForEach (skillGaugeWeight => ownerSkillGaugeWeightStrs.Add ("{ " + skillGaugeWeight.ToString () + " }"));
			string ownerSkillGaugeWeightStr = "[" + string.Join (", ", ownerSkillGaugeWeightStrs.ToArray ()) + "]";
			return string.Format ("[PvpOpponentModel: ID={0}, InternalRating={1}, Rating={2}, RatingGrade={3}, OwnerInternalRating={4}, OwnerRating={5},User={6}, UserCharacters={7}, UserDeckCharacters={8}, UserFacilities={9}, OwnerSkillGaugeWeights={10}, SkillGaugeWeights={11}]", 
			                      this.ID, this.InternalRating, this.Rating, this.RatingGrade, this.OwnerInternalRating, this.OwnerRating, 
			                      this.User == null ? string.Empty : this.User.ToString (), userCharacterStr, userDeckCharacterStr, userFacilityStr, 
			                      ownerSkillGaugeWeightStr, skillGaugeWeightStr
			);
		}
	}
}
