/*
 * Adapts a battle character to ICharacterStatusViewModel so the shared status display can show it
 * during battle. Most values are read live from the IBattleChara on every access. The trait and
 * resistance lists are built once in the constructor, and the same lists are returned after that.
 * Members with no meaning in battle, such as former stats, added values and the unit ID, return
 * null, 0 or false, and the character-type view is fixed to Simple. Signed values are converted to
 * uint, and negative maturity and experience values are clamped to 0.
 */
namespace Landetix.Model.Battle
{
    using System;
    using System.Collections.Generic;
    using Landetix.Model.Character;
    using Landetix.Model.Character.CharacterType;
    using Landetix.Model.Character.Trait;

    /// <summary>
    /// 戦闘中に簡易詳細を見る際の
    /// Model/ViewModel
    /// </summary>
    public class BattleSimpleCharaDetailViewModel : ICharacterStatusViewModel
    {
        /// <summary>
        /// Set once by the constructor and never null after it. Every live property reads through
        /// it.
        /// </summary>
        private IBattleChara battleChara;

        #region ICharacterStatusViewModel properties

        public uint? FormerLife
        {
            get
            {
                // Always null, as are the other Former values: this view has no earlier stats to
                // compare against.
                return null;
            }
        }

        public uint? FormerAttack
        {
            get
            {
                return null;
            }
        }

        public uint? FormerWisdom
        {
            get
            {
                return null;
            }
        }

        public uint? FormerDefense
        {
            get
            {
                return null;
            }
        }

        public uint? FormerLuck
        {
            get
            {
                return null;
            }
        }

        public byte? UnitID
        {
            get
            {
                // Always null; no unit is tied to this view.
                return null;
            }
        }

        public uint CharacterID
        {
            get
            {
                // The id and attribute are cast straight to uint without any range check.
                return (uint) this.battleChara.GetCharaId();
            }
        }

        public uint CharacterAttributeID
        {
            get
            {
                return (uint) this.battleChara.GetAttribute();
            }
        }

        public uint CharacterBelongingTo
        {
            get
            {
                return this.battleChara.GetBelongingTo();
            }
        }

        public uint CharacterRarity
        {
            get
            {
                return this.battleChara.Rarity;
            }
        }

        public string CharacterName
        {
            get
            {
                return this.battleChara.GetName();
            }
        }

        public string CharacterNickname
        {
            get
            {
                return this.battleChara.NickName;
            }
        }

        public uint CharacterCurrentLevel
        {
            get
            {
                // maxLvに到達したキャラは
                // currentLvの表示を制御したい
                if (this.battleChara.IsValidSpecialFeature(SpecialFeatureType.LevelMax))
                {
                    // A character with the LevelMax special feature reports its max level as its
                    // current level. For example, current 40 with max 50 shows as 50.
                    return this.CharacterMaxLevel;
                }

                return this.battleChara.CurrentLv;
            }
        }

        public uint CharacterMaxLevel
        {
            get
            {
                return this.battleChara.MaxLv;
            }
        }

        public uint CharacterTypeMaturityMax
        {
            get
            {
                if (this.battleChara.CurrentCharacterTypeMaxMaturity < 0)
                {
                    // A negative maximum is clamped to 0 instead of being cast, for the same
                    // reason given for CharacterTypeMaturity.
                    return 0;
                }

                return (uint)this.battleChara.CurrentCharacterTypeMaxMaturity;
            }
        }

        public uint CharacterTypeMaturity
        {
            get
            {
                if (this.battleChara.CurrentCharacterTypeMaturity < 0)
                {
                    return 0; // uintだからただのキャストだと-1が大きい値になる・計算もおかしくなる
                }

                return (uint)this.battleChara.CurrentCharacterTypeMaturity;
            }
        }

        public bool IsCharacterOnMaturePhase
        {
            get
            {
                return this.battleChara.IsCharacterOnMaturePhase;
            }
        }

        public uint CharacterLife
        {
            get
            {
                return (uint)this.battleChara.GetHp();
            }
        }

        public uint CharacterAttack
        {
            get
            {
                // Both arguments are passed as null. The attack rank below is derived from this
                // value, so it changes along with it.
                return (uint)this.battleChara.GetAtk(null, null);
            }
        }

        public uint CharacterWisdom
        {
            get
            {
                return (uint)this.battleChara.GetWis(null, null);
            }
        }

        public uint CharacterDefense
        {
            get
            {
                return (uint)this.battleChara.GetDef(null, null);
            }
        }

        public uint CharacterMaxLuck
        {
            get
            {
                // Every read logs an error and then returns the same value as CharacterLuck.
                global::Debug.LogError("unexpected call to BattleSimpleCharaDetailViewModel.CharacterMaxLuck ");
                return (uint)this.battleChara.GetLuck();
            }
        }

        public uint CharacterLuck
        {
            get
            {
                return (uint)this.battleChara.GetLuck();
            }
        }

        public CharacterTypeModel CharacterTypeModel
        {
            get
            {
                return this.battleChara.CharacterType;
            }
        }

        /// <summary>
        /// One strategy instance per view model, shared by the three rank properties.
        /// </summary>
        private CharacterParameterRankStrategy paramRankStrategy = new CharacterParameterRankStrategy();

        public uint CharacterAttackRankID
        {
            get
            {
                // The rank is recomputed from the live attack value on every read, and likewise
                // for defense and wisdom.
                return paramRankStrategy.EnrankValue(this.CharacterAttack).ID;
            }
        }

