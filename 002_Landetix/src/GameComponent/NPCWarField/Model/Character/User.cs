/*
 * Adapts a player-owned deck character to the shared character interface for a war field. Identity
 * fields come from the character master row, slot and unit come from the deck entry, and growth
 * values such as level, experience, stats, traits and resistance come from the user character
 * model. Life, attack, defense and wisdom each add a city bonus: the city power-up percentage for
 * the character's attribute times the base value, rounded down. Effective values then pass through
 * the character type effect model, and ranks grade the effective values. CharacterFactory builds
 * the inputs and calls Initialize, and PostInitialize sets the starting life.
 */
using System.Collections.Generic;
using Landetix.Model.Character.Trait;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Character;
using UnityEngine;
using Landetix.Model.City;

namespace Landetix.GameComponent.NPCWarField.Model.Character
{
    public class User : CharacterBase
    {
        /// <summary>
        /// Set from the same user character model in Initialize, so these three fields describe one
        /// character.
        /// </summary>
        private CharacterMasterEntry characterMaster;
        private CharacterModel characterModel;
        private UserCharacterModel userCharacterModel;

        private UserDeckCharacterDataEntry userDeckCharacter;

        /// <summary>
        /// Null when the character's attribute has no city bonus; every city change is then 0.
        /// </summary>
        private CityModel.PowerUpParams? cityPowerUpParams;

        public override uint ID
        {
            // The owned instance ID, which differs from CharacterID, the master ID shared by every
            // copy of the character.
            get { return this.userCharacterModel.InstanceID; }
        }

        public override uint CharacterID
        {
            get{ return characterMaster.ID; }
        }

        public override string Name
        {
            get { return this.characterMaster.Name; }
        }

        public override byte UnitID
        {
            get { return userDeckCharacter.UnitID; }
        }

        public override byte SlotID
        {
            get { return userDeckCharacter.SlotID; }
        }

        public override uint AttributeID
        {
            get { return characterMaster.AttributeID; }
        }

        public override uint BelongingTo
        {
            get { return characterMaster.BelongingTo; }
        }

        public override Landetix.Model.Clan.ClanModel Clan
        {
            get { return characterModel.ClanModel; }
        }

        public override uint Rarity
        {
            get { return characterMaster.Rarity; }
        }

        public override uint CharacterTypeID
        {
            get { return characterMaster.CharacterTypeID; }
        }

        public override uint Lv
        {
            get{ return userCharacterModel.CharacterLevel; }
        }

        public override uint MaxLv
        {
            get{ return userCharacterModel.CharacterMaxLevel; }
        }

        public override int ExpForCurrentLv
        {
            // Casts the model's experience to int for the shared interface, where enemies report
            // -1.
            get { return (int)userCharacterModel.CharacterExpOfCurrentLevel; }
        }

        public override int MaxExpForCurrentLv
        {
            get { return (int)userCharacterModel.RequiredCharacterExpDiffOfCurrentLevel; }
        }

        public override uint EffectiveLife
        {
            get 
            {
                return CharacterTypeEffectApplicationModel.ApplyParameterEffect(this.Life, Landetix.Model.Character.CharacterModel.Properties.Life);
            }
        }

        private uint Life
        {
            get
            {
                // Base life plus the floored city bonus. For example, life 1000 with a city HP
                // value of 15 gives 1000 + floor(150.0) = 1150.
                return (uint)(userCharacterModel.Life + GetAmountOfMaxLifeChange());
            }
        }

        public override uint EffectiveAtk
        {
            get
            {
                return CharacterTypeEffectApplicationModel.ApplyParameterEffect(this.Atk, Landetix.Model.Character.CharacterModel.Properties.Attack);
            }
        }

        public override uint EffectiveDef
        {
            get
            {
                return CharacterTypeEffectApplicationModel.ApplyParameterEffect(this.Def, Landetix.Model.Character.CharacterModel.Properties.Defence);
            }
        }

        public override uint EffectiveWis
        {
            get
            {
                return CharacterTypeEffectApplicationModel.ApplyParameterEffect(this.Wis, Landetix.Model.Character.CharacterModel.Properties.Wisdom);
            }
        }

        public override uint Atk
        {
            // Base attack plus the floored city bonus. For example, 333 with a city Atk value of
            // 10 gives 333 + floor(33.3) = 366.
            get { return (uint)(BaseAtk + GetAmountOfAtkChange()); }
        }

        private uint BaseAtk
        {
            get
            {
                return userCharacterModel.Attack;
            }
        }

        public override uint Def
        {
            get { return (uint)(BaseDef + GetAmountOfDefChange()); }
        }

        private uint BaseDef
        {
            get
            {
                return userCharacterModel.Defense;
            }
        }

        public override uint Wis
        {
            get { return (uint)(BaseWis + GetAmountOfWisChange()); }
        }

        private uint BaseWis
        {
            get
            {
                return userCharacterModel.Wisdom;
            }
        }

        /// <summary>
        /// Ranks use the effective value, which includes both the city bonus and the type effect.
        /// </summary>
        public override CharacterParameterRankModel AtkRank
        {
            get { return characterModel.EnrankValue(this.EffectiveAtk); }
        }

