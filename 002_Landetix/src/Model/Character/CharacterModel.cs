/*
 * Combines one character's master entry with the sub-models built by CharacterBuilder. It answers
 * master values, stats at a level, experience per level, luck life bonus, maturity limits,
 * parameter ranks, lineage comparison, extra-feature matching and boost amounts. Each stat getter
 * adds two parts: the enhancement curve evaluated up to the master's enhancement level cap, and
 * the limit-break model's bonus above that cap. Two static tables keyed by rarity cover rarities 1
 * to 7 only, and the members that read them throw for any other rarity. Level, extra-feature and
 * boost queries are forwarded to their sub-models.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Model.Clan;
using Landetix.Model.Curve;
using Landetix.Model.Character.Trait;
using UnityEngine;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.ExtraFeature;
using Landetix.Model.Character.CharacterBoost;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.Character
{
    public class CharacterModel : ICharacter
    {
        /// <summary>
        /// Enum for charactor options
        /// </summary>
        public enum Properties : uint
        {
            ID = 1,
            Rarity = 2,
            Life = 3,
            Defence = 4,
            Cost = 5,
            AttributeID = 6,
            Attack = 7,
            Wisdom = 8,
            Kana = 9,
            BelongingTo = 10,

            /// <summary>
            /// Resistance members form a separate block starting at 101.
            /// </summary>
            Resists_1 = 101,
            Resists_2 = 102,
            Resists_3 = 103,
            Resists_4 = 104,
            Resists_5 = 105,
            Resists_6 = 106,
        }

        /// <summary>
        /// Life gained per luck step, keyed by rarity; read by GetLuckLifeBonusOfLuck.
        /// </summary>
        static readonly IDictionary<uint, uint> luckLifeBonus;
        /// <summary>
        /// Max maturity coefficient map
        /// key:Rarity, value:MaxMaturityCoefficient
        /// </summary>
        static readonly IDictionary<uint, float> rarityMaturityMap;

        /// <summary>
        /// Turns a stat value into a rank model; CharacterBuilder supplies a new
        /// CharacterParameterRankStrategy for each character.
        /// </summary>
        ICharacterParameterRankStrategy rankStrategy;

        /// <summary>
        /// Private, and reached only through the four stat getters.
        /// </summary>
        readonly CharacterLimitBreakModel characterLimitBreakModel;

        public CharacterModel(
            CharacterMasterEntry characterMaster,
            CurveBase enhancementCurve,
            CharacterLevelModel characterLevelModel,
            CharacterAttributeModel attributeModel,
            ClanModel clanModel,
            TraitModel traitModel,
            ResistanceModel resistanceModel,
            BattleActiveSkillModel skill,
            BattleActiveSkillModel superSkill,
            ICharacterParameterRankStrategy rankStrategy,
            CharacterLineageModel characterLineageModel,
            CharacterTypeModel characterTypeModel,
            CharacterExtraFeatureModel characterExtraFeatureModel,
            CharacterLimitBreakModel characterLimitBreakModel)
        {
            CharacterMaster = characterMaster;
            EnhancementCurve = enhancementCurve;
            CharacterLevelModel = characterLevelModel;
            Attribute = attributeModel;
            ClanModel = clanModel;
            TraitModel = traitModel;
            ResistanceModel = resistanceModel;
            BattleActiveSkill = skill;
            BattleSuperSkill = superSkill;
            this.rankStrategy = rankStrategy;
            LineageModel = characterLineageModel;
            CharacterTypeModel = characterTypeModel;
            CharacterExtraFeatureModel = characterExtraFeatureModel;
            this.characterLimitBreakModel = characterLimitBreakModel;
            // The boost model is the only sub-model created here instead of passed in;
            // UpdateCharacterBoostModel fills it later.
            CharacterBoostModel = new CharacterBoostModel();
        }

        static CharacterModel()
        {
            // The life bonus per luck step grows by 10 per rarity, from 10 at rarity 1 to 70 at
            // rarity 7.
            luckLifeBonus = new Dictionary<uint, uint>
            {
                { 1, 10},
                { 2, 20},
                { 3, 30},
                { 4, 40},
                { 5, 50},
                { 6, 60},
                { 7, 70}
            };

            // Rarities 6 and 7 use a coefficient of 1, so they keep the full maturity maximum of
            // their character type.
            rarityMaturityMap = new Dictionary<uint, float>
            {
                { 1, 0.005f},
                { 2, 0.005f},
                { 3, 0.010f},
                { 4, 0.025f},
                { 5, 0.175f},
                { 6, 1.000f},
                { 7, 1.000f}
            };
        }

        public CharacterMasterEntry CharacterMaster { get; private set; }

        public uint CharacterID
        {
            get { return CharacterMaster.ID; }
        }

        public string Name
        {
            get { return CharacterMaster.Name; }
        }

        public string Kana
        {
            get { return CharacterMaster.Kana; }
        }

        public string Nickname
        {
            get { return CharacterMaster.Nickname; }
        }

        public string Description
        {
            get { return CharacterMaster.Description; }
        }

        public uint AttributeID
        {
            get { return CharacterMaster.AttributeID; }
        }

        public string AttributeName
        {
            get { return Attribute.Name; }
        }

        public bool AllowedToBeInDeck
        {
            get { return Attribute.AllowedToBeInDeck; }
        }

        public uint BelongingTo
        {
            get { return CharacterMaster.BelongingTo; }
        }

        public uint Rarity
        {
            get { return CharacterMaster.Rarity; }
        }

        public uint Cost
        {
            get { return CharacterMaster.Cost; }
        }

        public uint CharacterTypeID
        {
            get { return CharacterMaster.CharacterTypeID; }
        }

        /// <summary>
        /// Max maturity coefficient map
        /// key:Rarity, value:MaxMaturityCoefficient
        /// </summary>
        public float CharacterTypeMaxMaturityCoefficient
        {
            get
            {
                // Example: rarity 4 yields 0.025, while a rarity of 0 or 8 throws.
                if (!rarityMaturityMap.ContainsKey(Rarity))
                    throw new Exception(string.Format("Max maturity coefficient is not available for this rarity: {0}", Rarity));
                return rarityMaturityMap[Rarity];
            }
        }

        public uint CharacterTypeMaturityMax
        {
            get
            {
                // Example: a type MaturityMax of 200 gives 200 × 0.025 = 5 at rarity 4 and the
                // full 200 at rarity 6. Math.Round rounds halves to even by default.
                return (uint)Math.Round(CharacterTypeModel.MaturityMax * CharacterTypeMaxMaturityCoefficient);
            }
        }

        public uint EnhancementMaturity
        {
            get { return CharacterMaster.EnhancementMaturity; }
        }

        public CharacterAttributeModel Attribute { get; private set; }

        public CurveBase EnhancementCurve { get; private set; }

        public uint EnhancementExpBase
        {
            get { return CharacterMaster.EnhancementExpBase; }
        }

        public uint EnhancementLevelMin
        {
            get { return CharacterMaster.EnhancementLevelMin; }
        }

        public uint EnhancementLevelMax
        {
            get { return CharacterMaster.EnhancementLevelMax; }
        }

        public uint EnhancementActiveSkillLevelMin
        {
            get
            {
                return CharacterMaster.EnhancementActiveSkillLevelMin;
            }
        }

        public uint EnhancementActiveSkillLevelMax
        {
            get
            {
                return CharacterMaster.EnhancementActiveSkillLevelMax;
            }
        }

        public uint SellPriceMin
        {
            get
            {
                return CharacterMaster.SellPriceMin;
            }
        }

        public uint SellPriceMax
        {
            get
            {
                return CharacterMaster.SellPriceMax;
            }
        }

        public uint JobID
        {
            get { return CharacterMaster.JobID; }
        }

        public string MessageNew
        {
            get { return CharacterMaster.MessageNew; }
        }

        public string MessageEvolution
        {
            get { return CharacterMaster.MessageEvolution; }
        }

        public string ClanName
        {
            get { return ClanModel.Name; }
        }

        public string BattlePassiveSkillName
        {
            get { return TraitModel.PassiveSkill.Name; }
        }

        public string BattlePassiveSkillDescription
        {
            get { return TraitModel.PassiveSkill.Description; }
        }

        public string BattlePassiveSkillSummary
        {
            get { return TraitModel.PassiveSkill.Summary; }
        }

        public string BattleActiveSkillName
        {
            get { return BattleActiveSkill.Name; }
        }

        public string BattleSuperSkillName
        {
            get { return BattleSuperSkill.Name; }
        }

        public uint BattleSkillGaugeMax
        {
            get { return CharacterMaster.BattleSkillGaugeMax; }
        }

        public uint LuckMin
        {
            // Luck always starts at 1, which the luck life bonus formula builds on.
            get { return 1; }
        }

        public uint LuckMax
        {
            get { return CharacterMaster.LuckMax; }
        }

        public bool CanMature
        {
            get { return CharacterMaster.CanMature; }
        }

        public CharacterLevelModel CharacterLevelModel { get; private set; }
        public ClanModel ClanModel { get; private set; }
        public TraitModel TraitModel { get; private set; }
        public IResistance ResistanceModel { get; private set; }

        /// <summary>
        ///  獲得スキル
        /// </summary>
        public BattleActiveSkillModel BattleActiveSkill { get; private set; }

        /// <summary>
        /// 必殺スキル
        /// </summary>
        public BattleActiveSkillModel BattleSuperSkill { get; private set; }

        /// <summary>
        /// rank of attack on level 1
        /// </summary>
        public CharacterParameterRankModel RankOfAttack
        {
            get
            {
                // Ranks are taken from the stat at the level model's minimum level, so they
                // reflect the starting value and not growth. Defense and wisdom ranks below work
                // the same way.
                return EnrankValue(GetAtkOfLevel(CharacterLevelModel.MinLevel));
            }
        }

        /// <summary>
        /// rank of defense on level 1
        /// </summary>
        public CharacterParameterRankModel RankOfDefense
        {
            get
            {
                return EnrankValue(GetDefenseOfLevel(CharacterLevelModel.MinLevel));
            }
        }

        /// <summary>
        /// rank of wisdom on level 1
        /// </summary>
        public CharacterParameterRankModel RankOfWisdom
        {
            get
            {
                return EnrankValue(GetWisdomOfLevel(CharacterLevelModel.MinLevel));
            }
        }

        public CharacterLineageModel LineageModel { get; private set; }

        public CharacterTypeModel CharacterTypeModel { get; private set; }

        public CharacterExtraFeatureModel CharacterExtraFeatureModel { get; private set; }

        public CharacterBoostModel CharacterBoostModel { get; private set; }

        public uint GetAtkOfLevel(uint level)
        {
            // Levels are 1-based; 0 and any level above the level model's maximum throw.
            if (level < 1) { throw new ArgumentOutOfRangeException("Level should be more than 1!"); }
            if (CharacterLevelModel.MaxLevel < level) { throw new ArgumentOutOfRangeException("Level out of max level of this character!"); }

            // Example: with EnhancementLevelMax 50, level 60 evaluates the base curve at 50, so
            // the base stops growing at the cap and the limit-break model supplies the gain for
            // levels 51 to 60. At level 30 the curve is evaluated at 30 and the limit-break part
            // is 0.
            uint maxEnhancementLevel = Math.Min(level, CharacterMaster.EnhancementLevelMax);

            // Evaluates the enhancement curve over levels 1 to EnhancementLevelMax, with
            // AttackPMin to EnhancementAttackPMax as the value range.
            float baseValue = EnhancementCurve.GetValue(
                CharacterMaster.AttackPMin,
                CharacterMaster.EnhancementAttackPMax,
                1,
                CharacterMaster.EnhancementLevelMax,
                maxEnhancementLevel);

            uint limitBreakAttack = characterLimitBreakModel.GetAtkOfLevel(level);

            // The float base is truncated before the integer limit-break bonus is added.
            return (uint)baseValue + limitBreakAttack;
        }

        public uint GetDefenseOfLevel(uint level)
        {
            if (level < 1) { throw new ArgumentOutOfRangeException("Level should be more than 1!"); }
            if (CharacterLevelModel.MaxLevel < level) { throw new ArgumentOutOfRangeException("Level out of max level of this character!"); }

            // Same steps as GetAtkOfLevel, using the defense columns for both the base curve and
            // the limit-break bonus.
            uint maxEnhancementLevel = Math.Min(level, CharacterMaster.EnhancementLevelMax);

            float baseValue = EnhancementCurve.GetValue(
                CharacterMaster.DefensePMin,
                CharacterMaster.EnhancementDefensePMax,
                1,
                CharacterMaster.EnhancementLevelMax,
                maxEnhancementLevel);

            uint limitBreakDefense = characterLimitBreakModel.GetDefenseOfLevel(level);

            return (uint)baseValue + limitBreakDefense;
        }

        public uint GetWisdomOfLevel(uint level)
        {
            if (level < 1) { throw new ArgumentOutOfRangeException("Level should be more than 1!"); }
            if (CharacterLevelModel.MaxLevel < level) { throw new ArgumentOutOfRangeException("Level out of max level of this character!"); }

            // Same steps as GetAtkOfLevel, using the wisdom columns.
            uint maxEnhancementLevel = Math.Min(level, CharacterMaster.EnhancementLevelMax);

            float baseValue = EnhancementCurve.GetValue(
                CharacterMaster.WisdomPMin,
                CharacterMaster.EnhancementWisdomPMax,
                1,
                CharacterMaster.EnhancementLevelMax,
                maxEnhancementLevel);

            uint limitBreakWisdom = characterLimitBreakModel.GetWisdomOfLevel(level);

            return (uint)baseValue + limitBreakWisdom;
        }

        public uint GetLifeOfLevel(uint level)
        {
            if (level < 1) { throw new ArgumentOutOfRangeException("Level should be more than 1!"); }
            if (CharacterLevelModel.MaxLevel < level) { throw new ArgumentOutOfRangeException("Level out of max level of this character!"); }

            // Same steps as GetAtkOfLevel, using the life columns.
            uint maxEnhancementLevel = Math.Min(level, CharacterMaster.EnhancementLevelMax);

            float baseValue = EnhancementCurve.GetValue(
                CharacterMaster.LifePMin,
                CharacterMaster.EnhancementLifePMax,
                1,
                CharacterMaster.EnhancementLevelMax,
                maxEnhancementLevel);

            uint limitBreakLife = characterLimitBreakModel.GetLifeOfLevel(level);

            return (uint)baseValue + limitBreakLife;
        }

        public uint GetLevelOfExp(uint exp)
        {
            return CharacterLevelModel.GetLevelOfExp(exp);
        }

        public uint GetRequiredExpOfLevel(uint level)
        {
            return CharacterLevelModel.GetRequiredExpOfLevel(level);
        }

        public uint GetRequiredExpDiffOfLevel(uint level)
        {
            // Level 0 is invalid, and the maximum level has no next level to take a difference
            // against.
            if (level == 0) { throw new ArgumentOutOfRangeException("level should be greater than 0!"); }
            if (level == CharacterLevelModel.MaxLevel) { throw new ArgumentOutOfRangeException("No more levels!"); }

            // Example: if level 5 needs 400 total exp and level 6 needs 550, the result is 150.
            // The unsigned subtraction relies on required exp never decreasing with level.
            return GetRequiredExpOfLevel(level + 1) - GetRequiredExpOfLevel(level);
        }

        public CharacterParameterRankModel EnrankValue(uint value)
        {
            return rankStrategy.EnrankValue(value);
        }

        public bool IsAttribute(CharacterAttributeModel.Types type)
        {
            // Compares the raw attribute ID with the enum's underlying value.
            return AttributeID == (uint)type;
        }

        public uint GetLuckLifeBonusOfLuck(uint luck)
        {
            // The rarity check runs before any luck check, so an unsupported rarity throws even
            // for valid luck.
            if (!luckLifeBonus.ContainsKey(Rarity))
                throw new Exception(string.Format("Luck life bonus is not available for this rarity: {0}", Rarity));
            if (luck < 1)
            {
                // Luck 0 is logged and treated as 1 rather than rejected, which gives a bonus of
                // 0.
                Debug.LogError(string.Format("Luck should be more than 0! luck: {0}", luck));
                luck = 1;
            }
            // Luck above LuckMax throws.
            if (LuckMax < luck)
                throw new Exception(string.Format("Luck should be less than max luck! luck: {0}, max luck: {1}", luck, LuckMax));

            uint lifeBonus = luckLifeBonus[Rarity];
            // Each luck point above 1 adds one step, and reaching LuckMax adds one extra step.
            // Example at rarity 3 (30 per step) with LuckMax 10: luck 1 gives 0, luck 5 gives 4 ×
            // 30 = 120, and luck 10 gives (9 + 1) × 30 = 300.
            return (uint)((luck - 1 + (luck == LuckMax ? 1 : 0)) * lifeBonus);
        }

        public bool IsOnSameLineage(ICharacter character)
        {
            // The same character ID counts as the same lineage even when neither side has a
            // lineage entry.
            if (this.CharacterID == character.CharacterID)
            {
                return true;
            }
            else if (this.LineageModel != null &&
                        character.LineageModel != null &&
                        this.LineageModel.LineageID == character.LineageModel.LineageID)
            {
                // Both lineage models must exist; if either is null, only an exact ID match
                // returns true.
                return true;
            }
            else
            {
                return false;
            }
        }

        public override string ToString()
        {
            // Reads getters that dereference Attribute, ClanModel, TraitModel.PassiveSkill and
            // both skills, so any of them being null makes this throw.
            return string.Format(@"[CharacterModel: CharacterMaster={0}, ID={1}, Name={2}, Kana={3}, Description={4}, AttributeID={5}, AttributeName={6}, BelongingTo={7}, Rarity={8}, Cost={9}, Attribute={10}, EnhancementCurve={11}, EnhancementExpBase={12}, EnhancementLevelMin={13}, EnhancementLevelMax={14}, EnhancementActiveSkillLevelMin={15}, EnhancementActiveSkillLevelMax={16}, JobID={17}, MessageNew={18}, MessageEvolution={19}, ClanName={20}, PassiveSkillName={21}, PassiveSkillDescription={22}, PassiveSkillSummary={23}, BattleActiveSkillName={24}, BattleSuperSkillName={25}, CharacterLevelModel={26}, ClanModel={27}, TraitModel={28}, BattleActiveSkill={29}, BattleSuperSkill={30}, CharacterExtraFeatureModel={31}]",
                                 CharacterMaster, CharacterID, Name, Kana, Description, AttributeID, AttributeName, BelongingTo, Rarity, Cost, Attribute, EnhancementCurve, EnhancementExpBase, EnhancementLevelMin, EnhancementLevelMax, EnhancementActiveSkillLevelMin, EnhancementActiveSkillLevelMax, JobID, MessageNew, MessageEvolution, ClanName, BattlePassiveSkillName, BattlePassiveSkillDescription, BattlePassiveSkillSummary, BattleActiveSkillName, BattleSuperSkillName, CharacterLevelModel, ClanModel, TraitModel, BattleActiveSkill, BattleSuperSkill, CharacterExtraFeatureModel);
        }

        public void ExtraFeatureInitialize(IList<uint?> extraFeatureList = null)
        {
            // Clears the existing extra-feature state, then initializes it from the list, which
            // defaults to null.
            CharacterExtraFeatureModel.ClearAll();
            CharacterExtraFeatureModel.Initialize(extraFeatureList);
        }

        public void ExtraFeatureBuildByList(Action callback = null)
        {
            // Passes the optional callback straight to the extra-feature model.
            CharacterExtraFeatureModel.BuildByList(callback);
        }

        public bool IsExtraFeatureMatch(int matchType)
        {
            bool isMatch = false;

            // The int is cast to MatchType: Any is answered by HasMatchesAny and And by
            // HasMatchesAll. Any other value leaves the result false.
            switch ((MatchType)matchType)
            {
                case MatchType.Any:
                    isMatch = CharacterExtraFeatureModel.HasMatchesAny();
                    break;
                case MatchType.And:
                    isMatch = CharacterExtraFeatureModel.HasMatchesAll();
                    break;
            }

            return isMatch;
        }

		public void UpdateCharacterBoostModel (List <IUserWarFieldParameterBoostSettingData> userWarFieldParameterBoostSettingData)
		{
			// Forwards the user's war-field boost settings to the boost model.
			CharacterBoostModel.UpdateCharacterBoostModel( userWarFieldParameterBoostSettingData );
		}
		
		/// <summary>
		/// Each boost getter passes the base stat value to the boost model and returns its signed
		/// int result.
		/// </summary>
		public int GetBoostAmountOfLife (uint life)
		{
			return CharacterBoostModel.GetBoostAmountOfLife( life );
		}
		
		public int GetBoostAmountOfWis (uint wisdom)
		{
			return CharacterBoostModel.GetBoostAmountOfWis( wisdom );
		}
		
		public int GetBoostAmountOfAtk (uint attack)
		{
			return CharacterBoostModel.GetBoostAmountOfAtk( attack );
		}
		
		public int GetBoostAmountOfDef (uint defense)
		{
			return CharacterBoostModel.GetBoostAmountOfDef( defense );
		}
    }
}
