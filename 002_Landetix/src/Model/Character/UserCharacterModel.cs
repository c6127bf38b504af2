/*
 * Wraps a player's stored character entry around the shared CharacterModel master data, and
 * derives level, stats, luck, limit break and character type maturity from the two. Most reads and
 * writes go through the UserCharacterDataEntry property, which throws once the entry is disposed.
 * The constructor gets its trait, type, effect and resistance models from builder delegates and
 * keeps them as cached models. The Update methods rebuild those caches, and the mutators call them
 * when their inputs change. Stat getters combine the level curve with luck, matured type effects
 * and boost.
 */
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.Clan;
using Landetix.Model.Curve;


namespace Landetix.Model.Character {
    public class UserCharacterModel : ICharacter, ILeveledCharacter, IUserCharacter {
		public enum Properties
		{
			CreatedAt,
			Rarity,
			Life,
			Defence,
			Cost,
			CharacterLevel,
			AttributeID,
			Attack,
			Wisdom,
			Kana,
			BelongingTo,
			Luck,
		}
		
        /// <summary>
        /// Backing store for every per-player value; the master values come from CharacterModel
        /// instead.
        /// </summary>
        private IUserCharacterDataEntry userCharacterDataEntry;

        /// <summary>
        /// Supplies the slot count and slot IDs that InitializeInheritedTraitSlots turns into
        /// InheritedTraitSlot objects.
        /// </summary>
        private IInheritedTraitSlotStrategy inheritedTraitSlotStrategy;
        /// <summary>
        /// Receives the innate trait IDs and the per-slot inherited trait IDs, and builds the
        /// combined TraitModel that UpdateTraitModel caches.
        /// </summary>
        private System.Func<IList<uint>,IList<uint>,TraitModel> traitBuilder;

        /// <summary>
        /// One slot per ID from the strategy, in the strategy's order; each slot is subscribed to
        /// InheritedTraitSlotUpdated.
        /// </summary>
        private IInheritedTraitSlot[] inheritedTraitSlots;
        private TraitModel traitModel;

        /// <summary>
        /// Cached result of characterTypeEffectBuilder over MaturedCharacterTypeIDs;
        /// GetCharacterTypeEffect sums it for the stat getters.
        /// </summary>
        private IList<CharacterTypeModel.MaturedEffectModel> maturedCharacterTypeEffects;

        private System.Func<uint, CharacterTypeModel> characterTypeBuilder;
        private System.Func<IList<uint>,IList<CharacterTypeModel.MaturedEffectModel>> characterTypeEffectBuilder;

        /// <summary>
        /// Called with the master resistance and this model, so the resulting resistance can read
        /// this character's current state.
        /// </summary>
        private System.Func<IResistance,UserCharacterModel,LeveledResistanceModel> resistanceBuilder;
        /// <summary>
        /// Guarded accessor: each read throws if the entry has been disposed, so stale models fail
        /// loudly instead of returning old data. The setter does not check.
        /// </summary>
        private IUserCharacterDataEntry UserCharacterDataEntry {
            get {
                if (userCharacterDataEntry.IsDisposed) {
                    throw new System.Exception(string.Format("UserCharacterDataEntry is already disposed! Entry id = {0}", userCharacterDataEntry.ID));
                }

                return userCharacterDataEntry;
            }
            set {
                userCharacterDataEntry = value;
            }
        }

        /// <summary>
        /// Reads the field directly rather than through the guarded property, so callers can test
        /// for disposal without triggering the exception.
        /// </summary>
        public bool IsDisposed { get { return userCharacterDataEntry.IsDisposed; } }

