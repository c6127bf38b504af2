/*
 * Represents one of the user's characters during a rank match, combining fixed data from a
 * CharacterModel built lazily from CharacterID with per-instance progress passed to the
 * constructor: exp, luck, limit break, character type maturity, inherited traits and city
 * power-ups. Static attributes are forwarded to that CharacterModel. Stats are computed on every
 * read: the level stat, plus matured type effects, plus a floored city bonus, then passed through
 * the CharacterTypeEffectApplicationModel to give the Effective values. Battle state that changes
 * during the match (current life and skill gauge) is not held on the object but in
 * RmcDaoAPI.SessionData.DeckStatus under unit ID and slot ID, and is created on first read. Growth
 * operations such as AddExp throw NotSupportedException, so apart from that session state the
 * instance is read-only.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.City;
using Landetix.Dao.PlayerData;
using UnityEngine;
using System.Linq;

namespace Landetix.Model.RankMatch
{
	public class RmcUserCharacterModel : ICharacter, ILeveledCharacter, IRmcCharacterModel
	{
		/// <summary>
		/// Luck as given to the constructor; the Luck setter throws, so this is the only source of
		/// the value that feeds LuckLifeBonus.
		/// </summary>
		uint __luck;

		/// <summary>
		/// Built once in the constructor, with one ImmutableInheritedTraitSlot per inheritedTraits
		/// entry; an empty array, not null, when no dictionary is passed.
		/// </summary>
		IInheritedTraitSlot[] inheritedTraitSlots;
		public TraitModel TraitModel { get; private set; }
		public uint CharacterID { get; private set; }
		/// <summary>
		/// Plain forwards to CharacterModel; reading any of them builds that model through
		/// CharacterBuilder on first use.
		/// </summary>
		public string Name { get { return CharacterModel.Name; } }
		public string Kana { get { return CharacterModel.Kana; } }
		public string Nickname { get { return CharacterModel.Nickname; } }
		public string Description { get { return CharacterModel.Description; } }
		public uint AttributeID { get { return CharacterModel.AttributeID; } }
		public string AttributeName { get { return CharacterModel.AttributeName; } }
		public bool AllowedToBeInDeck { get { return CharacterModel.AllowedToBeInDeck; } }
		public uint BelongingTo { get { return CharacterModel.BelongingTo; } }
		public uint Rarity { get { return CharacterModel.Rarity; } }
		public uint Cost { get { return CharacterModel.Cost; } }
		public uint CharacterTypeID { get { return CharacterModel.CharacterTypeID; } }
		public float CharacterTypeMaxMaturityCoefficient { get { return CharacterModel.CharacterTypeMaxMaturityCoefficient; } }
		public uint CharacterTypeMaturityMax { get { return CharacterModel.CharacterTypeMaturityMax; } }
		public uint EnhancementMaturity { get { return CharacterModel.EnhancementMaturity; } }
		public uint EnhancementExpBase { get { return CharacterModel.EnhancementExpBase; } }
		public uint EnhancementLevelMin { get { return CharacterModel.EnhancementLevelMin; } }
		public uint EnhancementLevelMax { get { return CharacterModel.EnhancementLevelMax; } }
		public uint EnhancementActiveSkillLevelMin { get { return CharacterModel.EnhancementActiveSkillLevelMin; } }
		public uint EnhancementActiveSkillLevelMax { get { return CharacterModel.EnhancementActiveSkillLevelMax; } }
		public uint SellPriceMin { get { return CharacterModel.SellPriceMin; } }
		public uint SellPriceMax { get { return CharacterModel.SellPriceMax; } }
		public uint JobID { get { return CharacterModel.JobID; } }
		public string MessageNew { get { return CharacterModel.MessageNew; } }
		public string MessageEvolution { get { return CharacterModel.MessageEvolution; } }
		public string ClanName { get { return CharacterModel.ClanName; } }
		public string BattlePassiveSkillName { get { return CharacterModel.BattlePassiveSkillName; } }
		public string BattlePassiveSkillDescription { get { return CharacterModel.BattlePassiveSkillDescription; } }
		public string BattlePassiveSkillSummary { get { return CharacterModel.BattlePassiveSkillSummary; } }
		public string BattleActiveSkillName { get { return CharacterModel.BattleActiveSkillName; } }
		public string BattleSuperSkillName { get { return CharacterModel.BattleSuperSkillName; } }
		public uint BattleSkillGaugeMax { get { return CharacterModel.BattleSkillGaugeMax; } }
		public uint LuckMin { get { return CharacterModel.LuckMin; } }
		public uint LuckMax { get { return CharacterModel.LuckMax; } }
		public bool CanMature { get { return CharacterModel.CanMature; } }
		public CharacterAttributeModel Attribute { get { return CharacterModel.Attribute; } }
		public Landetix.Model.Curve.CurveBase EnhancementCurve { get { return CharacterModel.EnhancementCurve; } }
		public CharacterLevelModel CharacterLevelModel { get { return CharacterModel.CharacterLevelModel; } }
		public Clan.ClanModel ClanModel { get { return CharacterModel.ClanModel; } }
		/// <summary>
		/// Set in the constructor from the base resistance adjusted by matured type effects, so
		/// unlike its neighbours it is not a forward to CharacterModel.
		/// </summary>
		public IResistance ResistanceModel { get; private set; }
		public BattleActiveSkillModel BattleActiveSkill { get { return CharacterModel.BattleActiveSkill; } }
		public BattleActiveSkillModel BattleSuperSkill { get { return CharacterModel.BattleSuperSkill; } }
		/// <summary>
		/// Ranks are taken from the effective values with type effects applied, not from Attack,
		/// Defense and Wisdom.
		/// </summary>
		public CharacterParameterRankModel RankOfAttack { get { return CharacterModel.EnrankValue(EffectiveAtk); } }
		public CharacterParameterRankModel RankOfDefense { get { return CharacterModel.EnrankValue(EffectiveDef); } }
		public CharacterParameterRankModel RankOfWisdom { get { return CharacterModel.EnrankValue(EffectiveWis); } }
		public CharacterLineageModel LineageModel { get { return CharacterModel.LineageModel; } }
		public Landetix.Model.Character.CharacterType.CharacterTypeModel CharacterTypeModel { get { return CharacterModel.CharacterTypeModel; } }
		
		public uint GetAtkOfLevel(uint level) { return CharacterModel.GetAtkOfLevel(level); }
		public uint GetDefenseOfLevel(uint level) { return CharacterModel.GetDefenseOfLevel(level); }
		public uint GetWisdomOfLevel(uint level) { return CharacterModel.GetWisdomOfLevel(level); }
		public uint GetLifeOfLevel(uint level) { return CharacterModel.GetLifeOfLevel(level); }
		public uint GetLevelOfExp(uint exp) { return CharacterModel.GetLevelOfExp(exp); }
		public uint GetRequiredExpOfLevel(uint level) { return CharacterModel.GetRequiredExpOfLevel(level); }
		public uint GetRequiredExpDiffOfLevel(uint level) { return CharacterModel.GetRequiredExpDiffOfLevel(level); }
		public CharacterParameterRankModel EnrankValue(uint value) { return CharacterModel.EnrankValue(value); }
		public bool IsAttribute(CharacterAttributeModel.Types type) { return CharacterModel.IsAttribute(type); }
		public uint GetLuckLifeBonusOfLuck(uint luck) { return CharacterModel.GetLuckLifeBonusOfLuck(luck); }
		public bool IsOnSameLineage(ICharacter character) { return CharacterModel.IsOnSameLineage(character); }


		/// <summary>
		/// Throws because this model has no instance ID; ToString passes the literal none in its
		/// place.
		/// </summary>
		public uint InstanceID { get { throw new NotSupportedException(); } }
		public uint ActiveSkillLevel { get { return 0; } }
		/// <summary>
		/// Base value plus the floored city bonus, which is computed from the base. Example:
		/// BaseAttack 155 with a city Atk of 10 gives a rate of about 0.1 and an amount of about
		/// 15.5, floored to 15, so Attack is 170.
		/// </summary>
		public uint Attack { get { return BaseAttack + (uint)GetAmountOfAtkChange(); } }
		/// <summary>
		/// Level stat for the level derived from exp, plus the sum of matured type effects on
		/// Attack; Attack adds the city bonus on top.
		/// </summary>
		private uint BaseAttack { get { return CharacterModel.GetAtkOfLevel(CharacterLevel) + GetCharacterTypeEffect(CharacterModel.Properties.Attack); } }
		public uint Defense { get { return BaseDefense + (uint)GetAmountOfDefChange(); } }
		private uint BaseDefense { get { return CharacterModel.GetDefenseOfLevel(CharacterLevel) + GetCharacterTypeEffect(CharacterModel.Properties.Defence); } }
		public uint Wisdom { get { return BaseWisdom + (uint)GetAmountOfWisChange(); } }
		private uint BaseWisdom { get { return CharacterModel.GetWisdomOfLevel(CharacterLevel) + GetCharacterTypeEffect(CharacterModel.Properties.Wisdom); } }
		/// <summary>
		/// Unlike the other stats, Life gets the luck bonus but no city bonus.
		/// </summary>
		public uint Life { get { return CharacterModel.GetLifeOfLevel(CharacterLevel) + LuckLifeBonus + GetCharacterTypeEffect(CharacterModel.Properties.Life); } }
		/// <summary>
		/// Derived from CharacterExp on every read, so there is no stored level to keep in step
		/// with exp.
		/// </summary>
		public uint CharacterLevel { get { return CharacterModel.GetLevelOfExp(CharacterExp); } }
		/// <summary>
		/// Limit break raises the cap above the master data maximum; EnhancementLevelMax 50 with
		/// limit break 5 gives 55.
		/// </summary>
		public uint CharacterMaxLevel { get { return CharacterModel.EnhancementLevelMax + CharacterLimitBreakLevel; } }
		public uint ActiveSkillMaxLevel { get { return CharacterModel.EnhancementActiveSkillLevelMax; } }
		public uint CharacterExp { get; private set; }
		/// <summary>
		/// Exp gained within the current level: CharacterExp minus the value GetRequiredExpOfLevel
		/// returns for CharacterLevel.
		/// </summary>
		public uint CharacterExpOfCurrentLevel { get { return CharacterExp - CharacterModel.GetRequiredExpOfLevel(CharacterLevel); } }
		/// <summary>
		/// Compares with the limit-break cap. IsCharacterAtEnhancementLevelMax below uses the
		/// master data maximum and &gt;=, so it can be true while this is false.
		/// </summary>
		public bool IsCharacterAtMaxLevel { get { return CharacterLevel == CharacterMaxLevel; } }
		public bool IsCharacterAtEnhancementLevelMax { get { return CharacterLevel >= EnhancementLevelMax; } }
		public bool IsActiveSkillAtMaxLevel { get { return ActiveSkillLevel == ActiveSkillMaxLevel; } }
		/// <summary>
		/// Exp threshold of the next level, or 0 once the level cap is reached, so no level beyond
		/// the cap is looked up.
		/// </summary>
		public uint RequiredCharacterExpOfCurrentLevel { get { return IsCharacterAtMaxLevel ? 0 : CharacterModel.GetRequiredExpOfLevel(CharacterLevel + 1); } }
		public uint RequiredCharacterExpDiffOfCurrentLevel { get { return IsCharacterAtMaxLevel ? 0 : CharacterModel.GetRequiredExpDiffOfLevel(CharacterLevel); } }
		public uint RequiredCharacterExpOfMaxLevel { get { return CharacterModel.GetRequiredExpOfLevel(CharacterMaxLevel); } }
		public uint Luck { 
			get { return __luck; } 
			set { throw new NotSupportedException(); } 
		}
		public IInheritedTraitSlot[] InheritedTraitSlots { get { return inheritedTraitSlots; } }
		public uint LuckLifeBonus { get { return GetLuckLifeBonusOfLuck(Luck); } }
		/// <summary>
		/// Maturing is possible only when the type can mature and the level has reached the master
		/// data maximum, whatever the limit break.
		/// </summary>
		public bool IsCharacterOnMaturePhase { get { return CharacterModel.CanMature && IsCharacterAtEnhancementLevelMax; } }
		public uint CurrentCharacterTypeID { get { return __currentCharacterTypeID; } }
		/// <summary>
		/// Scales the current type's maturity cap by this character's coefficient and rounds with
		/// Math.Round, which rounds halves to even: MaturityMax 100 with coefficient 1.5 gives 150,
		/// and MaturityMax 7 with 1.5 gives 10.5, rounded to 10.
		/// </summary>
		public uint CurrentCharacterTypeMaturityMax { get { return (uint)Math.Round(CurrentCharacterTypeModel.MaturityMax * CharacterTypeMaxMaturityCoefficient); } }
		public uint CharacterTypeMaturity { get { return __currentCharacterTypeMaturity; } }
		public IList<uint> MaturedCharacterTypeIDs { get { return __maturedCharacterTypeIDs; } }
		public IList<CharacterTypeModel.MaturedEffectModel> MaturedCharacterTypeEffects { get { return __maturedCharacterTypeEffects; } }
		public bool IsCharacterTypeMatured { get { throw new NotSupportedException(); } }

		private uint __currentCharacterTypeID;
		private uint __currentCharacterTypeMaturity;
		private IList<uint> __maturedCharacterTypeIDs;
		private IList<CharacterTypeModel.MaturedEffectModel> __maturedCharacterTypeEffects;
		private uint __limitBreakLevel;
		public CharacterTypeModel CurrentCharacterTypeModel { get; private set; }


		/// <summary>
		/// Growth and mutation are not supported on a rank match character; this and the three Add
		/// methods below all throw.
		/// </summary>
		public uint AddExp(uint exp)
		{
			throw new NotSupportedException();
		}

		public uint AddActiveSkillLevel(uint level)
		{
			throw new NotSupportedException();
		}

		public uint AddLuck(uint luck)
		{
			throw new NotSupportedException();
		}

		public uint AddCharacterTypeMaturity(uint maturity)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Sums the Value of every matured effect whose ParameterType matches property, and returns
		/// 0 if none match. Example: effects Attack +10, Attack +5 and Life +20 give 15 for Attack.
		/// </summary>
		public uint GetCharacterTypeEffect(CharacterModel.Properties property)
		{
			uint total = 0;
			
			foreach (CharacterTypeModel.MaturedEffectModel effect in MaturedCharacterTypeEffects)
			{
				if (effect.ParameterType == property)
				{
					total += effect.Value;
				}
			}
			return total;
		}

		/// <summary>
		/// Maps slot ID to trait ID, skipping slots that hold no trait; slot IDs come from the
		/// constructor dictionary's keys, so they are unique.
		/// </summary>
		public IDictionary<uint, uint> GetInheritedTraits()
		{
			var traits = new Dictionary<uint, uint>();
			foreach (IInheritedTraitSlot slot in InheritedTraitSlots)
			{
				if (slot.TraitID.HasValue)
				{
					traits.Add(slot.SlotID, slot.TraitID.Value);
				}
			}
			return traits;
		}
		
		/// <summary>
		/// Linear search over the slots that returns the first match, or null when no slot has the
		/// ID.
		/// </summary>
		public IInheritedTraitSlot GetInheritedTraitSlotByID(uint id)
		{
			foreach (IInheritedTraitSlot slot in InheritedTraitSlots)
			{
				if (slot.SlotID == id)
				{
					return slot;
				}
			}
			return null;
		}
		
		public uint CharacterLimitBreakLevel { get { return __limitBreakLevel; } }
		public byte SlotID { get; private set; }

		/// <summary>
		/// Resolved once per instance from the active skill data for CharacterID and cached; later
		/// reads return the same list.
		/// </summary>
		public List<AbnormalStateID> AbnormalStateAttacks
		{
			get
			{
				if (__abnormalStateAttacks == null)
				{
					var builder = new ActiveSkillInfoRetrieverBuilder();
					ActiveSkillInfoRetriever retriever = builder.BuildByCharacterID(CharacterID);
					__abnormalStateAttacks = retriever.AbnormalStateIDs;
				}
				return __abnormalStateAttacks;
			}
		}

		/// <summary>
		/// Reads life from the shared session entry, which is created with EffectiveLife if this
		/// slot has none yet.
		/// </summary>
		public uint CurrentLife {
			get { return sessionCharacterStatus.Life; }
		}

		/// <summary>
		/// Session life as it was before the most recent UpdateStatus; set to EffectiveLife at
		/// construction.
		/// </summary>
		public uint LastLife { get; private set; }

		/// <summary>
		/// The effective values apply the character type effect model to the computed stats; a new
		/// session entry's life and CorrectMaxLife use EffectiveLife, and the ranks use the others.
		/// </summary>
		public uint EffectiveLife
		{
			get { return characterTypeEffectApplicationModel.ApplyParameterEffect(Life, CharacterModel.Properties.Life); }
		}

		public uint EffectiveAtk
		{
			get { return characterTypeEffectApplicationModel.ApplyParameterEffect(Attack, CharacterModel.Properties.Attack); }
		}

		public uint EffectiveDef
		{
			get { return characterTypeEffectApplicationModel.ApplyParameterEffect(Defense, CharacterModel.Properties.Defence); }
		}

		public uint EffectiveWis
		{
			get { return characterTypeEffectApplicationModel.ApplyParameterEffect(Wisdom, CharacterModel.Properties.Wisdom); }
		}

		public uint BattleAIID
		{
			get { return uint.MaxValue; }
		}

		/// <summary>
		/// Skill gauge from the session entry; a newly created entry starts at 0.
		/// </summary>
		public uint CurrentBattleSkillGauge
		{
			get { return sessionCharacterStatus.Power; }
		}
		
		/// <summary>
		/// Lowers session life to EffectiveLife when it exceeds it; life 900 against an
		/// EffectiveLife of 800 becomes 800, while a lower life is left as is.
		/// </summary>
		public void CorrectMaxLife()
		{
			if (EffectiveLife < CurrentLife)
            {
                sessionCharacterStatus.Life = EffectiveLife;
            }
		}

		/// <summary>
		/// Order matters here: CharacterID must be set before anything reads CharacterModel, the
		/// slots must exist before TraitModel is built from them, and
		/// characterTypeEffectApplicationModel must be stored before LastLife reads EffectiveLife.
		/// </summary>
		public RmcUserCharacterModel(uint characterID, 
		                      uint exp, 
		                      uint luck, 
		                      uint limitBreakLevel, 
		                      uint currentCharacterTypeID, 
		                      uint currentCharacterTypeMaturity,
		                      IList<uint> maturedCharacterTypeIDs,
		                      IList<CharacterTypeModel.MaturedEffectModel> maturedCharacterTypeEffects,
		                      CityModel.PowerUpParams? cityPowerUpParams,
		                      byte unitID,
		                      byte slotID, 
		                      IDictionary<uint, uint> inheritedTraits,
							  IInheritedTraitSlotStrategy inheritedTraitSlotStrategy,
							  Func<IList<uint>, IList<uint>, TraitModel> traitBuilder,
							  CharacterTypeModel currentCharacterTypeModel,
							  CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel
		                      )
		{
			CharacterID = characterID;
			CharacterExp = exp;
			this.__luck = luck;
			__limitBreakLevel = limitBreakLevel;
			
			__currentCharacterTypeID = currentCharacterTypeID;
			__currentCharacterTypeMaturity = currentCharacterTypeMaturity;
			__maturedCharacterTypeIDs = maturedCharacterTypeIDs;
			__maturedCharacterTypeEffects = maturedCharacterTypeEffects;

			this.cityPowerUpParams = cityPowerUpParams;
			
			this.unitID = unitID;
			SlotID = slotID;

			List<IInheritedTraitSlot> tempTraitSlots = new List<IInheritedTraitSlot>();
			if (inheritedTraits != null)
			{
				foreach (KeyValuePair<uint, uint> keyValue in inheritedTraits)
				{
					uint traitSlotID = keyValue.Key;
					uint traitID = keyValue.Value;
					// Each slot receives this instance while it is still being constructed.
					tempTraitSlots.Add(new ImmutableInheritedTraitSlot(traitSlotID, traitID, this, inheritedTraitSlotStrategy));
				}
			}
			inheritedTraitSlots = tempTraitSlots.ToArray();

			// First read of CharacterModel, which builds it from the CharacterID set above.
			IList<uint> innateTraitIDs = CharacterModel.TraitModel.InnateTraitIDs;
			IList<uint> inheritedTraitIDs = TraitUtil.GetInheritedTraitIDsByInheritedTraitSlots(inheritedTraitSlots);
			// Innate traits come from master data and inherited ones from the slots just built;
			// traitBuilder combines the two lists.
			TraitModel = traitBuilder(innateTraitIDs, inheritedTraitIDs);

			CurrentCharacterTypeModel = currentCharacterTypeModel;
			
			// Matured type effects become a fluctuation map that adjusts the base resistance, and
			// the result is wrapped with the type effect model.
			var characterTypeLeveledResistanceModel = new LeveledResistanceModel(CharacterModel.ResistanceModel, 
				LeveledResistanceBuilder.GetFluctuationMap(maturedCharacterTypeEffects));
			ResistanceModel = new OrganizedResistanceModel(characterTypeLeveledResistanceModel,
				characterTypeEffectApplicationModel);
			this.characterTypeEffectApplicationModel = characterTypeEffectApplicationModel;
			
			// Reads EffectiveLife, so it depends on the field assigned just above.
			LastLife = EffectiveLife;
		}

		CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel;
		/// <summary>
		/// Together with SlotID, keys this character's entry in the session deck status.
		/// </summary>
		byte unitID;
		/// <summary>
		/// Cache for AbnormalStateAttacks; null until the first read.
		/// </summary>
		List<AbnormalStateID> __abnormalStateAttacks;
		/// <summary>
		/// Null when no city bonus applies, in which case every city rate becomes 0.
		/// </summary>
		CityModel.PowerUpParams? cityPowerUpParams;
		private CharacterModel __characterModel;
		
		private int GetAmountOfMaxLifeChange()
		{
			return Mathf.FloorToInt(GetAmountOfMaxLifeChangeDeriveFromCity());
		}

		private int GetAmountOfAtkChange()
		{
			float amount = GetAmountOfAtkChangeDeriveFromCity();
			return Mathf.FloorToInt(amount);
		}

		private int GetAmountOfDefChange()
		{
			float amount = GetAmountOfDefChangeDeriveFromCity();
			return Mathf.FloorToInt(amount);
		}

		private int GetAmountOfWisChange()
		{
			float amount = GetAmountOfWisChangeDeriveFromCity();
			return Mathf.FloorToInt(amount);
		}

		private float GetAmountOfMaxLifeChangeDeriveFromCity()
		{
			float rate = cityPowerUpParams.HasValue ? cityPowerUpParams.Value.HP * 0.01f : 0f;
			var amount = GetAmountOfParamChangeDeriveFromCity(Life, rate);
			return amount;
		}

		private float GetAmountOfAtkChangeDeriveFromCity()
		{
			// City values are percentages: a value of 20 gives a rate of 0.2.
			float rate = cityPowerUpParams.HasValue ? cityPowerUpParams.Value.Atk * 0.01f : 0f;
			var amount = GetAmountOfParamChangeDeriveFromCity(BaseAttack, rate);
			return amount;
		}

		private float GetAmountOfDefChangeDeriveFromCity()
		{
			float rate = cityPowerUpParams.HasValue ? cityPowerUpParams.Value.Def * 0.01f : 0f;
			var amount = GetAmountOfParamChangeDeriveFromCity(BaseDefense, rate);
			return amount;
		}

		private float GetAmountOfWisChangeDeriveFromCity()
		{
			float rate = cityPowerUpParams.HasValue ? cityPowerUpParams.Value.Int * 0.01f : 0f;
			var amount = GetAmountOfParamChangeDeriveFromCity(BaseWisdom, rate);
			return amount;
		}

		/// <summary>
		/// Returns the raw fractional bonus; the GetAmountOf...Change callers floor it to an int.
		/// </summary>
		private float GetAmountOfParamChangeDeriveFromCity(uint baseValue, float rate)
		{
			float amount = ((float)baseValue * rate);
			return amount;
		}

		/// <summary>
		/// Built on first read through CharacterBuilder and kept for the lifetime of the instance.
		/// </summary>
		public CharacterModel CharacterModel
		{
			get 
			{
				if (__characterModel == null)
					__characterModel = new CharacterBuilder().BuildByCharacterID(CharacterID);

				return __characterModel;
			}
		}

		/// <summary>
		/// Looks up DeckStatus[unitID][SlotID] and creates the unit dictionary or slot entry when
		/// missing; a new entry starts with EffectiveLife and a gauge of 0. The entry lives in
		/// shared session data, so it outlasts this object and is the same for any model with the
		/// same unit and slot IDs.
		/// </summary>
		UserRankMatchSessionDataEntry.CharacterStatus sessionCharacterStatus
		{
			get
			{
				UserRankMatchSessionDataEntry.CharacterStatus characterStatus = null;
				if (!RmcDaoAPI.SessionData.DeckStatus.ContainsKey(unitID))
				{
					RmcDaoAPI.SessionData.DeckStatus[unitID] = new Dictionary<byte, UserRankMatchSessionDataEntry.CharacterStatus>();
				}
				Dictionary<byte, UserRankMatchSessionDataEntry.CharacterStatus> characterStates = RmcDaoAPI.SessionData.DeckStatus[unitID];
				if (!characterStates.ContainsKey(SlotID))
				{
					characterStates[SlotID] = new UserRankMatchSessionDataEntry.CharacterStatus(EffectiveLife, 0);
				}
				characterStatus = characterStates[SlotID];
				return characterStatus;
			}
		}

		/// <summary>
		/// LastLife must be captured before the session life is overwritten, otherwise it would
		/// only repeat currentLife. Neither value is checked against EffectiveLife or the gauge
		/// maximum.
		/// </summary>
		public void UpdateStatus(uint currentLife, uint currentBtlSklGauge)
		{
			LastLife = sessionCharacterStatus.Life;
			sessionCharacterStatus.Life = currentLife;
			sessionCharacterStatus.Power = currentBtlSklGauge;
		}

		/// <summary>
		/// Reads many computed properties, so calling it can build CharacterModel, create the
		/// session entry and resolve the abnormal states.
		/// </summary>
		public override string ToString()
		{
			return string.Format("[RmcUserCharacterModel: SlotID={0}, AbnormalStateAttacks={1}, CurrentLife={2}, LastLife={3}, EffectiveAtk={4}, EffectiveDef={5}, EffectiveWis={6}, BattleAIID={7}, CurrentBattleSkillGauge={8}, InstanceID={9}, ActiveSkillLevel={10}, Attack={11}, Defense={12}, Wisdom={13}, Life={14}, CharacterLevel={15}, ActiveSkillMaxLevel={16}, CharacterExp={17}, CharacterExpOfCurrentLevel={18}, IsCharacterAtMaxLevel={19}, IsActiveSkillAtMaxLevel={20}, RequiredCharacterExpOfCurrentLevel={21}, RequiredCharacterExpDiffOfCurrentLevel={22}, RequiredCharacterExpOfMaxLevel={23}, Luck={24}, InheritedTraitSlots={25}, CharacterID={26}, Name={27}, Kana={28}, Nickname={29}, Description={30}, AttributeID={31}, AttributeName={32}, AllowedToBeInDeck={33}, BelongingTo={34}, Rarity={35}, Cost={36}, EnhancementExpBase={37}, EnhancementLevelMin={38}, EnhancementLevelMax={39}, EnhancementActiveSkillLevelMin={40}, EnhancementActiveSkillLevelMax={41}, SellPriceMin={42}, SellPriceMax={43}, JobID={44}, MessageNew={45}, MessageEvolution={46}, ClanName={47}, BattlePassiveSkillName={48}, BattlePassiveSkillDescription={49}, BattlePassiveSkillSummary={50}, BattleActiveSkillName={51}, BattleSuperSkillName={52}, BattleSkillGaugeMax={53}, LuckMin={54}, LuckMax={55}, Attribute={56}, EnhancementCurve={57}, CharacterLevelModel={58}, ClanModel={59}, TraitModel={60}, ResistanceModel={61}, BattleActiveSkill={62}, BattleSuperSkill={63}, RankOfAttack={64}, RankOfDefense={65}, RankOfWisdom={66}, LineageModel={67}, UnitID={68}]", SlotID, AbnormalStateAttacks, CurrentLife, LastLife, EffectiveAtk, EffectiveDef, EffectiveWis, BattleAIID, CurrentBattleSkillGauge, "none", ActiveSkillLevel, Attack, Defense, Wisdom, Life, CharacterLevel, ActiveSkillMaxLevel, CharacterExp, CharacterExpOfCurrentLevel, IsCharacterAtMaxLevel, IsActiveSkillAtMaxLevel, RequiredCharacterExpOfCurrentLevel, RequiredCharacterExpDiffOfCurrentLevel, RequiredCharacterExpOfMaxLevel, Luck, InheritedTraitSlots, CharacterID, Name, Kana, Nickname, Description, AttributeID, AttributeName, AllowedToBeInDeck, BelongingTo, Rarity, Cost, EnhancementExpBase, EnhancementLevelMin, EnhancementLevelMax, EnhancementActiveSkillLevelMin, EnhancementActiveSkillLevelMax, SellPriceMin, SellPriceMax, JobID, MessageNew, MessageEvolution, ClanName, BattlePassiveSkillName, BattlePassiveSkillDescription, BattlePassiveSkillSummary, BattleActiveSkillName, BattleSuperSkillName, BattleSkillGaugeMax, LuckMin, LuckMax, Attribute, EnhancementCurve, CharacterLevelModel, ClanModel, TraitModel, ResistanceModel, BattleActiveSkill, BattleSuperSkill, RankOfAttack, RankOfDefense, RankOfWisdom, LineageModel, unitID);
		}

	}
}
