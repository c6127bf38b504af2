/*
 * Shared war-field state for a character: life values, battle skill gauge, helper flag and
 * reserved loot, plus save and load of that state, while subclasses supply identity and stats
 * through abstract members. Initialize resets the helper flag and effect model. PostInitialize
 * must follow to attach the war field, unit and player, since Side and the loot drop in Damage use
 * them, and to seed the skill gauge from chain data. DecreaseLife and RecoverLife record the prior
 * value in LastLife, which lets Damage tell the killing blow apart from hits on an already empty
 * character. EffectiveLife, from the subclass, is the cap for recovery and clamping.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.Library;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.Clan;
using Landetix.Model.WarField.Loot;
using Landetix.GameComponent.WarField.Model;
using UnityEngine;



namespace Landetix.GameComponent.WarField.Model.Character
{
    public abstract class CharacterBase : ModelBase, ICharacter
    {
        // ========================================================================
        // フィールド

        // --------------------------------------------------------------------
        protected IWarField warField;
        /// <summary>
        /// Not filled in this class; Damage hands each entry to the war field on a killing blow,
        /// and ReservedLoots returns a copy.
        /// </summary>
        protected List<ILootModel> reservedLoots;
        protected IUnit unit;
        protected IPlayer player;



        // ========================================================================
        // コンストラクタ

        // --------------------------------------------------------------------
        protected CharacterBase()
        {
        }



        // ========================================================================
        #region ICharacter実装

        // --------------------------------------------------------------------
        public uint Side {
            get
            {
                // Reads through the unit set in PostInitialize.
                return unit.Side;
            }
        }

        // --------------------------------------------------------------------
        public uint LastLife {
            // Life before the most recent change, updated by DecreaseLife and RecoverLife and
            // copied by take-over.
            get;
            protected set;
        }

        // --------------------------------------------------------------------
        public uint CurrentLife {
            // Kept between 0 and EffectiveLife by DecreaseLife, RecoverLife and CorrectLife,
            // though TakeOverFromCharacter copies it unclamped.
            get;
            protected set;
        }

        // --------------------------------------------------------------------
        public uint MaxLife {
            get;
            protected set;
        }

        // --------------------------------------------------------------------
        public List<ILootModel> ReservedLoots
        {
            get
            {
                 // A new list on each read, so callers cannot add or remove reserved loot through
                 // it.
                 return new List<ILootModel>(reservedLoots);
            }
        }

        // --------------------------------------------------------------------
        public int CurrentBtlSklGauge {
            get;
            protected set;
        }

        // --------------------------------------------------------------------
        public virtual bool IsHelper
        {
            // Virtual so subclasses can redefine helper status; Initialize and LoadSaveData set it
            // here.
            get;
            protected set;
        }

        // --------------------------------------------------------------------
        public virtual CharacterTypeEffectApplicationModel CharacterTypeEffectApplicationModel
        {
            get;
            protected set;
        }

        // --------------------------------------------------------------------
        GameObject ICharacter.GetGameObject()
        {
            // Explicit interface member that forwards to GetGameObject.
            return GetGameObject();
        }

        #endregion
        // ========================================================================



        // ========================================================================
        #region public メソッド

        // --------------------------------------------------------------------
        public void Initialize()
        {
            // Life values are not set here.
            IsHelper = false;
            // A fresh model on each Initialize discards effects from any earlier use.
            CharacterTypeEffectApplicationModel = new CharacterTypeEffectApplicationModel();
        }

        // --------------------------------------------------------------------
        public virtual void PostInitialize(IWarField warField, IPlayer player, IDeck deck, IUnit unit, WarFieldChainData chainData)
        {
            // These references are held for the rest of the character's use and are read by Side
            // and Damage.
            this.warField = warField;
            this.unit = unit;
            this.player = player;

            // The gauge starts empty unless chain data carries a saved value for this character.
            CurrentBtlSklGauge = 0;
            if (chainData != null)
            {
                // Chain data is keyed by the subclass's UnitID and SlotID, so those must be valid
                // by this point.
                var chainCharacterData = chainData.GetCharacterData(UnitID, SlotID);
                if (chainCharacterData != null)
                {
                    CurrentBtlSklGauge = chainCharacterData.SkillGauge;
                }
            }
        }

        // --------------------------------------------------------------------
        public virtual bool ResetAsHelperCharacter()
        {
            // The base answer is false; subclasses may override.
            return false;
        }

        // --------------------------------------------------------------------
        public void Damage(int amount)
        {
            DecreaseLife(amount);
            // Loot drops only on the hit that takes life from above zero to zero: LastLife 10 and
            // amount 25 leave CurrentLife 0 and drop the loot, while a later hit on the empty
            // character has LastLife 0 and drops nothing.
            if (LastLife > 0 && CurrentLife == 0 && reservedLoots != null && reservedLoots.Count > 0)
            {
                reservedLoots.ForEach((loot) => {
                    // The war field decides what dropping means; this class only passes itself and
                    // each loot.
                    warField.DropLoot(this, loot);
                });
            }
        }

        // --------------------------------------------------------------------
        public void TakeOverToCharacter()
        {
            // Empties this character's life through DecreaseLife, updating LastLife, but bypasses
            // Damage, so no reserved loot drops.
            DecreaseLife((int)CurrentLife);
        }

        // --------------------------------------------------------------------
        public void TakeOverFromCharacter(ICharacter originCharacter)
        {
            // Copies the origin's life pair and gauge verbatim, with no clamp to this character's
            // EffectiveLife.
            CurrentLife = originCharacter.CurrentLife;
            LastLife = originCharacter.LastLife;
            SetCurrentBtlSklGauge(originCharacter.CurrentBtlSklGauge);
        }

        // --------------------------------------------------------------------
        public int RecoverLife(int amount)
        {
            LastLife = CurrentLife;
            // Adds, then clamps: CurrentLife 80, EffectiveLife 100 and amount 50 give 130, clamped
            // to 100, and the method returns 20, the life actually gained.
            CurrentLife = (uint)(CurrentLife + amount);
            if (CurrentLife > EffectiveLife)
            {
                CurrentLife = EffectiveLife;
            }
            return (int)(CurrentLife - LastLife);
        }

        // --------------------------------------------------------------------
        public bool RecoverEmptyLife()
        {
            // Only an empty character is revived; any positive life returns false with no change.
            if (CurrentLife > 0)
            {
                return false;
            }
            // From zero, recovering EffectiveLife lands exactly on the cap, and LastLife becomes
            // 0.
            RecoverLife((int)EffectiveLife);
            return true;
        }

        // --------------------------------------------------------------------
        public void SetCurrentBtlSklGauge(int value)
        {
            // Stored as given, with no clamp to MaxBtlSklGauge or to zero.
            CurrentBtlSklGauge = value;
        }

        // --------------------------------------------------------------------
        private void DecreaseLife(int amount)
        {
            LastLife = CurrentLife;
            // The comparison runs in long arithmetic, so an amount above CurrentLife floors at 0
            // instead of wrapping: CurrentLife 30 and amount 50 give 0.
            if (CurrentLife <= amount)
            {
                CurrentLife = 0;
            }
            else
            {
                CurrentLife = (uint)(CurrentLife - amount);
            }
        }

        // --------------------------------------------------------------------
        public void CorrectLife()
        {
            // パーティから外したときキャラクターバフによる生命力の
            // 上昇分を補正するために呼ばれる

            if (CurrentLife > EffectiveLife)
            {
                // Only lowers life to the cap; it never raises it and leaves LastLife untouched.
                CurrentLife = EffectiveLife;
            }
        }

        #endregion
        // ========================================================================



        // ========================================================================
        //IDataUpdateSaveable
        #region IDataUpdateSaveable実装

        // --------------------------------------------------------------------
        public virtual void LoadSaveData(Dictionary<string, object> saveData)
        {
            // LastLife, CurrentLife, MaxLife and CurrentBtlSklGauge are required keys, and a
            // missing one throws KeyNotFoundException; values are parsed from their string form,
            // so both boxed numbers and strings load.
            LastLife = uint.Parse(saveData["LastLife"].ToString());
            CurrentLife = uint.Parse(saveData["CurrentLife"].ToString());
            MaxLife = uint.Parse(saveData["MaxLife"].ToString());
            // Saves written by ToSaveData carry EffectiveLife, and CurrentLife is clamped to that
            // stored value rather than to the subclass's current EffectiveLife.
            if (saveData.ContainsKey("EffectiveLife")) {
                var effectiveLife = uint.Parse(saveData["EffectiveLife"].ToString());
                if (CurrentLife > effectiveLife)
                {
                    CurrentLife = effectiveLife;
                }
            } else {
                // 2014/05/21 以前の仕様だと、対象キャラを「着せ替え」したときに
                // 現在の生命力が最大値を超える状態だったが、保存場所を戦場中に
                // 切り替えた際に最大値でのCLAMP処理が入ったことでの不整合対応
                // この処理が入った後に作られたクエストからは EffectiveLife に
                // 最大値保持が行われるため、そこにCLAMP処理は行わず CurrentLife を
                // そのまま保持する。
                if (CurrentLife > MaxLife)
                {
                    CurrentLife = MaxLife;
                }
            }
            // A save without IsHelper loads as a non-helper.
            if (saveData.ContainsKey("IsHelper"))
            {
                IsHelper = bool.Parse(saveData["IsHelper"].ToString());
            }
            else
            {
                IsHelper = false;
            }
            CurrentBtlSklGauge = int.Parse(saveData["CurrentBtlSklGauge"].ToString());
        }

        // --------------------------------------------------------------------
        public virtual Dictionary<string, object> ToSaveData()
        {
            var saveData = new Dictionary<string, object>();
            // ID, SlotID and UnitID are written for identification; LoadSaveData does not read
            // them back.
            saveData["ID"] = ID;
            saveData["SlotID"] = SlotID;
            saveData["UnitID"] = UnitID;
            saveData["LastLife"] = LastLife;
            saveData["CurrentLife"] = CurrentLife;
            // EffectiveLife is stored so a later load clamps CurrentLife to the cap in force when
            // saving.
            saveData["EffectiveLife"] = EffectiveLife;
            saveData["MaxLife"] = MaxLife;
            saveData["IsHelper"] = IsHelper;
            saveData["CurrentBtlSklGauge"] = CurrentBtlSklGauge;
            return saveData;
        }

        #endregion
        // ========================================================================



        // ========================================================================
        #region 継承クラスで定義を必要とするパラメーター/メソッド

        // --------------------------------------------------------------------
        public abstract uint ID
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint CharacterID
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract string Name
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract byte UnitID
        {
            // Together with SlotID, the key for this character's entry in chain data during
            // PostInitialize.
            get;
        }

        // --------------------------------------------------------------------
        public abstract byte SlotID
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint AttributeID
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint BelongingTo
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract ClanModel Clan
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint Rarity
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint Lv
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint MaxLv
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract int ExpForCurrentLv
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract int MaxExpForCurrentLv
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint EffectiveLife
        {
            // The life cap used by RecoverLife, RecoverEmptyLife, CorrectLife and ToSaveData;
            // MaxLife acts as a cap only for saves without EffectiveLife.
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint EffectiveAtk
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint EffectiveDef
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint EffectiveWis
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint Atk
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint Def
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint Wis
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract CharacterParameterRankModel AtkRank
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract CharacterParameterRankModel DefRank
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract CharacterParameterRankModel WisRank
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint BattleAIID
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint JobID
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint MaxBtlSklGauge
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract TraitModel Trait
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract IResistance Resistance
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract List<AbnormalStateID> AbnormalStateAttacks
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint Luck
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract uint CurrentCharacterTypeID
        {
            get;
        }

        // --------------------------------------------------------------------
        public abstract int CurrentCharacterTypeMaturity
        {
            get;
        }

        #endregion
        // ========================================================================
    }
}