        /// <summary>
        /// The order of steps matters. The slots must exist before UpdateTraitModel iterates them.
        /// CurrentCharacterTypeID may repair an invalid stored ID before the type model is built.
        /// The resistance comes last because its builder receives this fully set-up model.
        /// </summary>
        public UserCharacterModel(IUserCharacterDataEntry userCharacterDataEntry,
                                  CharacterModel characterModel,
                                  IInheritedTraitSlotStrategy inheritedTraitSlotStrategy,
                                  System.Func<IList<uint>,IList<uint>,TraitModel> traitBuilder,
                                  System.Func<uint, CharacterTypeModel> characterTypeBuilder,
                                  System.Func<IList<uint>,IList<CharacterTypeModel.MaturedEffectModel>> characterTypeEffectBuilder,
                                  System.Func<IResistance,UserCharacterModel,LeveledResistanceModel> resistanceBuilder) {
            this.UserCharacterDataEntry = userCharacterDataEntry;
            this.CharacterModel = characterModel;
            this.inheritedTraitSlotStrategy = inheritedTraitSlotStrategy;
            this.traitBuilder = traitBuilder;
            this.characterTypeBuilder = characterTypeBuilder;
            this.characterTypeEffectBuilder = characterTypeEffectBuilder;
            this.resistanceBuilder = resistanceBuilder;

            InitializeInheritedTraitSlots();
            UpdateTraitModel();

            // キャラクタータイプ
            UpdateCurrentCharacterType();
            UpdateMaturedCharacterTypeEffects();

            // 対性
            UpdateResistanceModel();
        }

