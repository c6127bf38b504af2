/*
 * Presents a character before and after enhancement for a status screen. It holds the current
 * character plus an optional EnhancedCharacter assigned after construction. Each level, maturity,
 * stat and luck getter that checks EnhancedCharacter shows the enhanced value when one is set and
 * the current value otherwise, while the Former values and several ceilings always read the
 * current character. The Reinforce values are enhanced minus current and are zero unless both
 * characters are set. Trait and resistance lists are fixed at construction, and
 * CharacterTypeTapped is raised through OnCharacterTypeTapped.
 */
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using System;
using System.Collections.Generic;

namespace Landetix.Model.Character
{
    /// <summary>
    /// 強化後の状態表示モデル
    /// </summary>
    public class ReinforcedCharacterStatusViewModel : ICharacterStatusViewModel
    {
        #region - Private  -
        /// <summary>
        /// Current, pre-enhancement character; the UserCharacter property reads and replaces this
        /// same field.
        /// </summary>
        private IUserCharacter userCharacter;
        #endregion

        #region - Public Event -
        /// <summary>
        /// Starts with an empty handler so OnCharacterTypeTapped can raise it with no subscribers
        /// and no null check.
        /// </summary>
        public event Action<ICharacterTypeViewModel> CharacterTypeTapped = delegate { };
        #endregion

        #region - Contractor -
        /// <summary>
        /// Stores the list references as given; EnhancedCharacter and UnitID stay null until a
        /// caller sets them.
        /// </summary>
        public ReinforcedCharacterStatusViewModel(IUserCharacter userCharacter, IList<ITraitViewModel> innateTraitViewModels, IList<ITraitViewModel> inheritedTraitViewModels, IList<IResistanceViewModel> resistanceViewModels, BaseCharacterCharacterTypeViewType characterTypeViewType)
        {
            this.userCharacter = userCharacter;
            this.InnateTraitViewModels = innateTraitViewModels;
            this.InheritedTraitViewModels = inheritedTraitViewModels;
            this.ResistanceViewModels = resistanceViewModels;
            // Kept only for the view to read; no other member of this class uses it.
            this.BaseCharacterCharacterTypeViewType = characterTypeViewType;
        }
        #endregion

        #region - Public prop -
        /// <summary>
        /// 強化後のキャラクター
        /// </summary>
        public ILeveledCharacter EnhancedCharacter { get; set; }

        /// <summary>
        /// 強化前体力値
        /// </summary>
        public uint? FormerLife { get { return (uint?)this.UserCharacter.Life; } }

        /// <summary>
        /// 強化前攻撃力値
        /// </summary>
        public uint? FormerAttack { get { return (uint?)this.UserCharacter.Attack; } }

        /// <summary>
        /// 強化前知力値
        /// </summary>
        public uint? FormerWisdom { get { return (uint?)this.UserCharacter.Wisdom; } }

        /// <summary>
        /// 強化前防御力値
        /// </summary>
        public uint? FormerDefense { get { return (uint?)this.UserCharacter.Defense; } }

        /// <summary>
        /// 強化前運命値
        /// </summary>
        public uint? FormerLuck { get { return (uint?)this.UserCharacter.Luck; } }
        #endregion

        #region - Public prop from ICharcterBaseViewModel -
        /// <summary>
        /// キャラID
        /// </summary>
        public uint CharacterID { get { return userCharacter.CharacterID; } }

        /// <summary>
        /// 属性ID
        /// </summary>
        public uint CharacterAttributeID { get { return userCharacter.AttributeID; } }

        /// <summary>
        /// 所属
        /// </summary>
        public uint CharacterBelongingTo { get { return userCharacter.BelongingTo; } }

        /// <summary>
        /// レアリティ
        /// </summary>
        public uint CharacterRarity { get { return userCharacter.Rarity; } }

        /// <summary>
        /// チャ名
        /// </summary>
        public string CharacterName { get { return userCharacter.Name; } }

        /// <summary>
        /// チャNN
        /// </summary>
        public string CharacterNickname { get { return userCharacter.Nickname; } }
        /// <summary>
        /// レベル
        /// </summary>
        public uint CharacterCurrentLevel { get { return EnhancedCharacter == null ? this.UserCharacter.CharacterLevel : this.EnhancedCharacter.CharacterLevel; } }

        /// <summary>
        /// 最大Lv
        /// </summary>
        public uint CharacterMaxLevel { get { return EnhancedCharacter == null ? this.UserCharacter.CharacterMaxLevel : this.EnhancedCharacter.CharacterMaxLevel; } }

