/*
 * Models a character owned by another player, such as a friend or helper, using only part of its
 * data: ID, exp, luck, limit break level, type IDs and inherited traits. All other data comes from
 * a master CharacterModel, built lazily from CharacterID and cached. The constructor stores the
 * owner and character fields and turns the inherited-trait dictionary into immutable slots. It
 * then merges innate and inherited trait IDs through the supplied traitBuilder and builds a
 * resistance model adjusted by the matured type effects. Leveled stats are worked out on first
 * read from exp, master curves and matured effects, then kept in fields that start at a sentinel.
 * The Add methods and the Luck setter throw, and CharacterID is the only public setter that
 * changes state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.Curve;

namespace Landetix.Model.Friend
{
    /// <summary>
    ///     フレンドが所持するキャラクター
    ///     フレンドデータでは所持情報が一部切り捨てられて用いられるキャラクターなどでこれが用いられる．
    /// </summary>
    public class FriendCharacterModel : ICharacter, ILeveledCharacter
    {
        /// <summary>
        /// UInt32.MaxValue marks a stat cache field as not yet computed. Attack, CharacterLevel,
        /// CharacterMaxLevel, Defense, Life and Wisdom fill their field on first read. They compute
        /// again while the field still holds the sentinel or while the master model cache is empty.
        /// </summary>
        private uint __attack = UInt32.MaxValue;
        private uint __charcterID;
        private uint __characterLevel = UInt32.MaxValue;
        private uint __characterMaxLevel = UInt32.MaxValue;
        private uint __defense = UInt32.MaxValue;
        private uint __life = UInt32.MaxValue;
        /// <summary>
        /// Luck comes from the constructor and is never derived, so unlike the stat fields it needs
        /// no sentinel.
        /// </summary>
        private uint __luck;
        private uint __wisdom = UInt32.MaxValue;

        /// <summary>
        /// Built once in the constructor from inheritedTraits, so later changes to that dictionary
        /// do not show up in these slots.
        /// </summary>
        private IInheritedTraitSlot[] inheritedTraitSlots;

        /// <summary>
        /// Lazily built master data for CharacterID. Null means the CharacterModel getter must
        /// rebuild it, and the CharacterID setter sets it back to null.
        /// </summary>
        private CharacterModel __characterModel;
        /// <summary>
        /// Type ID as received. CurrentCharacterTypeID uses the master base type instead whenever
        /// this one fails the validity check.
        /// </summary>
        private uint __currentCharacterTypeID;
        private IList<uint> __maturedCharacterTypeIDs;
        /// <summary>
        /// GetCharacterTypeEffect sums these per property, and the constructor also turns them into
        /// the resistance fluctuation map.
        /// </summary>
        private IList<CharacterTypeModel.MaturedEffectModel> __maturedCharacterTypeEffects;
        /// <summary>
        /// Maps trait ID to slot level, as read by the slot-building loop in the constructor.
        /// </summary>
        private IDictionary<uint, uint> inheritedTraits;

        public FriendCharacterModel(uint ownerPlayerID, string ownerName, bool isOwnerFriend, uint rank,
            long lastPlayTime,
            uint characterID, uint exp, uint luck, uint characterLimitBreakLevel, uint currentCharacterTypeID,
            IList<uint> characterMaturedCharacterTypeIDs, IDictionary<uint, uint> inheritedTraits,
            IInheritedTraitSlotStrategy inheritedTraitSlotStrategy,
            Func<IList<uint>, IList<uint>, TraitModel> traitBuilder,
            IList<CharacterTypeModel.MaturedEffectModel> maturedCharacterTypeEffects,
            CharacterTypeModel currentCharacterTypeModel)
        {
            //キャラクタ依存でないフィールドを格納
            OwnerPlayerID = ownerPlayerID;
            OwnerName = ownerName;
            IsOwnerFriend = isOwnerFriend;
            Rank = rank;
            LastPlayTime = lastPlayTime;
            // Assigned through the property setter, which also clears __characterModel. The field
            // is still null at this point anyway, and the first CharacterModel read further down
            // builds it.
            CharacterID = characterID;
            CharacterExp = exp;
            __luck = luck;
            __currentCharacterTypeID = currentCharacterTypeID;
            __maturedCharacterTypeIDs = characterMaturedCharacterTypeIDs;
            __maturedCharacterTypeEffects = maturedCharacterTypeEffects;
            // Kept by reference, and GetInheritedTraits hands back this same object.
            this.inheritedTraits = inheritedTraits;

            // Used by CurrentCharacterTypeMaturityMax. It has a private setter and is only
            // assigned here, so it does not follow a later CharacterID change.
            CurrentCharacterTypeModel = currentCharacterTypeModel;

            // CharacterMaxLevel adds this to the master EnhancementLevelMax to get the capped
            // level.
            CharacterLimitBreakLevel = characterLimitBreakLevel;

            //キャラクタ依存なプロパティ
            var inheritedTraitSlots = new List<IInheritedTraitSlot>();
            // A null dictionary gives an empty slot array rather than an error, so
            // InheritedTraitSlots is never null.
            if (this.inheritedTraits != null)
            {
                foreach (var inheritedTrait in this.inheritedTraits)
                {
                    var traitID = inheritedTrait.Key;
                    var slotLevel = inheritedTrait.Value;
                    // Each dictionary entry becomes one slot. The slot receives this instance
                    // while it is still being built: the fields assigned above are already set,
                    // but TraitModel and ResistanceModel are not.
                    inheritedTraitSlots.Add(new ImmutableInheritedTraitSlot(traitID, slotLevel, this,
                        inheritedTraitSlotStrategy));
                }
            }


            // Slot order follows the dictionary's enumeration order, which
            // GetInheritedTraitSlotByID then searches.
            this.inheritedTraitSlots = inheritedTraitSlots.ToArray();

            // First CharacterModel access, so the master model is built from CharacterID here,
            // during construction, not on a later read.
            var innateTraitIDs = CharacterModel.TraitModel.InnateTraitIDs;
            var inheritedTraitIDs = TraitUtil.GetInheritedTraitIDsByInheritedTraitSlots(this.inheritedTraitSlots);
            // The trait model is computed once from innate and inherited IDs. It is not computed
            // again if CharacterID is changed later.
            TraitModel = traitBuilder(innateTraitIDs, inheritedTraitIDs);

            // Resistances start from the master values and are adjusted by a fluctuation map
            // derived from the matured type effects. Those effects must therefore already be
            // stored, which the assignments above ensure.
            ResistanceModel = new LeveledResistanceModel(CharacterModel.ResistanceModel, LeveledResistanceBuilder.GetFluctuationMap(MaturedCharacterTypeEffects));
        }

        #region Classで実装されているインタフェース

        /// <summary>
        /// キャラクターID
        /// 注意：可能な限りLeveledCharacterModelはCharacterModelに依存してはならない
        /// </summary>
        public uint CharacterID
        {
            get { return __charcterID; }
            // Public setter: changing the ID drops the cached master model so the next
            // CharacterModel read rebuilds it. Stat fields are only computed again when read while
            // that cache is empty.
            set
            {
                //キャッシュされたCharacterModelをクリア
                __characterModel = null;
                __charcterID = value;
            }
        }

        /// <summary>
        /// This member and the pass-through members that follow read straight from the master
        /// CharacterModel, which builds it on first use.
        /// </summary>
        public string Name
        {
            get { return CharacterModel.Name; }
        }

        public string Kana
        {
            get { return CharacterModel.Kana; }
        }

        public string Nickname
        {
            get { return CharacterModel.Nickname; }
        }

        public string Description
        {
            get { return CharacterModel.Description; }
        }


        public uint AttributeID
        {
            get { return CharacterModel.AttributeID; }
        }

        public string AttributeName
        {
            get { return CharacterModel.AttributeName; }
        }

        public bool AllowedToBeInDeck
        {
            get { return CharacterModel.AllowedToBeInDeck; }
        }

        public uint BelongingTo
        {
            get { return CharacterModel.BelongingTo; }
        }


        public uint Rarity
        {
            get { return CharacterModel.Rarity; }
        }

        public uint Cost
        {
            get { return CharacterModel.Cost; }
        }

        public uint CharacterTypeID
        {
            get { return CharacterModel.CharacterTypeID; }
        }

        public float CharacterTypeMaxMaturityCoefficient
        {
            get { return CharacterModel.CharacterTypeMaxMaturityCoefficient; }
        }

        public uint CharacterTypeMaturityMax
        {
            get { return CharacterModel.CharacterTypeMaturityMax; }
        }

        public uint EnhancementMaturity
        {
            get { return CharacterModel.EnhancementMaturity; }
        }

        public uint EnhancementExpBase
        {
            get { return CharacterModel.EnhancementExpBase; }
        }

        public uint EnhancementLevelMin
        {
            get { return CharacterModel.EnhancementLevelMin; }
        }

        public uint EnhancementLevelMax
        {
            get { return CharacterModel.EnhancementLevelMax; }
        }

        public uint EnhancementActiveSkillLevelMin
        {
            get { return CharacterModel.EnhancementActiveSkillLevelMin; }
        }

        public uint EnhancementActiveSkillLevelMax
        {
            get { return CharacterModel.EnhancementActiveSkillLevelMax; }
        }

        public uint SellPriceMin
        {
            get { return CharacterModel.SellPriceMin; }
        }

        public uint SellPriceMax
        {
            get { return CharacterModel.SellPriceMax; }
        }

        public uint JobID
        {
            get { return CharacterModel.JobID; }
        }

        public string MessageNew
        {
            get { return CharacterModel.MessageNew; }
        }

        public string MessageEvolution
        {
            get { return CharacterModel.MessageEvolution; }
        }

        public string ClanName
        {
            get { return CharacterModel.ClanName; }
        }

        public string BattlePassiveSkillName
        {
            get { return CharacterModel.BattlePassiveSkillName; }
        }

        public string BattlePassiveSkillDescription
        {
            get { return CharacterModel.BattlePassiveSkillDescription; }
        }

        public string BattlePassiveSkillSummary
        {
            get { return CharacterModel.BattlePassiveSkillSummary; }
        }

        public string BattleActiveSkillName
        {
            get { return CharacterModel.BattleActiveSkillName; }
        }


        public string BattleSuperSkillName
        {
            get { return CharacterModel.BattleSuperSkillName; }
        }

        public uint BattleSkillGaugeMax
        {
            get { return CharacterModel.BattleSkillGaugeMax; }
        }

        public uint LuckMin
        {
            get { return CharacterModel.LuckMin; }
        }

        public uint LuckMax
        {
            get { return CharacterModel.LuckMax; }
        }

        public bool CanMature
        {
            get { return CharacterModel.CanMature; }
        }

        public CharacterAttributeModel Attribute
        {
            get { return CharacterModel.Attribute; }
        }

        public CurveBase EnhancementCurve
        {
            get { return CharacterModel.EnhancementCurve; }
        }

        public CharacterLevelModel CharacterLevelModel
        {
            get { return CharacterModel.CharacterLevelModel; }
        }

        public Clan.ClanModel ClanModel
        {
            get { return CharacterModel.ClanModel; }
        }

        /// <summary>
        /// Fixed at construction from the master innate traits plus the traits in the inherited
        /// slots.
        /// </summary>
        public TraitModel TraitModel { get; private set; }

        /// <summary>
        /// Fixed at construction; matured type effects are already applied to it.
        /// </summary>
        public IResistance ResistanceModel { get; private set; }

        public BattleActiveSkillModel BattleActiveSkill
        {
            get { return CharacterModel.BattleActiveSkill; }
        }


        public BattleActiveSkillModel BattleSuperSkill
        {
            get { return CharacterModel.BattleSuperSkill; }
        }

        /// <summary>
        /// Ranks the effective Attack, which includes matured type effects, rather than the plain
        /// master value at a level.
        /// </summary>
        public CharacterParameterRankModel RankOfAttack
        {
            get { return CharacterModel.EnrankValue(Attack); }
        }

        public CharacterParameterRankModel RankOfDefense
        {
            get { return CharacterModel.EnrankValue(Defense); }
        }

        public CharacterParameterRankModel RankOfWisdom
        {
            get { return CharacterModel.EnrankValue(Wisdom); }
        }

        public CharacterLineageModel LineageModel
        {
            get { return CharacterModel.LineageModel; }
        }

        public CharacterTypeModel CharacterTypeModel
        {
            get { return CharacterModel.CharacterTypeModel; }
        }

        public uint GetAtkOfLevel(uint level)
        {
            return CharacterModel.GetAtkOfLevel(level);
        }

        public uint GetDefenseOfLevel(uint level)
        {
            return CharacterModel.GetDefenseOfLevel(level);
        }

        public uint GetWisdomOfLevel(uint level)
        {
            return CharacterModel.GetWisdomOfLevel(level);
        }

        public uint GetLifeOfLevel(uint level)
        {
            return CharacterModel.GetLifeOfLevel(level);
        }

        public uint GetLevelOfExp(uint exp)
        {
            return CharacterModel.GetLevelOfExp(exp);
        }

        public uint GetRequiredExpOfLevel(uint level)
        {
            return CharacterModel.GetRequiredExpOfLevel(level);
        }

        public uint GetRequiredExpDiffOfLevel(uint level)
        {
            return CharacterModel.GetRequiredExpDiffOfLevel(level);
        }

        public CharacterParameterRankModel EnrankValue(uint value)
        {
            return CharacterModel.EnrankValue(value);
        }

        public bool IsAttribute(CharacterAttributeModel.Types type)
        {
            return CharacterModel.IsAttribute(type);
        }

        public uint GetLuckLifeBonusOfLuck(uint luck)
        {
            return CharacterModel.GetLuckLifeBonusOfLuck(luck);
        }

        public bool IsOnSameLineage(ICharacter character)
        {
            return CharacterModel.IsOnSameLineage(character);
        }

        #endregion

        #region Classで実装されているILeveledCharacterModelインタフェース

        /// <summary>
        /// 存在しないバトルキャラクターのIDなので使用不可。
        /// </summary>
        public uint InstanceID
        {
            // Always throws, because this model has no battle instance.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        ///     イベントバトルではアクティブスキルなしなので使用不可。
        /// </summary>
        public uint ActiveSkillLevel
        {
            // Always 0, so IsActiveSkillAtMaxLevel is true only when the master maximum is also 0.
            get { return 0; }
        }

        public uint Attack
        {
            get
            {
                // Computes when the sentinel is still present or the master model cache was
                // cleared. Reading CharacterModel below rebuilds that cache, so the next read
                // returns the stored value.
                if (__attack == UInt32.MaxValue || __characterModel == null)
                {
                    // Stat at the derived level plus every matured effect for Attack. For example,
                    // a level-30 base of 1200 with effects of 50 and 30 gives 1280.
                    __attack = CharacterModel.GetAtkOfLevel(CharacterLevel) +
                               GetCharacterTypeEffect(CharacterModel.Properties.Attack);
                }
                return __attack;
            }
        }

        public uint Defense
        {
            get
            {
                if (__defense == UInt32.MaxValue || __characterModel == null)
                {
                    __defense = CharacterModel.GetDefenseOfLevel(CharacterLevel) +
                                GetCharacterTypeEffect(CharacterModel.Properties.Defence);
                }
                return __defense;
            }
        }

        public uint Wisdom
        {
            get
            {
                if (__wisdom == UInt32.MaxValue || __characterModel == null)
                {
                    __wisdom = CharacterModel.GetWisdomOfLevel(CharacterLevel) +
                               GetCharacterTypeEffect(CharacterModel.Properties.Wisdom);
                }
                return __wisdom;
            }
        }

        public uint Life
        {
            get
            {
                if (__life == UInt32.MaxValue || __characterModel == null)
                {
                    // Life adds three parts: the base at the derived level,
                    // GetLuckLifeBonusOfLuck(Luck), and the matured Life effects.
                    __life = CharacterModel.GetLifeOfLevel(CharacterLevel) +
                             LuckLifeBonus +
                             GetCharacterTypeEffect(CharacterModel.Properties.Life);
                }
                return __life;
            }
        }

        public uint CharacterLevel
        {
            get
            {
                if (__characterLevel == UInt32.MaxValue || __characterModel == null)
                {
                    // The level is not stored: it is looked up from total exp on the master curve,
                    // and every level-based member depends on it.
                    __characterLevel = CharacterModel.GetLevelOfExp(CharacterExp);
                }
                return __characterLevel;
            }
        }

        public uint CharacterMaxLevel
        {
            get
            {
                if (__characterMaxLevel == UInt32.MaxValue || __characterModel == null)
                {
                    // The cap grows with limit break. For example, a master maximum of 80 with a
                    // limit break of 5 gives 85.
                    __characterMaxLevel = CharacterModel.EnhancementLevelMax + CharacterLimitBreakLevel;
                }
                return __characterMaxLevel;
            }
        }

        public uint ActiveSkillMaxLevel
        {
            // Returns the maximum skill level from the master data.
            get { return CharacterModel.EnhancementActiveSkillLevelMax; }
        }

        public uint CharacterExp { get; private set; }

        public uint CharacterExpOfCurrentLevel
        {
            // Exp gained inside the current level. For example, 1500 total with 1200 required to
            // reach the current level gives 300. The subtraction is unsigned, so CharacterExp must
            // not be below that requirement.
            get { return CharacterExp - CharacterModel.GetRequiredExpOfLevel(CharacterLevel); }
        }

        public bool IsCharacterAtMaxLevel
        {
            // Compares against the cap extended by limit break, unlike
            // IsCharacterAtEnhancementLevelMax.
            get { return CharacterLevel == CharacterMaxLevel; }
        }

        public bool IsCharacterAtEnhancementLevelMax
        {
            // Uses only the master cap, without limit break. With a limit break it can be true
            // while IsCharacterAtMaxLevel is false, e.g. level 80 out of 85.
            get { return CharacterLevel >= EnhancementLevelMax; }
        }

        public bool IsActiveSkillAtMaxLevel
        {
            // Since ActiveSkillLevel is fixed at 0, this depends only on the master maximum.
            get { return ActiveSkillLevel == ActiveSkillMaxLevel; }
        }

        public uint RequiredCharacterExpOfCurrentLevel
        {
            get
            {
                // At the cap there is no next level, so 0 is returned instead of looking up level
                // max+1.
                if (CharacterLevel == CharacterMaxLevel)
                {
                    return 0;
                }
                // Total exp needed to reach the next level, not the amount still missing.
                return CharacterModel.GetRequiredExpOfLevel(CharacterLevel + 1);
            }
        }

        public uint RequiredCharacterExpDiffOfCurrentLevel
        {
            get
            {
                if (CharacterLevel == CharacterMaxLevel)
                {
                    return 0;
                }
                // Passes the current level, while the total-exp property above passes the next
                // level.
                return CharacterModel.GetRequiredExpDiffOfLevel(CharacterLevel);
            }
        }

        public uint RequiredCharacterExpOfMaxLevel
        {
            // Total exp for the cap extended by limit break.
            get { return CharacterModel.GetRequiredExpOfLevel(CharacterMaxLevel); }
        }

        public uint Luck
        {
            get { return __luck; }
            // Luck is read-only on this model, so assigning to it throws.
            set { throw new NotSupportedException(); }
        }

        public IInheritedTraitSlot[] InheritedTraitSlots
        {
            get { return inheritedTraitSlots; }
        }

        public uint LuckLifeBonus
        {
            // Used by Life, so luck changes the stored Life value.
            get { return GetLuckLifeBonusOfLuck(Luck); }
        }

        public bool IsCharacterOnMaturePhase
        {
            // Maturing applies only when the master character allows it and the level has reached
            // the master cap, not counting limit break.
            get { return CharacterModel.CanMature && IsCharacterAtEnhancementLevelMax; }
        }

        public uint CurrentCharacterTypeID
        {
            get
            {
                // ID が無効であれば CharacterTypeID を返す
                if (!CharacterTypeModel.IsCharacterTypeIDValid(__currentCharacterTypeID))
                {
                    return CharacterTypeID;
                }
                return __currentCharacterTypeID;
            }
        }

        public uint CurrentCharacterTypeMaturityMax
        {
            // Scales the current type's maximum by the master coefficient and rounds with
            // Math.Round's default ties-to-even. For example, 101 × 0.5 = 50.5 becomes 50.
            get { return (uint) Math.Round(CurrentCharacterTypeModel.MaturityMax * CharacterTypeMaxMaturityCoefficient); }
        }

        public uint CharacterTypeMaturity
        {
            // No partial maturity is kept: a matured current type reports the full maximum, and
            // any other type reports 0.
            get { return MaturedCharacterTypeIDs.Contains(CurrentCharacterTypeID) ? CurrentCharacterTypeMaturityMax : 0; }
        }

        public IList<uint> MaturedCharacterTypeIDs
        {
            get { return __maturedCharacterTypeIDs; }
        }

        public IList<CharacterTypeModel.MaturedEffectModel> MaturedCharacterTypeEffects
        {
            get { return __maturedCharacterTypeEffects; }
        }

        public bool IsCharacterTypeMatured
        {
            // True when the resolved current type ID, after falling back to the master base type,
            // is in the matured list.
            get { return MaturedCharacterTypeIDs.Contains(CurrentCharacterTypeID); }
        }

        public CharacterTypeModel CurrentCharacterTypeModel { get; private set; }

        /// <summary>
        /// This and the other Add methods always throw, because growth is not supported on this
        /// model.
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
        /// Sums all matured effect values for one property, so several effects for the same
        /// property add up. Returns 0 when none match. The effects list must not be null, or the
        /// foreach throws.
        /// </summary>
        public uint GetCharacterTypeEffect(CharacterModel.Properties property)
        {
            uint ret = 0;

            foreach (var effect in MaturedCharacterTypeEffects)
            {
                if (effect.ParameterType == property)
                {
                    ret += effect.Value;
                }
            }

            return ret;
        }

        /// <summary>
        /// 特性ID=>スロットレベルへのマッピングを行う辞書を取得します
        /// </summary>
        public IDictionary<uint, uint> GetInheritedTraits()
        {
            // Returns the dictionary given to the constructor itself, not a copy. Changing it does
            // not change the slots built from it.
            return inheritedTraits;
        }

        /// <summary>
        /// 指定したIDの特性スロットを取得します
        /// </summary>
        public IInheritedTraitSlot GetInheritedTraitSlotByID(uint id)
        {
            // Linear search that returns the first slot with a matching SlotID, or null when none
            // matches.
            foreach (var slot in InheritedTraitSlots)
            {
                if (slot.SlotID == id)
                {
                    return slot;
                }
            }
            return null;
        }

        #endregion

        #region Classで実装されているIFriendModelインタフェース

        /// <summary>
        ///     キャラクターの限界突破レベル
        /// </summary>
        public uint CharacterLimitBreakLevel { get; private set; }

        public uint OwnerPlayerID { get; private set; }

        public string OwnerName { get; private set; }

        public bool IsOwnerFriend { get; private set; }

        public uint Rank { get; private set; }

        public long LastPlayTime { get; private set; }

        /// <summary>
        /// 互換性維持しつつCharacterIDとLimitBreakLevelだけで
        /// キャラクターデータを再現するためのもの
        /// </summary>
        public CharacterModel CharacterModel
        {
            // Builds the master model for CharacterID on first access and again after the ID
            // setter clears it. Every pass-through member and stat calculation goes through here.
            get
            {
                if (__characterModel == null)
                {
                    var builder = new CharacterBuilder();
                    __characterModel = builder.BuildByCharacterID(CharacterID);
                }
                return __characterModel;
            }
        }

        /// <summary>
        /// Gives the same value as RankOfAttack, and likewise for the Defence and Wisdom ranks
        /// below.
        /// </summary>
        public CharacterParameterRankModel AttackRank
        {
            get { return CharacterModel.EnrankValue(Attack); }
        }

        public CharacterParameterRankModel DefenceRank
        {
            get { return CharacterModel.EnrankValue(Defense); }
        }

        public CharacterParameterRankModel WisdomRank
        {
            get { return CharacterModel.EnrankValue(Wisdom); }
        }

        #endregion

        /// <summary>
        /// Reading every listed property here also builds the master model and fills all stat
        /// caches.
        /// </summary>
        public override string ToString()
        {
            //入っている情報が多いのと One line string の方が見やすいので string.Format を使っています
            return
                string.Format(
                    "[FriendCharacterModel: OwnerPlayerID={0}, OwnerName={1}, IsOwnerFriend={2}, Rank={3}, LastPlayTime={4}, CharacterID={5}, CharacterExp={6}, Luck={7}, Name={8}, Kana={9}, Rarity={10}, Cost={11}, AttributeID={12}, BelongingTo={13}, JobID={14}, Attack={15}, Defense={16}, Wisdom={17}, Life={18}, CharacterLevel={19}, CharacterMaxLevel={20}, IsCharacterAtMaxLevel={21}, AttackRank={22}, DefenceRank={23}, WisdomRank={24}]",
                    OwnerPlayerID, OwnerName, IsOwnerFriend, Rank, LastPlayTime, CharacterID, CharacterExp, Luck,
                    Name, Kana, Rarity, Cost, AttributeID, BelongingTo, JobID, Attack, Defense, Wisdom, Life,
                    CharacterLevel, CharacterMaxLevel, IsCharacterAtMaxLevel, AttackRank, DefenceRank, WisdomRank);
        }
    }
}