        public CharacterModel CharacterModel { get; private set; }
        [System.Obsolete("use InstanceID instead")]
        public uint ID { get { return UserCharacterDataEntry.ID; } }
        public uint InstanceID { get { return UserCharacterDataEntry.ID; } }
        public long CreatedAt { get { return UserCharacterDataEntry.CreatedAt; } }
        public uint CharacterID { get { return CharacterModel.CharacterID; } }
        public bool IsNew { get { return UserCharacterDataEntry.IsNew; } set { UserCharacterDataEntry.IsNew = value; } }
        public bool IsEvolved { get { return UserCharacterDataEntry.IsEvolved; } set { UserCharacterDataEntry.IsEvolved = value; } }
        public bool IsProtected { get { return UserCharacterDataEntry.IsProtected; } set { UserCharacterDataEntry.IsProtected = value; } }
        /// <summary>
        /// Read by the evolution base select scene before it asks the decks about the character;
        /// nothing in the data tells what a pupa is, so no character has one.
        /// </summary>
        public bool HasPupa { get { return false; } }
        /// <summary>
        /// Written by the evolution base select scene from the decks' answer; nothing else reads
        /// it, so it is a plain flag.
        /// </summary>
        public bool IsSupport { get; set; }
        /// <summary>
        /// A copy that shares this model's data entry but keeps its own trait and type models, so
        /// it shows the entry's changes once UpdateTraitModel is called on it.
        /// </summary>
        public object Clone() { return MemberwiseClone(); }
        /// <summary>
        /// With CanMature the current type must also be fully matured. Both branches require the
        /// level to have reached EnhancementLevelMax and luck to be at LuckMax.
        /// </summary>
        public bool IsEnhancedFully {
            get {
                if (CanMature) {
                    return IsCharacterAtEnhancementLevelMax && IsCharacterTypeMatured && LuckMax <= Luck;
                } else {
                    return IsCharacterAtEnhancementLevelMax && LuckMax <= Luck;
                }
            }
        }
        /// <summary>
        /// Needs the level to have reached EnhancementLevelMax, plus room above the current cap.
        /// Example: EnhancementLevelMax 50, no limit break, so the cap is 50; with
        /// CharacterLevelModel.MaxLevel 80 and level 50 this returns true.
        /// </summary>
        public bool IsLimitBreakable {
            get {
                if (CharacterLevel < EnhancementLevelMax) {
                    return false;
                }
                return CharacterLevelModel.MaxLevel > CharacterMaxLevel;
            }
        }
        /// <summary>
        /// The setter rejects values above ActiveSkillMaxLevel with an exception, whereas
        /// AddActiveSkillLevel clamps instead.
        /// </summary>
        public uint ActiveSkillLevel { get { return UserCharacterDataEntry.ActiveSkillLevel; }
            set {
                if (ActiveSkillMaxLevel < value) {
                    throw new System.Exception(string.Format("Can't set active skill level that exceeds the max! {0} < {1}", ActiveSkillMaxLevel, value));
                }

                userCharacterDataEntry.ActiveSkillLevel = value;
            }
        }
        public uint Attack { get { return GetCharacterAttack(); } }
        public uint Defense { get { return GetCharacterDefense(); } }
        public uint Wisdom { get { return GetCharacterWisdom(); } }
        public uint Life { get { return GetCharacterLife(); } }
        /// <summary>
        /// Derived from the clamped CharacterExp, so stored experience beyond the cap never shows
        /// as a higher level.
        /// </summary>
        public uint CharacterLevel { get { return CharacterModel.GetLevelOfExp(CharacterExp); } }
        /// <summary>
        /// The cap is the master enhancement max plus the stored limit break level; only the limit
        /// break part is persisted.
        /// </summary>
        public uint CharacterMaxLevel {
            get {
                return CharacterModel.EnhancementLevelMax + CharacterLimitBreakLevel;
            }
            // Raising is allowed, lowering throws, and values above CharacterLevelModel.MaxLevel
            // are clamped with a warning. Example: EnhancementLevelMax 50 with limit break 5 gives
            // cap 55. Setting 60 stores limit break 10. Setting 90 with MaxLevel 80 stores 30.
            // Setting 52 throws.
            set {
                uint newMaxLevel = value;
                if (newMaxLevel < CharacterModel.EnhancementLevelMax + CharacterLimitBreakLevel) {
                    throw new System.Exception(string.Format("Can't set max level smaller than current max level! {0} < {1}", CharacterMaxLevel, newMaxLevel));
                }

                if (newMaxLevel > CharacterLevelModel.MaxLevel) {
                    global::Debug.LogWarning(string.Format("new level is other than the available max level! {0} > {1}", newMaxLevel, CharacterLevelModel.MaxLevel));
                    newMaxLevel = CharacterLevelModel.MaxLevel;
                }
                CharacterLimitBreakLevel = newMaxLevel - CharacterModel.EnhancementLevelMax;
            }
        }
        public uint ActiveSkillMaxLevel { get { return CharacterModel.EnhancementActiveSkillLevelMax; } }
        /// <summary>
        /// Returns the stored experience, capped at the total needed for CharacterMaxLevel.
        /// Example: the cap needs 10000 and 12000 is stored, so this returns 10000.
        /// </summary>
        public uint CharacterExp {
            get {
                uint maxExp = CharacterModel.GetRequiredExpOfLevel(CharacterMaxLevel);
                return (maxExp < UserCharacterDataEntry.CharacterExp) ? maxExp : UserCharacterDataEntry.CharacterExp;
            }
        }
        /// <summary>
        /// Experience earned inside the current level: the total minus the threshold of the current
        /// level.
        /// </summary>
        public uint CharacterExpOfCurrentLevel {
            get {
                return CharacterExp - CharacterModel.GetRequiredExpOfLevel(CharacterLevel);
            }
        }
        public bool IsCharacterAtMaxLevel { get { return CharacterLevel == CharacterMaxLevel; } }
        public bool IsCharacterAtEnhancementLevelMax {
            get { return CharacterLevel >= EnhancementLevelMax; }
        }
        public bool IsActiveSkillAtMaxLevel { get { return ActiveSkillLevel == ActiveSkillMaxLevel; } }
        /// <summary>
        /// The total experience threshold of the next level, not the remaining amount; it is 0 when
        /// the level equals the cap.
        /// </summary>
        public uint RequiredCharacterExpOfCurrentLevel {
            get {
                if (CharacterLevel == CharacterMaxLevel) {
                    return 0;
                }
                return CharacterModel.GetRequiredExpOfLevel(CharacterLevel + 1);
            }
        }
        /// <summary>
        /// Width of the current level's experience band as the master data defines it; it is also 0
        /// at the cap.
        /// </summary>
        public uint RequiredCharacterExpDiffOfCurrentLevel {
            get {
                if (CharacterLevel == CharacterMaxLevel) {
                    return 0;
                }
                return CharacterModel.GetRequiredExpDiffOfLevel(CharacterLevel);
            }
        }
        public uint RequiredCharacterExpOfMaxLevel { get { return CharacterModel.GetRequiredExpOfLevel(CharacterMaxLevel); } }
        /// <summary>
        /// Luck only grows, and values above LuckMax are clamped before the comparison. Example:
        /// LuckMax 100 and Luck 40; setting 120 stores 100, setting 40 is accepted unchanged, and
        /// setting 30 throws.
        /// </summary>
        public uint Luck {
            get {
                return UserCharacterDataEntry.Luck;
            }
            set {
                uint modified = value;
                if (LuckMax < modified) {
                    modified = LuckMax;
                }

                if (modified < Luck) {
                    throw new System.Exception(string.Format("Can't decrease luck! current: {0}, set: {1}", Luck, value));
                }

                UserCharacterDataEntry.Luck = modified;
            }
        }
        public IInheritedTraitSlot[] InheritedTraitSlots { get { return inheritedTraitSlots; } }
        public uint LuckLifeBonus {
            get {
                return GetLuckLifeBonusOfLuck(Luck);
            }
        }

