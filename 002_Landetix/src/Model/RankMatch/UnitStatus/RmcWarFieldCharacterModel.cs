/*
 * Adapts a rank-match character so war-field code that expects an ICharacter can read its stats.
 * Every stat getter forwards to the wrapped IRmcCharacterModel, while side and unit are fixed at
 * 1. Members that would change state, such as damage, recovery, gauge setting and save loading, do
 * nothing, and members that hand back objects return null, so the adapter serves only as a
 * read-only view. Level experience and job maturity are real only when the wrapped model is a
 * RmcUserCharacterModel; any other model gets a sentinel.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Chain;

using Landetix.Model.Character;
using Landetix.Model.Character.Trait;
using Landetix.Model.Clan;
using Landetix.Model.WarField.Loot;
using ICharacter = Landetix.GameComponent.WarField.Model.ICharacter;

namespace Landetix.Model.RankMatch.UnitStatus
{
    public class RmcWarFieldCharacterModel : ICharacter
    {
        /// <summary>
        /// Set once in the constructor and never replaced. Every getter reads through it, so values
        /// reflect the wrapped model's state at read time.
        /// </summary>
        IRmcCharacterModel rmcCharacterModel;

        public RmcWarFieldCharacterModel(IRmcCharacterModel rmcCharacterModel)
        {
            this.rmcCharacterModel = rmcCharacterModel;
        }


        public uint CharacterID
        {
            get { return rmcCharacterModel.CharacterID; }
        }

        public string Name
        {
            get { return rmcCharacterModel.Name; }
        }

        public uint LastLife
        {
            get { return rmcCharacterModel.LastLife; }
        }

        public uint CurrentLife
        {
            get { return rmcCharacterModel.CurrentLife; }
        }

        /// <summary>
        /// Reports EffectiveLife, the same value as the EffectiveLife property, not a separate base
        /// maximum.
        /// </summary>
        public uint MaxLife
        {
            get { return rmcCharacterModel.EffectiveLife; }
        }

        /// <summary>
        /// Always 1, regardless of which player the character belongs to.
        /// </summary>
        public uint Side
        {
            get { return 1; }
        }

        /// <summary>
        /// Always 1; the adapter carries no unit identity of its own.
        /// </summary>
        public byte UnitID
        {
            get { return 1; }
        }

        public byte SlotID
        {
            get { return rmcCharacterModel.SlotID; }
        }

        public uint AttributeID
        {
            get { return rmcCharacterModel.AttributeID; }
        }

        public uint Rarity
        {
            get { return rmcCharacterModel.Rarity; }
        }

        public uint Lv
        {
            get { return rmcCharacterModel.CharacterLevel; }
        }

        public uint MaxLv
        {
            get { return rmcCharacterModel.CharacterMaxLevel; }
        }

        /// <summary>
        /// uint.MaxValue cast to int gives -1 in the default unchecked context, so non-user
        /// characters report -1 here.
        /// </summary>
        public int ExpForCurrentLv
        {
            get
            {
                //character_levelsテーブルの参照が対戦相手には存在しないので
                //とりあえず特殊値 uint.maxにしておく
                return (int)((rmcCharacterModel is RmcUserCharacterModel)
                    ? rmcCharacterModel.CharacterExpOfCurrentLevel :
                    UInt32.MaxValue);
            }
        }

        /// <summary>
        /// Same rule as ExpForCurrentLv: only user characters give the real required difference;
        /// others get -1 from the uint.MaxValue cast.
        /// </summary>
        public int MaxExpForCurrentLv
        {
            get
            {
                //character_levelsテーブルの参照が対戦相手には存在しないので
                //とりあえず特殊値 uint.maxにしておく
                return (int)((rmcCharacterModel is RmcUserCharacterModel)
                  ? rmcCharacterModel.RequiredCharacterExpDiffOfCurrentLevel :
                  UInt32.MaxValue);
            }
        }

        public uint EffectiveAtk
        {
            get { return rmcCharacterModel.EffectiveAtk; }
        }

        public uint EffectiveDef
        {
            get { return rmcCharacterModel.EffectiveDef; }
        }

        public uint EffectiveWis
        {
            get { return rmcCharacterModel.EffectiveWis; }
        }

        public uint Atk
        {
            get { return rmcCharacterModel.Attack; }
        }

        public uint Def
        {
            get { return rmcCharacterModel.Defense; }
        }

        public uint Wis
        {
            get { return rmcCharacterModel.Wisdom; }
        }

        public CharacterParameterRankModel AtkRank
        {
            get { return rmcCharacterModel.RankOfAttack; }
        }

        public CharacterParameterRankModel DefRank
        {
            get { return rmcCharacterModel.RankOfDefense; }
        }

        public CharacterParameterRankModel WisRank
        {
            get { return rmcCharacterModel.RankOfWisdom; }
        }

        public TraitModel Trait
        {
            get { return rmcCharacterModel.TraitModel; }
        }

        public IResistance Resistance
        {
            get { return rmcCharacterModel.ResistanceModel; }
        }

        public uint BelongingTo
        {
            get { return rmcCharacterModel.BelongingTo; }
        }

        public uint BattleAIID
        {
            get { return rmcCharacterModel.BattleAIID; }
        }

        public ClanModel Clan
        {
            get { return rmcCharacterModel.ClanModel; }
        }

        public uint JobID
        {
            get { return rmcCharacterModel.JobID; }
        }
        /// <summary>
        /// The wrapped gauge value is cast to int.
        /// </summary>
        public int CurrentBtlSklGauge
        {
            get { return (int)rmcCharacterModel.CurrentBattleSkillGauge; }
        }

        public uint MaxBtlSklGauge
        {
            get { return rmcCharacterModel.BattleSkillGaugeMax; }
        }

        public List<AbnormalStateID> AbnormalStateAttacks
        {
            get { return rmcCharacterModel.AbnormalStateAttacks; }
        }

        public uint Luck
        {
            get { return rmcCharacterModel.Luck; }
        }

        public uint CurrentCharacterTypeID
        {
            get { return rmcCharacterModel.CurrentCharacterTypeID; }
        }

        /// <summary>
        /// Non-user characters get the same -1 sentinel from uint.MaxValue.
        /// </summary>
        public int CurrentCharacterTypeMaturity
        {
            get
            {
                //ジョブアップの処理はないため特殊値を返す
                return (int)((rmcCharacterModel is RmcUserCharacterModel) ?
                    rmcCharacterModel.CharacterTypeMaturity : UInt32.MaxValue);
            }
        }
        public uint EffectiveLife { get { return rmcCharacterModel.EffectiveLife; } }

        /// <summary>
        /// Returns null, not an empty list, so callers must check before iterating.
        /// </summary>
        public List<ILootModel> ReservedLoots
        {
            get { return null; }
        }

        public bool IsHelper { get { return false; } }

        /// <summary>
        /// No scene object exists for this adapter.
        /// </summary>
        public GameObject GetGameObject()
        {
            return null;
        }
        /// <summary>
        /// Does nothing, so no war field, player, deck, unit or chain data is ever attached to this
        /// character.
        /// </summary>
        public void PostInitialize(IWarField warField,
            IPlayer player,
            IDeck deck, IUnit unit, WarFieldChainData chainData)
        {
        }
        /// <summary>
        /// Reports success without changing anything.
        /// </summary>
        public bool ResetAsHelperCharacter()
        {
            return true;
        }

        /// <summary>
        /// Ignores the amount; life values come only from the wrapped model.
        /// </summary>
        public void Damage(int amount)
        {
        }

        public void TakeOverToCharacter()
        {
        }

        public void TakeOverFromCharacter(ICharacter originCharacter)
        {
        }

        /// <summary>
        /// Returns 1 whatever amount is passed, and changes no life value.
        /// </summary>
        public int RecoverLife(int amount)
        {
            return 1;
        }

        /// <summary>
        /// Returns true without touching life.
        /// </summary>
        public bool RecoverEmptyLife()
        {
            return true;
        }

        public void SetCurrentBtlSklGauge(int value)
        {
        }

        public void LoadSaveData(Dictionary<string, object> saveData)
        {
        }

        /// <summary>
        /// Returns null, and LoadSaveData ignores its input, so this adapter contributes no save
        /// state.
        /// </summary>
        public Dictionary<string, object> ToSaveData()
        {
            return null;
        }
    }
}