        public uint CharacterDefenseRankID
        {
            get
            {
                return paramRankStrategy.EnrankValue(this.CharacterDefense).ID;
            }
        }

        public uint CharacterWisdomRankID
        {
            get
            {
                return paramRankStrategy.EnrankValue(this.CharacterWisdom).ID;
            }
        }

        public uint CharacterExpDiffForCurrentLevel
        {
            get
            {
                // Negative experience values read as 0. Both experience properties apply the same
                // clamp.
                if( this.battleChara.MaxExpForCurrentLv < 0 )
                {
                    return 0; // uintだからただのキャストだと-1が大きい値になる・計算もおかしくなる
                }

                return (uint)this.battleChara.MaxExpForCurrentLv;
            }
        }

        public uint CharacterExpForCurrentLevel
        {
            get
            {
                if( this.battleChara.ExpForCurrentLv < 0 )
                {
                    return 0; // uintだからただのキャストだと-1が大きい値になる・計算もおかしくなる
                }
                return (uint)this.battleChara.ExpForCurrentLv;
            }
        }


        public string BattleSkillName
        {
            get
            {
                // A character without an active skill gives an empty name, so GetActiveSkillIF is
                // only reached when a skill exists.
                if (!this.battleChara.HasActiveSkill())
                {
                    return string.Empty;
                }

                // Reads the normal skill parameter, whereas BattleSimpleCharaDetailRoot shows the
                // current one.
                return this.battleChara.GetActiveSkillIF().NormalSkillParam.Name;
            }
        }
        
        private IList<ITraitViewModel> _innateTraitViewModels;
        /// <summary>
        /// Built once in the constructor, so the list does not follow later changes to the
        /// character's traits.
        /// </summary>
        public IList<ITraitViewModel> InnateTraitViewModels
        {
            get { return this._innateTraitViewModels; }
        }

        private IList<ITraitViewModel> _inheritedTraitViewModels;
        public IList<ITraitViewModel> InheritedTraitViewModels
        {
            get { return this._inheritedTraitViewModels; }
        }

        private List<IResistanceViewModel> _resistanceViewModels;
        /// <summary>
        /// Exposed as IList but stored as the List returned by ResistanceViewModelBuilder.
        /// </summary>
        public IList<IResistanceViewModel> ResistanceViewModels
        {
            get { return this._resistanceViewModels; }
        }

        public uint ExpAdded
        {
            get
            {
                // Fixed at 0, as are MaturityAdded and MaxLevelAdded: this view shows no gains.
                return 0;
            }
        }

        public uint MaturityAdded
        {
            get
            {
                return 0;
            }
        }

        public uint MaxLevelAdded
        {
            get
            {
                return 0;
            }
        }

        public bool IsInheritedTraitSlotOpened
        {
            get
            {
                // Always false, so the inherited trait slot is reported as closed.
                return false;
            }
        }

        public BaseCharacterCharacterTypeViewType BaseCharacterCharacterTypeViewType
        {
            get
            {
                // Fixed to Simple, the only type for which CharacterTypeTapped is documented as
                // being used.
                return BaseCharacterCharacterTypeViewType.Simple;
            }
        }
        
        /// <summary>
        /// キャラ型View選択時にfire
        /// 戦闘中にる画面ではBaseCharacterCharacterTypeViewTypeでSimple型を選択時にのみ設定
        /// </summary>
        public event Action<ICharacterTypeViewModel> CharacterTypeTapped = characterTypeViewModel => { };

        #endregion

        public BattleSimpleCharaDetailViewModel(IBattleChara battleChara)
        {
            if (battleChara == null)
            {
                // A null character is rejected at once, because the rest of the constructor and
                // every live property dereference it.
                throw new Exception("battleChara is null");
            }
            this.battleChara = battleChara;

            // The trait and resistance lists are snapshots taken here from the character's current
            // models.
            this._innateTraitViewModels = this.BuildInnateTraitsByTraitModel(battleChara.Trait);
            this._inheritedTraitViewModels = this.BuildInheritedTraitsByTraitModel(battleChara.Trait);
            this._resistanceViewModels = ResistanceViewModelBuilder.BuildByResistanceModel(battleChara.Resistance);
        }

        /// <summary>
        /// Empty: taps are ignored, and this class never raises CharacterTypeTapped, which keeps
        /// its empty default handler.
        /// </summary>
        public void OnCharacterTypeTapped(ICharacterTypeViewModel characterTypeViewModel)
        {
        }
        
        private List<ITraitViewModel> BuildInnateTraitsByTraitModel(TraitModel traitModel)
        {
            var viewModels = new List<ITraitViewModel>();

            // 特徴への変換
            var traits = traitModel.InnateTraits;
            // Each trait is wrapped in its own TraitViewModel in the original order. An empty
            // InnateTraits gives an empty list, not null.
            foreach (ITrait trait in traits)
            {
                viewModels.Add(new TraitViewModel(trait));
            }

            return viewModels;
        }
        
        private List<ITraitViewModel> BuildInheritedTraitsByTraitModel(TraitModel traitModel)
        {
            var viewModels = new List<ITraitViewModel>();

            var traits = traitModel.InheritedTraits;
            // The same conversion as BuildInnateTraitsByTraitModel, applied to InheritedTraits.
            foreach (ITrait trait in traits)
            {
                viewModels.Add(new TraitViewModel(trait));
            }
            
            return viewModels;
        }
    }
}