        // キャラクタータイプ
        public bool IsCharacterOnMaturePhase { get { return CanMature && IsCharacterAtEnhancementLevelMax; } }
        /// <summary>
        /// A read can write. If the stored ID fails IsCharacterTypeIDValid, it is replaced with the
        /// master CharacterTypeID and the cached type model is rebuilt before returning.
        /// </summary>
        public uint CurrentCharacterTypeID {
            get {
                if (!CharacterTypeModel.IsCharacterTypeIDValid(UserCharacterDataEntry.CurrentCharacterTypeID)) {
                    UserCharacterDataEntry.CurrentCharacterTypeID = CharacterTypeID;
                    UpdateCurrentCharacterType();
                }

                return UserCharacterDataEntry.CurrentCharacterTypeID;
            }
            // Switching to the same type or to an already matured type needs no checks. Switching
            // to a new type requires the current type to be matured. The new type becomes the
            // maturing type, and its progress restarts at 0 unless it was already the last
            // maturing type, in which case its progress is kept.
            set {
                if (CurrentCharacterTypeID != value
                    && MaturedCharacterTypeIDs.IndexOf(value) < 0) {
                    if (IsCharacterTypeMatured == false) {
                        throw new System.Exception(string.Format("Can't change to character type id: {0}! because current character type has not been matured yet.", value));
                    }

                    if (value != LastMaturingCharacterTypeID) {
                        UserCharacterDataEntry.CharacterTypeMaturity = 0;
                    }
                    LastMaturingCharacterTypeID = value;
                }

                UserCharacterDataEntry.CurrentCharacterTypeID = value;
                UpdateCurrentCharacterType();
            }
        }
        /// <summary>
        /// Like CurrentCharacterTypeID, an invalid stored value is repaired on read to the master
        /// CharacterTypeID.
        /// </summary>
        public uint LastMaturingCharacterTypeID {
            get {
                if (!CharacterTypeModel.IsCharacterTypeIDValid(UserCharacterDataEntry.LastMaturingCharacterTypeID)) {
                    UserCharacterDataEntry.LastMaturingCharacterTypeID = CharacterTypeID;
                }

                return UserCharacterDataEntry.LastMaturingCharacterTypeID;
            }
            set
            {
                UserCharacterDataEntry.LastMaturingCharacterTypeID = value;
            }
        }
        /// <summary>
        /// Scales the type's base maximum by the character's coefficient and rounds it with
        /// Math.Round, where halves go to the even integer. Example: 300 × 1.5 gives 450.
        /// </summary>
        public uint CurrentCharacterTypeMaturityMax {
            get { return (uint)System.Math.Round(CurrentCharacterTypeModel.MaturityMax * CharacterModel.CharacterTypeMaxMaturityCoefficient); }
        }
        /// <summary>
        /// Only the last maturing type has stored progress. Any other current type (a previously
        /// matured one) reports its full maximum, so it counts as matured. Writes for such a type
        /// are ignored with a log message.
        /// </summary>
        public uint CharacterTypeMaturity {
            get {
                if (LastMaturingCharacterTypeID == CurrentCharacterTypeID) {
                    return UserCharacterDataEntry.CharacterTypeMaturity;
                }

                return CurrentCharacterTypeMaturityMax;
            }
            set {
                if (LastMaturingCharacterTypeID == CurrentCharacterTypeID) {
                    UserCharacterDataEntry.CharacterTypeMaturity = value;
                } else {
                    global::Debug.Log("Do nothing because this character type has already been matured!");
                }
            }
        }
        public IList<uint> MaturedCharacterTypeIDs {
            get {
                return UserCharacterDataEntry.MaturedCharacterTypeIDs;
            }
        }
        public IList<CharacterTypeModel.MaturedEffectModel> MaturedCharacterTypeEffects {
            get {
                return maturedCharacterTypeEffects;
            }
        }
        /// <summary>
        /// True when the progress reported by CharacterTypeMaturity has reached the scaled maximum.
        /// This is always the case for a current type that is not the last maturing one.
        /// </summary>
        public bool IsCharacterTypeMatured { get { return CurrentCharacterTypeMaturityMax <= CharacterTypeMaturity; } }
        public CharacterTypeModel CurrentCharacterTypeModel { get; private set; }