        /// <summary>
        /// 成長度最大値
        /// </summary>
        public uint CharacterTypeMaturityMax { get { return userCharacter.CurrentCharacterTypeMaturityMax; } }

        /// <summary>
        /// 成長度
        /// </summary>
        public uint CharacterTypeMaturity { get { return this.EnhancedCharacter == null ? this.UserCharacter.CharacterTypeMaturity : this.EnhancedCharacter.CharacterTypeMaturity; } }

        /// <summary>
        /// 成長しピークにあるか
        /// </summary>
        public bool IsCharacterOnMaturePhase { get { return this.userCharacter.IsCharacterOnMaturePhase; } }

        /// <summary>
        /// 体力値
        /// </summary>
        public uint CharacterLife { get { return this.EnhancedCharacter == null ? this.UserCharacter.Life : this.EnhancedCharacter.Life; } }

        /// <summary>
        /// 攻撃力値
        /// </summary>
        public uint CharacterAttack { get { return this.EnhancedCharacter == null ? this.UserCharacter.Attack : this.EnhancedCharacter.Attack; } }

        /// <summary>
        /// 知力値
        /// </summary>
        public uint CharacterWisdom { get { return EnhancedCharacter == null ? this.UserCharacter.Wisdom : this.EnhancedCharacter.Wisdom; } }

        /// <summary>
        /// 防御力値
        /// </summary>
        public uint CharacterDefense { get { return EnhancedCharacter == null ? this.UserCharacter.Defense : this.EnhancedCharacter.Defense; } }

        /// <summary>
        /// 運命最大
        /// </summary>
        public uint CharacterMaxLuck { get { return this.UserCharacter.LuckMax; } }

        /// <summary>
        /// 運命度
        /// </summary>
        public uint CharacterLuck { get { return this.EnhancedCharacter == null ? this.UserCharacter.Luck : this.EnhancedCharacter.Luck; } }

        /// <summary>
        /// 騎乗モデル
        /// </summary>
        public CharacterTypeModel CharacterTypeModel { get { return this.UserCharacter.CurrentCharacterTypeModel; } }

        /// <summary>
        /// 攻撃力ランクID
        /// </summary>
        public uint CharacterAttackRankID { get { return UserCharacter.CharacterModel.EnrankValue(CharacterAttack).ID; } }

        /// <summary>
        /// 防御力ランクID
        /// </summary>
        public uint CharacterDefenseRankID { get { return UserCharacter.CharacterModel.EnrankValue(CharacterDefense).ID; } }

        /// <summary>
        /// 知力ランクID
        /// </summary>
        public uint CharacterWisdomRankID { get { return UserCharacter.CharacterModel.EnrankValue(CharacterWisdom).ID; } }

        /// <summary>
        /// 経験値差分
        /// </summary>
        public uint CharacterExpDiffForCurrentLevel { get { return this.CharacterCurrentLevel == this.CharacterMaxLevel ? 0 : UserCharacter.CharacterModel.GetRequiredExpDiffOfLevel(this.CharacterCurrentLevel); } }


        /// <summary>
        /// 経験値
        /// </summary>
        public uint CharacterExpForCurrentLevel
        {
            // Experience earned inside the current level: total experience minus the total needed
            // to reach that level. For example, 1500 total with 1200 required for the level gives
            // 300.
            get
            {
                // Returns 0 only when both characters are missing; if just UserCharacter is null,
                // the enhanced character is still used.
                if (this.UserCharacter == null && this.EnhancedCharacter == null)
                {
                    return 0;
                }

                // Same preference as the other getters, enhanced when set and current otherwise;
                // the level and the requirement both come from that one character, so the
                // subtraction uses matching figures.
                ILeveledCharacter leveledCharacter = this.EnhancedCharacter == null ? this.UserCharacter : this.EnhancedCharacter;
                // Computed in uint, so the result is meaningful only when the character's
                // experience is at least the requirement for its own level.
                return leveledCharacter.CharacterExp - leveledCharacter.CharacterModel.GetRequiredExpOfLevel(leveledCharacter.CharacterLevel);
            }
        }

        /// <summary>
        /// スキル名
        /// </summary>
        public string BattleSkillName { get { return this.UserCharacter.BattleActiveSkillName; } }

        /// <summary>
        /// 生来の特性のモデルリスト
        /// </summary>
        public IList<ITraitViewModel> InnateTraitViewModels { get; private set; }

