/*
 * Shared base for computer-controlled war-field characters: nearly every property reads straight
 * through to the EnemyCharacter given at Initialize. Stats that only matter to player characters
 * return fixed values: -1 for experience and maturity, and 0 for the skill gauge maximum and luck.
 * Effective stats apply character-type effects to the raw values, and ranks are derived from the
 * effective ones. Initialize must run before any property is read and before PostInitialize, which
 * seeds the life values.
 */
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.GameComponent.WarField.Model.Unit;
using Landetix.Model.Character;
using Landetix.Model.Character.Trait;
using Landetix.Model.Clan;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Deck;


namespace Landetix.GameComponent.WarField.Model.Character
{

    public abstract class NonUserBase : CharacterBase
    {
        protected EnemyCharacter enemyCharacter;

        public override uint ID => enemyCharacter.ID;

        public override uint CharacterID => enemyCharacter.CharacterID;

        public override string Name => enemyCharacter.Name;

        public uint EnemyUnitID => enemyCharacter.EnemyUnitID;

        public override byte UnitID => enemyCharacter.UnitID;

        public override byte SlotID => enemyCharacter.SlotID;

        public override uint AttributeID => enemyCharacter.AttributeID;

        public override uint BelongingTo => enemyCharacter.BelongingTo;

        public override ClanModel Clan => enemyCharacter.Clan;

        public override uint Rarity => enemyCharacter.Rarity;

        public override uint Lv => enemyCharacter.Lv;

        public override uint MaxLv => enemyCharacter.MaxLv;

        public override int ExpForCurrentLv => -1;

        public override int MaxExpForCurrentLv => -1;

        /// <summary>
        /// Each effective stat passes its raw value and matching property to
        /// CharacterTypeEffectApplicationModel; EffectiveLife starts from MaxLife, while the others
        /// start from Atk, Def and Wis.
        /// </summary>
        public override uint EffectiveLife => CharacterTypeEffectApplicationModel.ApplyParameterEffect(enemyCharacter.MaxLife, CharacterModel.Properties.Life);

        public override uint EffectiveAtk => CharacterTypeEffectApplicationModel.ApplyParameterEffect(Atk, CharacterModel.Properties.Attack);

        public override uint EffectiveDef => CharacterTypeEffectApplicationModel.ApplyParameterEffect(Def, CharacterModel.Properties.Defence);

        public override uint EffectiveWis => CharacterTypeEffectApplicationModel.ApplyParameterEffect(Wis, CharacterModel.Properties.Wisdom);

        public override uint Atk => enemyCharacter.Atk;

        public override uint Def => enemyCharacter.Def;

        public override uint Wis => enemyCharacter.Wis;

        /// <summary>
        /// Ranks are computed from the effective values, so a type effect that changes an effective
        /// stat can also change its rank.
        /// </summary>
        public override CharacterParameterRankModel AtkRank => enemyCharacter.CharacterModel.EnrankValue(EffectiveAtk);

        public override CharacterParameterRankModel DefRank => enemyCharacter.CharacterModel.EnrankValue(EffectiveDef);

        public override CharacterParameterRankModel WisRank => enemyCharacter.CharacterModel.EnrankValue(EffectiveWis);

        public override uint BattleAIID => enemyCharacter.BattleAIID;

        public override uint JobID => enemyCharacter.JobID;

        public override uint MaxBtlSklGauge => 0u;

        public override TraitModel Trait => enemyCharacter.Trait;

        public override IResistance Resistance => enemyCharacter.Resistance;

        public override List<AbnormalStateID> AbnormalStateAttacks => enemyCharacter.AbnomalStateAttacks;

        public override uint Luck => 0u;

        public override uint CurrentCharacterTypeID => enemyCharacter.CharacterTypeID;

        public override int CurrentCharacterTypeMaturity => -1;

        public virtual void Initialize(EnemyCharacter enemyCharacter, List<ILootModel> reservedLoots)
        {
            // The parameterless base Initialize runs before the enemy data is stored.
            Initialize();
            this.enemyCharacter = enemyCharacter;
            // A null loot list becomes an empty one, so later reads of reservedLoots see an empty
            // list rather than null.
            if (reservedLoots == null)
            {
                reservedLoots = new List<ILootModel>();
            }
            this.reservedLoots = reservedLoots;
        }

        public virtual void PostInitialize(IWarField warField, Landetix.GameComponent.WarField.Model.Player.NonUserBase player, Landetix.GameComponent.WarField.Model.Deck.NonUserBase deck, Landetix.GameComponent.WarField.Model.Unit.NonUserBase unit, WarFieldChainData chainData)
        {
            base.PostInitialize(warField, player, deck, unit, chainData);

            // MaxLife holds the raw maximum while CurrentLife starts at the effective value, and
            // LastLife is set equal to CurrentLife.
            MaxLife = enemyCharacter.MaxLife;
            CurrentLife = EffectiveLife;
            LastLife = CurrentLife;
        }
    }
}