        // 限界突破
        public uint CharacterLimitBreakLevel {
            // Uses the raw field, so this read skips the disposal check.
            get {
                return userCharacterDataEntry.LimitBreakLevel;
            }
            private set {
                userCharacterDataEntry.LimitBreakLevel = value;
            }
        }
        /// <summary>
        /// True once any limit break level is stored, because CharacterMaxLevel is
        /// EnhancementLevelMax plus that level.
        /// </summary>
        public bool IsCharacterOnLimitBreakPhase { get { return EnhancementLevelMax < CharacterMaxLevel; } }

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
        public uint CharacterTypeID { get { return CharacterModel.CharacterTypeID; } }
        public float CharacterTypeMaxMaturityCoefficient { get { return CharacterModel.CharacterTypeMaxMaturityCoefficient; } }
        public uint CharacterTypeMaturityMax { get { return CharacterModel.CharacterTypeMaturityMax; } }
        public uint EnhancementMaturity { get { return CharacterModel.EnhancementMaturity; } }
        public CharacterAttributeModel Attribute { get { return CharacterModel.Attribute; } }
        public CurveBase EnhancementCurve { get { return CharacterModel.EnhancementCurve; } }
        public CharacterLevelModel CharacterLevelModel { get { return CharacterModel.CharacterLevelModel; } }
        public ClanModel ClanModel { get { return CharacterModel.ClanModel; }}

        // 特性
        public TraitModel TraitModel { get { return traitModel; } }

        // 属性関連性
        public IResistance ResistanceModel { get; private set; }

        // スキル
        public BattleActiveSkillModel BattleActiveSkill { get { return CharacterModel.BattleActiveSkill; } }
        public BattleActiveSkillModel BattleSuperSkill { get { return CharacterModel.BattleSuperSkill; } }

        // ランク付け
        public CharacterParameterRankModel RankOfAttack { get { return CharacterModel.EnrankValue(Attack); } }
        public CharacterParameterRankModel RankOfDefense { get { return CharacterModel.EnrankValue(Defense); } }
        public CharacterParameterRankModel RankOfWisdom { get { return CharacterModel.EnrankValue(Wisdom); } }

        // 血統
        public CharacterLineageModel LineageModel { get { return CharacterModel.LineageModel; } }

        // キャラクタータイプ
        public CharacterTypeModel CharacterTypeModel { get { return CharacterModel.CharacterTypeModel; } }

        // 覚醒スキル
        public Landetix.Model.Character.ExtraFeature.CharacterExtraFeatureModel CharacterExtraFeatureModel {
            get { return CharacterModel.CharacterExtraFeatureModel; }
        }

        // ブースト
        public CharacterBoost.CharacterBoostModel CharacterBoostModel {
            get { return CharacterModel.CharacterBoostModel; }
        }


