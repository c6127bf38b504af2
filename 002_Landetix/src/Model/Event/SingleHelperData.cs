/*
 * Holds one helper character owned by another player, combining the owner's profile, the
 * character's saved progress and the battle stats derived from them. The constructor copies the
 * raw values and loads the character's master model by ID. From that model it builds traits, then
 * matured-type effects, then resistance. Base stats are computed lazily from the
 * experience-derived level plus matured-type bonuses and then cached. Effective stats add a
 * percentage bonus from CityPowerUpParams on every read. ToDictionary writes the key set that
 * SingleHelperDataBuilder.BuildByDict reads back, and UpdateCharacterStatus changes only HP, skill
 * gauge and slot.
 */
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.City;
using Landetix.Model.Friend;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Landetix.Model.Event
{
    public class SingleHelperData
    {
        // キャラのレベル
        private uint __level = uint.MaxValue;

        // キャラの最大HP
        private uint __maxLife = uint.MaxValue;

        // キャラの攻撃力
        private uint __atk = uint.MaxValue;

        // キャラの防御力
        private uint __def = uint.MaxValue;

        // キャラの知力
        private uint __wis = uint.MaxValue;

        // キャラとして使用する運情報
        private uint characterLuck;

        /// <summary>
        /// Master model loaded from CharacterID in the constructor; it supplies name, rarity, cost,
        /// growth curves and the skill gauge maximum.
        /// </summary>
        private CharacterModel characterModel;

        /// <summary>
        /// traitBuilder receives the master model's innate trait IDs and the IDs derived from
        /// inheritedTraits, and its result becomes Trait; both builder paths pass
        /// TraitModelBuilder.BuildByTraitIDs.
        /// </summary>
        public SingleHelperData(
            uint ownerPlayerID,
            bool isOwnerFriend,
            string ownerName,
            uint rank,
            long lastPlayTime,
            uint characterID,
            uint characterExp,
            uint characterLuck,
            uint characterLimitBreakLevel,
            uint characterCurrentCharacterTypeID,
            IList<uint> characterMaturedCharacterTypeIDs,
            uint currentLife,
            uint currentSkillGauge,
            byte? slotID,
            IDictionary<uint, uint> inheritedTraits,
            Func<IList<uint>, IList<uint>, TraitModel> traitBuilder)
        {
            OwnerPlayerID = ownerPlayerID;
            IsOwnerFriend = isOwnerFriend;
            OwnerName = ownerName;
            Rank = rank;
            LastPlayTime = lastPlayTime;
            CharacterID = characterID;
            CharacterExp = characterExp;
            CharacterLuck = characterLuck;
            CharacterCurrentCharacterTypeID = characterCurrentCharacterTypeID;
            CharacterMaturedCharacterTypeIDs = characterMaturedCharacterTypeIDs;
            CurrentLife = currentLife;
            CurrentSkillGauge = currentSkillGauge;
            SlotID = slotID;
            InheritedTraits = inheritedTraits;
            CharacterLimitBreakLevel = characterLimitBreakLevel;

            // The master model must be loaded before the trait and resistance steps below, since
            // both read from it.
            characterModel = new CharacterBuilder().BuildByCharacterID(CharacterID);

            var innateTraitIDs = characterModel.TraitModel.InnateTraitIDs;

            // InheritedTraits maps trait ID to trait level; TraitUtil turns that map into the ID
            // list that traitBuilder expects.
            var inheritedTraitIDs = TraitUtil.GetInheritedTraitIDsByInheritedTraits(InheritedTraits);

            Trait = traitBuilder(innateTraitIDs, inheritedTraitIDs);

            // Matured effects are built before Resistance because their fluctuation map adjusts
            // the master resistance, and GetCharacterTypeEffect reads them for every base stat.
            CharacterMaturedCharacterTypeEffects = new CharacterTypeBuilder().BuildMaturedEffectByCharacterTypeIDs(CharacterMaturedCharacterTypeIDs);

            // 耐性の設定
            Resistance = new LeveledResistanceModel(
                characterModel.ResistanceModel,
                LeveledResistanceBuilder.GetFluctuationMap(CharacterMaturedCharacterTypeEffects)
                );
        }

        /// <summary>
        /// The only publicly settable member. Null means no city bonus, so each Effective stat
        /// equals its base stat. Its HP, Atk, Def and Int values are read as percentages
        /// (multiplied by 0.01), and ToDictionary does not store it.
        /// </summary>
        public CityModel.PowerUpParams? CityPowerUpParams { get; set; }

        /// <summary>
        /// ヘルパーのプレイヤーID
        /// </summary>
        public uint OwnerPlayerID { get; private set; }

        /// <summary>
        /// ヘルパーのプレイヤーと自分がフレンドか
        /// </summary>
        public bool IsOwnerFriend { get; private set; }

        /// <summary>
        /// プレイヤー名
        /// </summary>
        public string OwnerName { get; private set; }

        /// <summary>
        /// ヘルパーのプレイヤーのランク
        /// </summary>
        public uint Rank { get; private set; }

        public long LastPlayTime { get; private set; }

        /// <summary>
        /// キャラID
        /// </summary>
        public uint CharacterID { get; private set; }

        public uint CharacterExp { get; private set; }

        /// <summary>
        /// A stored luck of 0 is reported as 1, so every reader, including ToDictionary and
        /// CharacterLuckLifeBonus, sees at least 1.
        /// </summary>
        public uint CharacterLuck
        {
            get { return this.characterLuck == 0 ? 1 : this.characterLuck; }
            private set { this.characterLuck = value; }
        }

        public uint CharacterLimitBreakLevel { get; private set; }

        public uint CharacterCurrentCharacterTypeID { get; private set; }

        public IList<uint> CharacterMaturedCharacterTypeIDs { get; private set; }

        public IList<CharacterTypeModel.MaturedEffectModel> CharacterMaturedCharacterTypeEffects { get; private set; }

        /// <summary>
        /// Extra max HP that the master model grants for the current luck; it is added into
        /// MaxLife.
        /// </summary>
        public uint CharacterLuckLifeBonus
        {
            get { return this.CharacterLuck > 0 ? characterModel.GetLuckLifeBonusOfLuck(this.CharacterLuck) : 0; }
        }

        /// <summary>
        /// キャラ名
        /// </summary>
        public string CharacterName
        {
            get { return characterModel.Name; }
        }

        public string CharacterKana
        {
            get { return characterModel.Kana; }
        }

        public uint Rarity
        {
            get { return characterModel.Rarity; }
        }

        public uint Cost
        {
            get { return characterModel.Cost; }
        }

        public uint AttributeID
        {
            get { return characterModel.AttributeID; }
        }

        public uint BelongingTo
        {
            get { return characterModel.BelongingTo; }
        }

        public uint JobID
        {
            get { return characterModel.JobID; }
        }

        /// <summary>
        /// キャラの現在のHP
        /// </summary>
        public uint CurrentLife { get; private set; }

        /// <summary>
        /// キャラの現在のSG
        /// </summary>
        public uint CurrentSkillGauge { get; private set; }

        /// <summary>
        /// Taken from the master model; the builder fills CurrentSkillGauge up to this value for a
        /// friend's helper.
        /// </summary>
        public uint MaxSkillGauge
        {
            get { return characterModel.BattleSkillGaugeMax; }
        }

        /// <summary>
        /// キャラのトレイト
        /// </summary>
        public TraitModel Trait { get; private set; }

        /// <summary>
        /// キャラ耐性
        /// </summary>
        public IResistance Resistance { get; private set; }

        /// <summary>
        /// キャラのレベル
        /// </summary>
        public uint Level
        {
            get
            {
                // Level comes from the master model's experience curve and is cached. MaxLife,
                // Atk, Def and Wis all call this, so the level lookup runs once.
                if (__level == uint.MaxValue)
                {
                    __level = characterModel.GetLevelOfExp(this.CharacterExp);
                }

                return __level;
            }
        }

        public uint MaxLevel
        {
            get
            {
                // Example: EnhancementLevelMax 50 with limit break level 3 gives 53. This value is
                // computed on each read, not cached.
                return characterModel.EnhancementLevelMax + CharacterLimitBreakLevel;
            }
        }

        /// <summary>
        /// キャラの最大HP
        /// </summary>
        public uint MaxLife
        {
            get
            {
                if (__maxLife == uint.MaxValue)
                {
                    // Example: level-curve life 1000, luck bonus 20 and two matured Life effects
                    // of 15 and 10 give a cached 1045.
                    __maxLife =
                        characterModel.GetLifeOfLevel(this.Level) +
                        CharacterLuckLifeBonus +
                        GetCharacterTypeEffect(CharacterModel.Properties.Life);
                }

                return __maxLife;
            }
        }

        /// <summary>
        /// キャラの攻撃力
        /// </summary>
        public uint Atk
        {
            get
            {
                if (__atk == uint.MaxValue)
                {
                    // Attack is the level-curve value plus the sum of matured Attack effects,
                    // cached on first read; Def and Wis below follow the same pattern.
                    __atk = characterModel.GetAtkOfLevel(this.Level) + GetCharacterTypeEffect(CharacterModel.Properties.Attack);
                }

                return __atk;
            }
        }

        /// <summary>
        /// キャラの防御力
        /// </summary>
        public uint Def
        {
            get
            {
                if (__def == uint.MaxValue)
                {
                    __def = characterModel.GetDefenseOfLevel(this.Level) + GetCharacterTypeEffect(CharacterModel.Properties.Defence);
                }

                return __def;
            }
        }

        /// <summary>
        /// キャラの知力
        /// </summary>
        public uint Wis
        {
            get
            {
                if (__wis == uint.MaxValue)
                {
                    __wis = characterModel.GetWisdomOfLevel(this.Level) + GetCharacterTypeEffect(CharacterModel.Properties.Wisdom);
                }

                return __wis;
            }
        }

        /// <summary>
        /// キャラの戦闘中のHP
        /// </summary>
        public uint EffectiveLife
        {
            // Uses CurrentLife, not MaxLife, so the city bonus scales the HP the helper currently
            // has. With CurrentLife 205 and a city HP value of 10, the change is floor(205 × 0.1)
            // = 20, giving 225. Each read recomputes, so a new CityPowerUpParams or an
            // UpdateCharacterStatus call takes effect at once.
            get { return (uint)(CurrentLife + GetAmountOfMaxLifeChange()); }
        }

        /// <summary>
        /// キャラの戦闘中の攻撃力
        /// </summary>
        public uint EffectiveAtk
        {
            // Example: Atk 200 with a city Atk value of 25 gives floor(200 × 0.25) = 50, so 250.
            get { return (uint)(Atk + GetAmountOfAtkChange()); }
        }

        /// <summary>
        /// キャラの戦闘中の防御力
        /// </summary>
        public uint EffectiveDef
        {
            get { return (uint)(Def + GetAmountOfDefChange()); }
        }

        /// <summary>
        /// キャラの戦闘中の知力
        /// </summary>
        public uint EffectiveWis
        {
            get { return (uint)(Wis + GetAmountOfWisChange()); }
        }

        /// <summary>
        /// キャラのスロットID
        /// </summary>
        public byte? SlotID { get; private set; }

        /// <summary>
        /// 継承されたトレイト
        /// </summary>
        public IDictionary<uint, uint> InheritedTraits { get; private set; }

        /// <summary>
        /// キャラのステータス更新
        /// </summary>
        /// <param name="newLife">new life.</param>
        /// <param name="newSkillGauge">new skill gauge.</param>
        /// <param name="slotID">slotID.</param>
        public void UpdateCharacterStatus(uint newLife, uint newSkillGauge, byte slotID)
        {
            // Only mutable battle state changes here. The cached stats do not depend on these
            // fields, so they stay valid, while EffectiveLife follows the new HP.
            this.CurrentLife = newLife;
            this.CurrentSkillGauge = newSkillGauge;
            this.SlotID = slotID;
        }

        /// <summary>
        /// These keys are the ones BuildByDict parses, so renaming one side breaks restoring.
        /// CityPowerUpParams and the derived stats are not stored. Trait and resistance models are
        /// rebuilt from the stored IDs when the data is read back.
        /// </summary>
        public Dictionary<string, object> ToDictionary()
        {
            var dict = new Dictionary<string, object>();

            dict["OwnerPlayerID"] = OwnerPlayerID;
            dict["IsOwnerFriend"] = IsOwnerFriend;
            dict["OwnerName"] = OwnerName;
            dict["Rank"] = Rank;
            dict["LastPlayTime"] = LastPlayTime;
            dict["CharacterID"] = CharacterID;
            dict["CharacterExp"] = CharacterExp;
            dict["CharacterLuck"] = CharacterLuck;
            dict["CurrentLife"] = CurrentLife;
            dict["CurrentSkillGauge"] = CurrentSkillGauge;

            // SlotID is left out when unset, and BuildByDict reads a missing key as null.
            if (SlotID != null)
            {
                dict["SlotID"] = SlotID.Value;
            }

            // 継承トレイト
            var inheritedTraitsDict = new Dictionary<string, object>();
            if (InheritedTraits != null)
            {
                foreach (var inheritedTrait in InheritedTraits)
                {
                    var traitID = inheritedTrait.Key;
                    var traitLevel = inheritedTrait.Value;
                    inheritedTraitsDict.Add(traitID.ToString(), traitLevel);
                }
            }
            dict["InheritedTraits"] = inheritedTraitsDict;

            // キャラタイプ
            dict["CharacterCurrentCharacterTypeID"] = CharacterCurrentCharacterTypeID;

            // 成熟したキャラタイプ
            System.Collections.IList maturedIDs = new List<object>();
            foreach (var characterTypeID in CharacterMaturedCharacterTypeIDs)
            {
                maturedIDs.Add(characterTypeID);
            }

            dict["CharacterMaturedCharacterTypeIDs"] = maturedIDs;
            dict["CharacterLimitBreakLevel"] = CharacterLimitBreakLevel;

            return dict;
        }

        private uint GetCharacterTypeEffect(CharacterModel.Properties property)
        {
            // Sums the Value of every matured effect whose ParameterType matches; with no matching
            // effects the bonus is 0.
            uint bonus = 0;
            foreach (var effect in CharacterMaturedCharacterTypeEffects)
            {
                if (effect.ParameterType == property)
                {
                    bonus += effect.Value;
                }
            }

            return bonus;
        }

        /// <summary>
        /// Each of these four converts the float city bonus to an int by flooring, so fractional
        /// gains are dropped: 20.5 becomes 20.
        /// </summary>
        private int GetAmountOfMaxLifeChange()
        {
            return Mathf.FloorToInt(GetAmountOfMaxLifeChangeDeriveFromCity());
        }

        private int GetAmountOfAtkChange()
        {
            float newAtk = GetAmountOfAtkChangeDeriveFromCity();
            return Mathf.FloorToInt(newAtk);
        }

        private int GetAmountOfDefChange()
        {
            float newDef = GetAmountOfDefChangeDeriveFromCity();
            return Mathf.FloorToInt(newDef);
        }

        private int GetAmountOfWisChange()
        {
            float newWis = GetAmountOfWisChangeDeriveFromCity();
            return Mathf.FloorToInt(newWis);
        }

        private float GetAmountOfMaxLifeChangeDeriveFromCity()
        {
            // The city value is a percent, so 10 becomes a rate of 0.1; the other three stats
            // follow the same pattern.
            float rate = CityPowerUpParams == null ? 0 : CityPowerUpParams.Value.HP * 0.01f;
            var affectedLife = GetAmountOfParamChangeDeriveFromCity(this.CurrentLife, rate);

            return affectedLife;
        }

        private float GetAmountOfAtkChangeDeriveFromCity()
        {
            float rate = CityPowerUpParams == null ? 0 : CityPowerUpParams.Value.Atk * 0.01f;
            var newAtk = GetAmountOfParamChangeDeriveFromCity(this.Atk, rate);

            return newAtk;
        }

        private float GetAmountOfDefChangeDeriveFromCity()
        {
            float rate = CityPowerUpParams == null ? 0 : CityPowerUpParams.Value.Def * 0.01f;
            var newDef = GetAmountOfParamChangeDeriveFromCity(this.Def, rate);

            return newDef;
        }

        private float GetAmountOfWisChangeDeriveFromCity()
        {
            float rate = CityPowerUpParams == null ? 0 : CityPowerUpParams.Value.Int * 0.01f;
            var newWis = GetAmountOfParamChangeDeriveFromCity(this.Wis, rate);

            return newWis;
        }

        /// <summary>
        /// Multiplies the base by the rate in float; a rate of 0 returns 0.
        /// </summary>
        private float GetAmountOfParamChangeDeriveFromCity(uint baseValue, float rate)
        {
            var affectPoint = baseValue * rate;

            return affectPoint;
        }

        public override string ToString()
        {
            // Inherited traits are rendered as {id=level, ...}; when InheritedTraits is null the
            // field shows as empty.
            var inheritedTraitStr = string.Empty;
            if (InheritedTraits != null)
            {
                var entries = new List<string>();
                foreach (var inheritedTrait in InheritedTraits)
                {
                    entries.Add(string.Format("{0}={1}", inheritedTrait.Key, inheritedTrait.Value));
                }

                inheritedTraitStr = "{" + string.Join(", ", entries.ToArray()) + "}";
            }

            // Formatting reads every lazy stat, so calling ToString also fills the stat caches.
            return string.Format("[SingleHelperData: CityPowerUpParams={0}, OwnerPlayerID={1}, IsOwnerFriend={2}, OwnerName={3}, Rank={4}, LastPlayTime={5}, CharacterID={6}, CharacterExp={7}, CharacterLuck={8}, CharacterName={9}, CharacterKana={10}, Rarity={11}, Cost={12}, AttributeID={13}, BelongingTo={14}, JobID={15}, CurrentLife={16}, CurrentSkillGauge={17}, MaxSkillGauge={18}, Trait={19}, Resistance={20}, Level={21}, MaxLife={22}, Atk={23}, Def={24}, Wis={25}, EffectiveLife={26}, EffectiveAtk={27}, EffectiveDef={28}, EffectiveWis={29}, SlotID={30}, InheritedTraits={31}, CharacterLimitBraekLevel={32}]",
                CityPowerUpParams, OwnerPlayerID, IsOwnerFriend, OwnerName, Rank, LastPlayTime, CharacterID, CharacterExp, CharacterLuck, CharacterName, CharacterKana, Rarity,
                Cost, AttributeID, BelongingTo, JobID, CurrentLife, CurrentSkillGauge, MaxSkillGauge, Trait, Resistance, Level, MaxLife, Atk, Def, Wis, EffectiveLife, EffectiveAtk, EffectiveDef, EffectiveWis, SlotID, inheritedTraitStr, CharacterLimitBreakLevel);
        }
    }
}
