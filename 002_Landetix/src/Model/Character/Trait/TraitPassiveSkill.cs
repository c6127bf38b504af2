/*
 * Presents a battle passive skill as an ITrait backed by a passive-skill master entry, adding a
 * summary and attack, defense and wisdom bonuses for a target group. It is never inheritable and
 * has no trait book or transmission cost. The builder gets the DAO from the heap manager and falls
 * back to the invalid-data entry when an ID is missing. BuildInvalidPassiveSkill returns that
 * invalid entry directly, which TraitModel uses when a character has no passive skill.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.Trait
{
    public class TraitPassiveSkill : ITrait
    {
        private BattlePassiveSkillMasterEntry master;

        public TraitPassiveSkill(BattlePassiveSkillMasterEntry master)
        {
            this.master = master;
        }

        #region ITrait implementation
        public TraitType TraitType
        {
            get {
                return TraitType.PassiveSkill;
            }
        }

        public bool IsValid
        {
            get {
                return master.IsValid();
            }
        }

        public uint ID
        {
            get {
                return master.ID;
            }
        }

        public string Name
        {
            get {
                return master.Name;
            }
        }

        public string Description
        {
            get {
                return master.Description;
            }
        }

        public string BattleMessage
        {
            get {
                return master.BattleMessage;
            }
        }

        //サーバより渡される値が常にembudentなど継承不可属性なので、PassiveSkillでは継承付加属性。
        public bool IsInheritable
        {
            // Always false, whatever the master entry holds.
            get {
                return false;
            }
        }

        /// <summary>
        /// Passive skills have no trait book, so this is always null.
        /// </summary>
        public uint? TraitBookID {
            get {
                return null;
            }
        }

        public uint? TransmissionMoney {
            get {
                return null;
            }
        }
        #endregion ITrait implementation

        public string Summary
        {
            get {
                return master.Summary;
            }
        }

        public uint TargetBelongingTo
        {
            get {
                return master.TargetBelongingTo;
            }
        }

        public uint AtkUp
        {
            get {
                return master.AtkUp;
            }
        }

        public uint DefUp
        {
            get {
                return master.DefUp;
            }
        }

        public uint WisUp
        {
            get {
                return master.WisUp;
            }
        }

        public override string ToString()
        {
            return string.Format(@"[TraitPassiveSkill: TraitType={0}, IsValid={1}, ID={2}, Name={3}, Description={4}, BattleMessage={5}, Summary={6}, TargetBelongingTo={7}, AtkUp={8}, DefUp={9}, WisUp={10}]", TraitType, IsValid, ID, Name, Description, BattleMessage, Summary, TargetBelongingTo, AtkUp, DefUp, WisUp);
        }

    }

    public static class TraitPassiveSkillBuilder
    {
        /// <summary>
        /// Throws only when the DAO is not registered, or when both the requested entry and the
        /// invalid-data entry are missing.
        /// </summary>
        public static Landetix.Model.Character.Trait.TraitPassiveSkill BuildByTraitID(uint id)
        {
            var heapManagedDao = TeldaRel.Transaction.HeapManager.Get(typeof(BattlePassiveSkillMaster).ToString()) as BattlePassiveSkillMaster;
            if (heapManagedDao == null) {
                throw new System.Exception("failed to get BattlePassiveSkillMasterDao in HeapManager");
            }

            var share = heapManagedDao.GetEntry(id.ToString()) as BattlePassiveSkillMasterEntry;
            if (share == null) {
                // A missing ID is replaced by the invalid-data entry, so callers get a trait
                // object instead of an exception.
                share = heapManagedDao.GetInvalidDataEntry();
                if (share == null) {
                    throw new System.Exception("failed to find invalid BattlePassiveSkillMasterEntry");
                }
            }

            return new TraitPassiveSkill(share);
        }

        /// <summary>
        /// Builds the placeholder passive skill from the invalid-data entry; TraitModel relies on
        /// it so PassiveSkill is never null.
        /// </summary>
        public static Landetix.Model.Character.Trait.TraitPassiveSkill BuildInvalidPassiveSkill()
        {
            var heapManagedDao = TeldaRel.Transaction.HeapManager.Get(typeof(BattlePassiveSkillMaster).ToString()) as BattlePassiveSkillMaster;
            if (heapManagedDao == null) {
                throw new System.Exception("failed to get BattlePassiveSkillMasterDao in HeapManager");
            }

            var share = heapManagedDao.GetInvalidDataEntry();
            if (share == null) {
                throw new System.Exception("failed to find invalid BattlePassiveSkillMasterEntry");
            }

            return new TraitPassiveSkill(share);
        }
    }
}