        /// <summary>
        /// Maturity can still be added only when the type system applies, the level has reached the
        /// enhancement max, and the current type is not yet matured.
        /// </summary>
        public bool CanMatureMore {
            get {
                return CanMature && IsCharacterAtEnhancementLevelMax && IsCharacterTypeMatured == false;
            }
        }
        /// <summary>
        /// Normal experience is capped at the enhancement max. Example: that level needs 10000,
        /// 9800 is stored, and adding 500 gives 10300, which is corrected to 10000. During the
        /// limit break phase the exp argument is ignored; stored experience below the enhancement
        /// max threshold is only raised to it, and AddLimitBreakExp is the path that adds.
        /// </summary>
        public uint AddExp(uint exp) {
            uint levelMaxExp = CharacterModel.GetRequiredExpOfLevel(EnhancementLevelMax);
            if (IsCharacterOnLimitBreakPhase) {
                // その段階までは男らしくカンスト済みのはずだ。
                if (levelMaxExp > UserCharacterDataEntry.CharacterExp) {
                    global::Debug.LogError(string.Format("Character already been broken level limit Lv{0}, but an exp is insufficiency. {1}/{2}",
                                                             CharacterMaxLevel,
                                                             UserCharacterDataEntry.CharacterExp,
                                                             levelMaxExp));
                    UserCharacterDataEntry.CharacterExp = levelMaxExp;
                }
                return UserCharacterDataEntry.CharacterExp;
            }

            UserCharacterDataEntry.CharacterExp += exp;
            if (levelMaxExp < UserCharacterDataEntry.CharacterExp) {
                global::Debug.LogWarning(string.Format("Character is at level max! Correcting the exp: {0} to {1}",
                                                           UserCharacterDataEntry.CharacterExp,
                                                           levelMaxExp));
                UserCharacterDataEntry.CharacterExp = levelMaxExp;
            }

            return UserCharacterDataEntry.CharacterExp;
        }
        /// <summary>
        /// The slot and trait IDs are ignored; any slot change rebuilds the whole TraitModel from
        /// every slot.
        /// </summary>
        private void InheritedTraitSlotUpdated(uint slotID, uint? beforeID, uint? afterID) {
            UpdateTraitModel();
        }
        /// <summary>
        /// The array is sized by SlotsNum while it is filled from SlotIds, so the strategy must
        /// yield matching counts for the array to be filled without an index error.
        /// </summary>
        private void InitializeInheritedTraitSlots() {
            inheritedTraitSlots = new IInheritedTraitSlot[inheritedTraitSlotStrategy.SlotsNum];

            uint i = 0;
            foreach (uint slotID in inheritedTraitSlotStrategy.SlotIds) {
                InheritedTraitSlot slot = new InheritedTraitSlot(slotID, userCharacterDataEntry, this, inheritedTraitSlotStrategy);
                slot.TraitIDUpdated += InheritedTraitSlotUpdated;

                inheritedTraitSlots[i++] = slot;
            }
        }
        /// <summary>
        /// Adds experience only during the limit break phase, capped at the threshold of
        /// CharacterMaxLevel; otherwise the stored experience is returned unchanged.
        /// </summary>
        public uint AddLimitBreakExp(uint exp) {
            if (IsCharacterOnLimitBreakPhase) {
                UserCharacterDataEntry.CharacterExp += exp;
                uint maxLevelExp = CharacterModel.GetRequiredExpOfLevel(CharacterMaxLevel);
                if (maxLevelExp < UserCharacterDataEntry.CharacterExp) {
                    global::Debug.LogWarning(string.Format("Character is at level max! Correcting the exp: {0} to {1}",
                                                               UserCharacterDataEntry.CharacterExp,
                                                               maxLevelExp));
                    UserCharacterDataEntry.CharacterExp = maxLevelExp;
                }
            }

            return UserCharacterDataEntry.CharacterExp;
        }
        /// <summary>
        /// Clamps to ActiveSkillMaxLevel, but only when that maximum is at least 1; with a maximum
        /// of 0 the sum is stored unclamped.
        /// </summary>
        public uint AddActiveSkillLevel(uint level) {
            UserCharacterDataEntry.ActiveSkillLevel += level;
            if (ActiveSkillMaxLevel < ActiveSkillLevel && 1 <= ActiveSkillMaxLevel) {
                global::Debug.LogWarning(string.Format("Active skill is at level max! Correcting the level: {0} to {1}",
                                                           UserCharacterDataEntry.ActiveSkillLevel,
                                                           ActiveSkillMaxLevel));
                UserCharacterDataEntry.ActiveSkillLevel = ActiveSkillMaxLevel;
            }

            return UserCharacterDataEntry.ActiveSkillLevel;
        }
        /// <summary>
        /// Goes through the Luck setter, so the result is clamped at LuckMax.
        /// </summary>
        public uint AddLuck(uint luck) {
            Luck = Luck + luck;
            return Luck;
        }
        /// <summary>
        /// Maps slot ID to trait ID for the filled slots only. Dictionary.Add throws if two slots
        /// share an ID.
        /// </summary>
        public IDictionary<uint, uint> GetInheritedTraits() {
            Dictionary<uint, uint> slot = new Dictionary<uint, uint>();

            foreach (InheritedTraitSlot traitSlot in InheritedTraitSlots) {
                if (traitSlot.TraitID.HasValue) {
                    slot.Add(traitSlot.SlotID, traitSlot.TraitID.Value);
                }
            }

            return slot;
        }
        /// <summary>
        /// Linear scan in slot order; returns null when no slot has the ID.
        /// </summary>
        public IInheritedTraitSlot GetInheritedTraitSlotByID(uint id) {
            foreach (IInheritedTraitSlot slot in InheritedTraitSlots) {
                if (slot.SlotID == id) {
                    return slot;
                }
            }

            return null;
        }
        /// <summary>
        /// Adding 0 returns the current value before any validation. Otherwise the character must
        /// be maturable and at the enhancement max, or this throws. A matured type is left as it
        /// is. Progress is clamped to the scaled maximum. On reaching it, the type is recorded once
        /// and the effects and resistance are rebuilt. A type that is already recorded throws.
        /// </summary>
        public uint AddCharacterTypeMaturity(uint maturity) {
            if (maturity == 0) {
                return CharacterTypeMaturity;
            }

            if (!CanMature) {
                throw new System.Exception("This character can not be matured!");
            }

            if (!IsCharacterAtEnhancementLevelMax) {
                throw new System.Exception("Character level should be at max!");
            }

            if (IsCharacterTypeMatured) {
                return CharacterTypeMaturity;
            }

            CharacterTypeMaturity += maturity;
            if (CurrentCharacterTypeMaturityMax < CharacterTypeMaturity) {
                CharacterTypeMaturity = CurrentCharacterTypeMaturityMax;
            }

            if (IsCharacterTypeMatured) {
                // 成熟時の処理
                if (MaturedCharacterTypeIDs.Contains(CurrentCharacterTypeID)) {
                    throw new System.Exception(string.Format("{0} has already been matured! data is broken!", CurrentCharacterTypeID));
                }

                AddMaturedCharacterType(CurrentCharacterTypeID);
            }

            return CharacterTypeMaturity;
        }