        /// <summary>
        /// ロックされていない状態。つまり継承されている特性、付与された特性のモデルリスト
        /// </summary>
        public IList<ITraitViewModel> InheritedTraitViewModels { get; private set; }

        /// <summary>
        /// 対した特性耐性を保持したリスト
        /// </summary>
        public IList<IResistanceViewModel> ResistanceViewModels { get; private set; }

        /// <summary>
        /// 経験値の増分
        /// </summary>
        public uint ExpAdded { get { return this.ReinforceExp; } }

        /// <summary>
        /// 成長度の増分
        /// </summary>
        public uint MaturityAdded { get { return this.ReinforceCharacterTypeMaturity; } }

        /// <summary>
        /// 最大レベルの増分 
        /// </summary>
        public uint MaxLevelAdded { get { return 0; } }

        /// <summary>
        /// 継承特性数が増加したかどうか
        /// </summary>
        public bool IsInheritedTraitSlotOpened { get { return 1 <= this.ReinfoceInheritedTraitSlots; } }
        #endregion

        #region - Public prop  -
        /// <summary>
        /// ユニットID
        /// </summary>
        public byte? UnitID { get; set; }

        /// <summary>
        /// キャラ関係
        /// </summary>
        public IUserCharacter UserCharacter { get { return this.userCharacter; } set { this.userCharacter = value; } }
        /// <summary>
        /// 増加経験値を返す
        /// </summary>
        public uint ReinforceExp { get { return this.UserCharacter != null && this.EnhancedCharacter != null ? this.EnhancedCharacter.CharacterExp - this.UserCharacter.CharacterExp : 0; } }

        /// <summary>
        /// 増加運命度を返す
        /// </summary>
        public uint ReinforceLuck { get { return this.UserCharacter != null && this.EnhancedCharacter != null ? this.EnhancedCharacter.Luck - this.UserCharacter.Luck : 0; } }

        /// <summary>
        /// 増加成長値を返す
        /// </summary>
        public uint ReinforceCharacterTypeMaturity { get { return this.UserCharacter != null && this.EnhancedCharacter != null ? this.EnhancedCharacter.CharacterTypeMaturity - this.UserCharacter.CharacterTypeMaturity : 0; } }

        /// <summary>
        /// 増加継承特性スロット数を返す
        /// </summary>
        public uint ReinfoceInheritedTraitSlots
        { 
            // Difference in opened inherited trait slots. For example, 3 opened after enhancement
            // and 2 before gives 1, which makes IsInheritedTraitSlotOpened true; the result is 0
            // when either character is missing.
            get
            { 
                // As with ReinforceExp and ReinforceLuck, this uint difference is meaningful only
                // when the enhanced count is not below the current one.
                return this.UserCharacter != null && this.EnhancedCharacter != null ? this.GetOpenedInheritedTraitSlotNum(EnhancedCharacter) - this.GetOpenedInheritedTraitSlotNum(this.UserCharacter) : 0; 
            }
        }

        /// <summary>
        /// Set only by the constructor from the builder's argument.
        /// </summary>
        public BaseCharacterCharacterTypeViewType BaseCharacterCharacterTypeViewType { get; private set; }

        #endregion

        #region - Public method -
        /// <summary>
        /// Raises CharacterTypeTapped with the view model the caller passes.
        /// </summary>
        public void OnCharacterTypeTapped(ICharacterTypeViewModel characterTypeViewModel)
        {
            // Invokes the multicast delegate directly, so subscribers run synchronously in
            // subscription order and an exception in one stops the later ones.
            this.CharacterTypeTapped(characterTypeViewModel);
        }
        #endregion

        #region - Private method -
        /// <summary>
        /// Counts the slots whose IsOpened is true on the given character; the parameter name
        /// shadows the field, and either the enhanced or the current character is passed. An empty
        /// slot array gives 0, and the array must not be null.
        /// </summary>
        private uint GetOpenedInheritedTraitSlotNum(ILeveledCharacter userCharacter)
        {
            uint openedInheritedTraitSlotNum = 0;
            foreach (var inheritedTraitSlot in userCharacter.InheritedTraitSlots)
            {
                // Closed slots are skipped, so the count reflects unlocked slots rather than the
                // array length.
                if (inheritedTraitSlot.IsOpened)
                {
                    openedInheritedTraitSlotNum += 1;
                }
            }

            return openedInheritedTraitSlotNum;
        }
        #endregion
    }
}
