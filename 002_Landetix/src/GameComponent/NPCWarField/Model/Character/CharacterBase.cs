/*
 * Abstract base for war-field characters. Subclasses supply identity, stats, traits and
 * resistances through abstract properties, while this class keeps the life and skill-gauge state
 * and the rules that change it. Initialize creates the character-type effect model and
 * PostInitialize attaches the war field and unit. Damage and RecoverLife record the previous life
 * in LastLife and keep CurrentLife between 0 and EffectiveLife. The save methods round-trip life
 * and gauge, keyed by ID.
 */
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.Clan;
using System.Collections.Generic;

namespace Landetix.GameComponent.NPCWarField.Model.Character {
    public abstract class CharacterBase : ModelBase, ICharacter {
        /// <summary>
        /// Both are null until PostInitialize runs.
        /// </summary>
        protected IWarField warField;
        protected IUnit unit;

        protected CharacterBase(){}

        public abstract uint ID { get; }
        public abstract uint CharacterID { get; }
        public abstract string Name { get; }
        public abstract byte UnitID { get; }
        public abstract byte SlotID { get; }
        public abstract uint AttributeID { get; }
        public abstract uint BelongingTo { get; }

        public abstract ClanModel Clan { get; }
        public abstract uint Rarity { get; }
        public abstract uint CharacterTypeID { get; }
       
        public abstract uint Lv { get; }
        public abstract uint MaxLv { get; }
        public abstract int ExpForCurrentLv { get; }
        public abstract int MaxExpForCurrentLv { get; }
        public abstract uint EffectiveLife { get; }
        public abstract uint EffectiveAtk { get; }
        public abstract uint EffectiveDef { get; }
        public abstract uint EffectiveWis { get; }

        public abstract uint Atk { get; }
        public abstract uint Def { get; }
        public abstract uint Wis { get; }
        public abstract CharacterParameterRankModel AtkRank { get; }
        public abstract CharacterParameterRankModel DefRank { get; }
        public abstract CharacterParameterRankModel WisRank { get; }

        // そのキャラクターがユーザー行動時に取る行動
        public abstract uint BattleAIID { get; }
        public abstract uint JobID { get; }
        public abstract uint MaxBtlSklGauge { get; }

        public abstract TraitModel Trait { get; }
        public abstract IResistance Resistance { get; }
        public abstract List<AbnormalStateID> AbnormalStateAttacks { get; }
        public abstract uint Luck { get; }
        public abstract uint CurrentCharacterTypeID { get; }
        public abstract int CurrentCharacterTypeMaturity { get; }

        /// <summary>
        /// LastLife holds the life from before the most recent Damage or RecoverLife. MaxLife is
        /// set only by CorrectLife or LoadSaveData.
        /// </summary>
        public uint LastLife { get; protected set; }
        public uint CurrentLife { get; protected set; }
        public uint MaxLife { get; protected set; }
        public int CurrentBtlSklGauge { get; protected set; }
        

        public virtual CharacterTypeEffectApplicationModel CharacterTypeEffectApplicationModel { get; protected set; }

        /// <summary>
        /// Must run before CharacterTypeEffectApplicationModel is read, or that property is null
        /// unless a subclass overrides it.
        /// </summary>
        public void Initialize() {
            CharacterTypeEffectApplicationModel = new CharacterTypeEffectApplicationModel();
        }

        /// <summary>
        /// Stores the war field and unit and zeroes the gauge; player and deck are not kept by this
        /// base.
        /// </summary>
        public virtual void PostInitialize(IWarField warField, IPlayer player, IDeck deck, IUnit unit) {
            this.warField = warField;
            this.unit = unit;
            this.CurrentBtlSklGauge = 0;
        }
        
        /// <summary>
        /// For example, life 30 with amount 50 drops to 0 instead of wrapping around, and life 30
        /// with amount 10 gives 20.
        /// </summary>
        public void Damage(int amount)
        {
            LastLife = CurrentLife;
            if (CurrentLife <= amount)
            {
                CurrentLife = 0;
            }
            else {
                CurrentLife = (uint)(CurrentLife - amount);
            }
        }

        /// <summary>
        /// Returns the life actually gained. For example, life 80 with amount 50 and EffectiveLife
        /// 100 is capped at 100 and returns 20.
        /// </summary>
        public int RecoverLife(int amount) {
            LastLife = CurrentLife;
            CurrentLife = (uint)(CurrentLife + amount);
            if (CurrentLife > EffectiveLife)
            {
                CurrentLife = EffectiveLife;
            }
            return (int)(CurrentLife - LastLife);
        }

        /// <summary>
        /// Adding the full EffectiveLife always reaches the cap, so life ends at EffectiveLife; the
        /// method returns true every time.
        /// </summary>
        public bool RecoverLifeFully() {
            RecoverLife((int)this.EffectiveLife);
            return true;
        }

        /// <summary>
        /// The value is stored as given, without checking it against MaxBtlSklGauge.
        /// </summary>
        public void SetCurrentBtlSklGauge(int value) {
            CurrentBtlSklGauge = value;
        }

        /// <summary>
        /// Sets MaxLife to the current EffectiveLife and lowers CurrentLife if it now exceeds that
        /// value.
        /// </summary>
        public void CorrectLife() {
            MaxLife = EffectiveLife;
            if (CurrentLife > MaxLife) {
                CurrentLife = MaxLife;
            }
        }

        /// <summary>
        /// If the saved ID differs, the method logs and returns, leaving every value unchanged.
        /// </summary>
        public virtual void LoadSaveData(Dictionary<string, object> saveData) {
            if (ID != uint.Parse(saveData["ID"].ToString())) {
                global::Debug.Log("UserCharacter ID is different from savedata's ID. It occuers if the user changes the active deck before battle");
                return;
            }
            LastLife = uint.Parse(saveData["LastLife"].ToString());
            CurrentLife = uint.Parse(saveData["CurrentLife"].ToString());
            MaxLife = uint.Parse(saveData["MaxLife"].ToString());
            if (CurrentLife > MaxLife) {
                CurrentLife = MaxLife;
            }
            CurrentBtlSklGauge = int.Parse(saveData["CurrentBtlSklGauge"].ToString());
        }

        /// <summary>
        /// Also writes SlotID and UnitID, but LoadSaveData reads only ID to check the match.
        /// </summary>
        public virtual Dictionary<string, object> ToSaveData() {
            var data = new Dictionary<string, object>();
            data["ID"] = ID;
            data["SlotID"] = SlotID;
            data["UnitID"] = UnitID;
            data["LastLife"] = LastLife;
            data["CurrentLife"] = CurrentLife;
            data["MaxLife"] = MaxLife;
            data["CurrentBtlSklGauge"] = CurrentBtlSklGauge;
            
            return data;
        }
    }
}