        /// <summary>
        /// Sums every matured effect that targets the property. Example: two Attack effects of 10
        /// and 15 give 25, and no matching effect gives 0.
        /// </summary>
        public uint GetCharacterTypeEffect(CharacterModel.Properties property) {
            uint effect = 0;

            foreach (CharacterTypeModel.MaturedEffectModel model in MaturedCharacterTypeEffects) {
                if (model.ParameterType == property) {
                    effect += model.Value;
                }
            }

            return effect;
        }

        public void UpdateCharacterBoostModel(List<IUserWarFieldParameterBoostSettingData> userWarFieldParameterBoostSettingData) {
            CharacterModel.UpdateCharacterBoostModel(userWarFieldParameterBoostSettingData);
        }

        /// <summary>
        /// The base is the level curve plus luck's life bonus plus matured type effects. The boost
        /// is a signed amount computed from that base, and the sum is narrowed back to uint. The
        /// other three stat getters follow the same shape without the luck term.
        /// </summary>
        private uint GetCharacterLife() {
            uint lifeBase = CharacterModel.GetLifeOfLevel(CharacterLevel) + LuckLifeBonus + GetCharacterTypeEffect(CharacterModel.Properties.Life);
            int boost = CharacterModel.GetBoostAmountOfLife(lifeBase);

            uint life = (uint)(lifeBase + boost);

            return life;
        }
        private uint GetCharacterWisdom() {
            uint statusBase = CharacterModel.GetWisdomOfLevel(CharacterLevel) + GetCharacterTypeEffect(CharacterModel.Properties.Wisdom);
            int boost = CharacterModel.GetBoostAmountOfWis(statusBase);

            uint status = (uint)(statusBase + boost);

            return status;
        }
        private uint GetCharacterAttack() {
            uint statusBase = CharacterModel.GetAtkOfLevel(CharacterLevel) + GetCharacterTypeEffect(CharacterModel.Properties.Attack);
            int boost = CharacterModel.GetBoostAmountOfAtk(statusBase);

            uint status = (uint)(statusBase + boost);

            return status;
        }
        private uint GetCharacterDefense() {
            uint statusBase = CharacterModel.GetDefenseOfLevel(CharacterLevel) + GetCharacterTypeEffect(CharacterModel.Properties.Defence);
            int boost = CharacterModel.GetBoostAmountOfDef(statusBase);

            uint status = (uint)(statusBase + boost);

            return status;
        }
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
        /// One entry is added per slot, with 0 for an empty slot, so the inherited list keeps the
        /// slot order and the slot count for the builder.
        /// </summary>
        public void UpdateTraitModel() {
            IList<uint> innateTraitIdList = new List<uint>();
            foreach (ITrait innateTrait in CharacterModel.TraitModel.InnateTraits) {
                innateTraitIdList.Add(innateTrait.ID);
            }

            IList<uint> inheritedTraitIdList = new List<uint>();
            foreach (IInheritedTraitSlot inheritedTraitSlot in InheritedTraitSlots) {
                if (inheritedTraitSlot.TraitID.HasValue) {
                    inheritedTraitIdList.Add(inheritedTraitSlot.TraitID.Value);
                } else {
                    inheritedTraitIdList.Add(0);
                }
            }

            traitModel = traitBuilder(innateTraitIdList, inheritedTraitIdList);
        }

