/*
 * Adapts an enemy entry from the war field model to the shared character interface, so battle code
 * can treat enemies like user characters. Nearly every property forwards to the stored
 * EnemyCharacter. Values that enemies lack are fixed: experience and type maturity return -1, and
 * skill gauge maximum and luck return 0. Effective stats pass the raw values through the character
 * type effect model, and the rank properties grade those effective values. Initialize must run
 * before any property is read, and PostInitialize sets the life values once the character sits in
 * a player, deck and unit.
 */
using System.Collections.Generic;
using Landetix.Model.Character.Trait;

namespace Landetix.GameComponent.NPCWarField.Model.Character
{
    public class Enemy : CharacterBase
    {
        /// <summary>
        /// Source of every forwarded value. It is null until Initialize runs, so reading a
        /// forwarding property before then fails.
        /// </summary>
        protected Landetix.Model.WarField.EnemyCharacter enemyCharacter;

        public override uint ID
        {
            get { return enemyCharacter.ID; }
        }

        public override uint CharacterID
        {
            get { return enemyCharacter.CharacterID; }
        }

        public override string Name
        {
            get { return enemyCharacter.Name; }
        }

        public uint EnemyUnitID
        {
            get { return enemyCharacter.EnemyUnitID; }
        }

        public override byte UnitID
        {
            get { return enemyCharacter.UnitID; }
        }

        public override byte SlotID
        {
            get { return enemyCharacter.SlotID; }
        }

        public override uint AttributeID
        {
            get { return enemyCharacter.AttributeID; }
        }

        public override uint BelongingTo
        {
            get { return enemyCharacter.BelongingTo; }
        }

        public override Landetix.Model.Clan.ClanModel Clan
        {
            get { return enemyCharacter.Clan; }
        }

        public override uint Rarity
        {
            get { return enemyCharacter.Rarity; }
        }

        public override uint CharacterTypeID
        {
            get { return enemyCharacter.CharacterTypeID; }
        }

        public override uint Lv
        {
            get { return enemyCharacter.Lv; }
        }

        public override uint MaxLv
        {
            get { return enemyCharacter.MaxLv; }
        }

        /// <summary>
        /// -1 marks that enemies have no experience progress.
        /// </summary>
        public override int ExpForCurrentLv
        {
            get { return -1; }
        }

        public override int MaxExpForCurrentLv
        {
            get { return -1; }
        }

        /// <summary>
        /// Life after the character type effect is applied; PostInitialize uses it as the starting
        /// CurrentLife.
        /// </summary>
        public override uint EffectiveLife
        {
            get 
            {
                return CharacterTypeEffectApplicationModel.ApplyParameterEffect(this.Life, Landetix.Model.Character.CharacterModel.Properties.Life);
            }
        }

        /// <summary>
        /// Raw maximum life from the enemy entry, with no type effects applied.
        /// </summary>
        private uint Life
        {
            get
            {
                return this.enemyCharacter.MaxLife;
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
            get { return this.enemyCharacter.Atk; }
        }

        public override uint Def
        {
            get { return this.enemyCharacter.Def; }
        }

        public override uint Wis
        {
            get { return this.enemyCharacter.Wis; }
        }

        /// <summary>
        /// Ranks are computed from the effective value rather than the raw Atk, so type effects are
        /// reflected in the rank.
        /// </summary>
        public override Landetix.Model.Character.CharacterParameterRankModel AtkRank
        {
            get { return this.enemyCharacter.CharacterModel.EnrankValue(this.EffectiveAtk); }
        }

        public override Landetix.Model.Character.CharacterParameterRankModel DefRank
        {
            get { return this.enemyCharacter.CharacterModel.EnrankValue(this.EffectiveDef); }
        }

        public override Landetix.Model.Character.CharacterParameterRankModel WisRank
        {
            get { return this.enemyCharacter.CharacterModel.EnrankValue(this.EffectiveWis); }
        }

        public override uint BattleAIID
        {
            get { return enemyCharacter.BattleAIID; }
        }

        public override uint JobID
        {
            get { return enemyCharacter.JobID; }
        }

        /// <summary>
        /// Enemies report a battle skill gauge maximum of 0.
        /// </summary>
        public override uint MaxBtlSklGauge
        {
            get { return 0; }
        }

        public override TraitModel Trait
        {
            get { return enemyCharacter.Trait; }
        }

        public override IResistance Resistance
        {
            get { return enemyCharacter.Resistance; }
        }

        public override List<AbnormalStateID> AbnormalStateAttacks
        {
            get { return enemyCharacter.AbnomalStateAttacks; }
        }

        public override uint Luck
        {
            get { return 0; }
        }

        /// <summary>
        /// Enemies have no type changes of their own, so the current type is the base type.
        /// </summary>
        public override uint CurrentCharacterTypeID
        {
            get { return CharacterTypeID; }
        }

        public override int CurrentCharacterTypeMaturity
        {
            get { return -1; }
        }

        /// <summary>
        /// Runs the parameterless Initialize first and then stores the entry. CharacterFactory
        /// calls this through reflection right after adding the component.
        /// </summary>
        public virtual void Initialize(Landetix.Model.WarField.EnemyCharacter enemyCharacter)
        {
            Initialize();
            this.enemyCharacter = enemyCharacter;
        }

        /// <summary>
        /// Takes the non-user player, enemy deck and non-user unit types. MaxLife is the raw life,
        /// while CurrentLife starts at the type-adjusted value and LastLife starts equal to it.
        /// </summary>
        public virtual void PostInitialize(IWarField warField, Player.NonUserBase player, Landetix.GameComponent.NPCWarField.Model.Deck.Enemy deck, Unit.NonUserBase unit)
        {
            base.PostInitialize(warField, player, deck, unit);
            this.MaxLife = Life;
            this.CurrentLife = EffectiveLife;
            this.LastLife = CurrentLife;
        }
    }
}