        public override CharacterParameterRankModel DefRank
        {
            get { return characterModel.EnrankValue(this.EffectiveDef); }
        }

        public override CharacterParameterRankModel WisRank
        {
            get { return characterModel.EnrankValue(this.EffectiveWis); }
        }

        public override uint BattleAIID
        {
            // User characters return uint.MaxValue in place of a battle AI ID.
            get { return uint.MaxValue; }
        }

        public override uint JobID
        {
            get { return characterMaster.JobID; }
        }

        public override uint MaxBtlSklGauge
        {
            get { return characterMaster.BattleSkillGaugeMax; }
        }

        public override TraitModel Trait
        {
            get { return userCharacterModel.TraitModel; }
        }

        public override Landetix.Model.Character.Trait.IResistance Resistance
        {
            get { return userCharacterModel.ResistanceModel; }
        }

        public override List<AbnormalStateID> AbnormalStateAttacks
        {
            // Users return null rather than an empty list.
            get { return null; }
        }

        public override uint Luck
        {
            get { return userCharacterModel.Luck; }
        }

        public override uint CurrentCharacterTypeID
        {
            get { return userCharacterModel.CurrentCharacterTypeID; }
        }

        public override int CurrentCharacterTypeMaturity
        {
            get { return (int)userCharacterModel.CharacterTypeMaturity; }
        }

        /// <summary>
        /// Order matters here: characterModel is stored before characterMaster is read from it. No
        /// stats are computed here; the property getters derive them on demand.
        /// </summary>
        public void Initialize(UserDeckCharacterDataEntry userDeckCharacter, UserCharacterModel userCharacterModel, CityModel.PowerUpParams? cityPowerUpParams)
        {
            Initialize();

            this.characterModel = userCharacterModel.CharacterModel;
            this.characterMaster = characterModel.CharacterMaster;
            this.userDeckCharacter = userDeckCharacter;
            this.userCharacterModel = userCharacterModel;
            this.cityPowerUpParams = cityPowerUpParams;
        }

        /// <summary>
        /// MaxLife gets the city-adjusted life before type effects, while CurrentLife and LastLife
        /// start at the type-adjusted EffectiveLife.
        /// </summary>
        public override void PostInitialize(IWarField warField, IPlayer player, IDeck deck, IUnit unit)
        {
            base.PostInitialize(warField, player, deck, unit);
            this.MaxLife = Life;
            this.CurrentLife = EffectiveLife;
            this.LastLife = CurrentLife;
        }

        /// <summary>
        /// Floors the city life bonus to a whole number; for example, 149.9 becomes 149.
        /// </summary>
        private int GetAmountOfMaxLifeChange()
        {
            float rate = GetAmountOfMaxLifeChangeDeriveFromCity();
            return UnityEngine.Mathf.FloorToInt(rate);
        }

        private int GetAmountOfAtkChange()
        {
            float change = GetAmountOfAtkChangeDeriveFromCity();
            return UnityEngine.Mathf.FloorToInt(change);
        }

        private int GetAmountOfDefChange()
        {
            float change = GetAmountOfDefChangeDeriveFromCity();
            return UnityEngine.Mathf.FloorToInt(change);
        }

        private int GetAmountOfWisChange()
        {
            float change = GetAmountOfWisChangeDeriveFromCity();
            return UnityEngine.Mathf.FloorToInt(change);
        }

        private float GetAmountOfMaxLifeChangeDeriveFromCity()
        {
            // The city HP value is a percentage, so 15 becomes a rate of 0.15. The bonus is
            // computed from the model's base life, not from an already boosted value.
            float rate = (cityPowerUpParams == null) ? 0 : cityPowerUpParams.Value.HP * 0.01f;
            float change = GetAmountOfParamChangeDeriveFromCity(userCharacterModel.Life, rate);
            return change;
        }

        private float GetAmountOfAtkChangeDeriveFromCity()
        {
            float rate = (cityPowerUpParams == null) ? 0 : cityPowerUpParams.Value.Atk * 0.01f;
            float change = GetAmountOfParamChangeDeriveFromCity(BaseAtk, rate);
            return change;
        }

        private float GetAmountOfDefChangeDeriveFromCity()
        {
            float rate = (cityPowerUpParams == null) ? 0 : cityPowerUpParams.Value.Def * 0.01f;
            float change = GetAmountOfParamChangeDeriveFromCity(BaseDef, rate);
            return change;
        }

        private float GetAmountOfWisChangeDeriveFromCity()
        {
            // Wisdom takes its bonus from the city params' Int field.
            float rate = (cityPowerUpParams == null) ? 0 : cityPowerUpParams.Value.Int * 0.01f;
            float change = GetAmountOfParamChangeDeriveFromCity(BaseWis, rate);
            return change;
        }

        /// <summary>
        /// The change is baseValue times rate, so a zero base or a zero rate gives no bonus.
        /// </summary>
        private float GetAmountOfParamChangeDeriveFromCity(uint baseValue, float rate)
        {
            float change = baseValue * rate;
            return change;
        }
    }
}