        /// <summary>
        /// Reads CurrentCharacterTypeID, which can repair an invalid stored ID.
        /// </summary>
        public void UpdateCurrentCharacterType() {
            CurrentCharacterTypeModel = characterTypeBuilder(CurrentCharacterTypeID);
        }
        public void UpdateMaturedCharacterTypeEffects() {
            maturedCharacterTypeEffects = characterTypeEffectBuilder(MaturedCharacterTypeIDs);
        }

        /// <summary>
        /// Rebuilt after a type matures as well as at construction, since the builder is handed
        /// this model.
        /// </summary>
        public void UpdateResistanceModel() {
            ResistanceModel = resistanceBuilder(CharacterModel.ResistanceModel, this);
        }

        /// <summary>
        /// The listed stats read through the guarded entry, so formatting a disposed model throws.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[UserCharacterModel: InstanceID={0}, Name={1}, Cost={2}, Attack={3}, Defense={4}, Life={5}, CharacterLevel={6}]",InstanceID, Name, Cost, Attack, Defense, Life, CharacterLevel);
        }

        /// <summary>
        /// The entry is updated first, so the effect and resistance rebuilds see the new matured
        /// list.
        /// </summary>
        private void AddMaturedCharacterType(uint characterTypeID) {
            UserCharacterDataEntry.AddMaturedCharacterType(characterTypeID);
            UpdateMaturedCharacterTypeEffects();
            UpdateResistanceModel();
        }

        // エクストラスキル
        public void ExtraFeatureInitialize(IList<uint?> extraFeatureList = null) {
            CharacterModel.ExtraFeatureInitialize (extraFeatureList);
        }

        public void ExtraFeatureBuildByList(System.Action callback = null) {
            CharacterModel.ExtraFeatureBuildByList (callback);
        }

        public bool IsExtraFeatureMatch (int matchType) {
            return CharacterModel.IsExtraFeatureMatch (matchType);
        }

        /// <summary>
        /// Before raising the cap, stored experience above the current cap's threshold is trimmed,
        /// so the extra levels start from that threshold. The new cap goes through the
        /// CharacterMaxLevel setter and is clamped there. Example: cap 50 plus 5 gives 55.
        /// </summary>
        public uint AddLimitBreakLevel (uint level)
        {
            uint currentMaxLevel = CharacterMaxLevel;
            // そのレベルまではカンストしてるはずだ。
            uint exp = CharacterModel.GetRequiredExpOfLevel(currentMaxLevel);
            if (exp < UserCharacterDataEntry.CharacterExp) {
                global::Debug.LogWarning(string.Format("Character has unexpected exp! Correcting the exp: {0} to {1}",
                                                           UserCharacterDataEntry.CharacterExp,
                                                           exp));
                UserCharacterDataEntry.CharacterExp = exp;
            }

            CharacterMaxLevel = currentMaxLevel + level;

            return CharacterMaxLevel;
        }
    }
}
