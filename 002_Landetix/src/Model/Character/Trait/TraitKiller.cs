/*
 * Presents a killer trait, a bonus against a target group or job, as an ITrait backed by a killer
 * master entry. It is never inheritable and has no trait book or transmission cost. The builder
 * fetches the killer DAO from the heap manager. If the ID has no entry, the builder falls back to
 * the DAO's invalid-data entry instead of throwing, and throws only if that entry is also missing.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.Trait
{
    public class TraitKiller : ITrait
    {
        private KillerMasterEntry master;

        public TraitKiller(KillerMasterEntry master)
        {
            this.master = master;
        }

        #region ITrait implementation
        public TraitType TraitType
        {
            get {
                return TraitType.Killer;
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

        //サーバより渡される値が常にembudentなど継承不可属性なので、キラートレイトは必ず継承付加。
        public bool IsInheritable
        {
            get {
                return false;
            }
        }

        /// <summary>
        /// Killer traits have no trait book, so this is always null.
        /// </summary>
        public uint? TraitBookID {
            get {
                return null;
            }
        }

        /// <summary>
        /// Always null, matching the lack of a trait book.
        /// </summary>
        public uint? TransmissionMoney {
            get {
                return null;
            }
        }

        #endregion ITrait implementation

        /// <summary>
        /// Tells which master field identifies the target of the killer bonus.
        /// </summary>
        public enum TargetType
        {
            BelongingTo, //誰誰に効果的
            JobID, //誰誰に効果的
            Nothing,
        }

        /// <summary>
        /// TargetBelongingTo is checked first, so if both fields are non-zero the trait is treated
        /// as BelongingTo and TargetJobID is ignored here.
        /// </summary>
        public TargetType _TargetType
        {
            get {
                if (master.TargetBelongingTo != 0)
                { return TargetType.BelongingTo; }
                else if (master.TargetJobID != 0)
                { return TargetType.JobID; }
                else
                {
                    //勘違いで設定を入れていないなどという場合に起きる。
                    global::Debug.LogWarning("killer master target type is invalid. either [TargetBelongingTo] or [TargetJobID] must be not zero");
                    // The warning is logged on every read while both fields are 0, not just once.
                    return TargetType.Nothing;
                }
            }
        }

        public uint TargetBelongingTo
        {
            get {
                return master.TargetBelongingTo;
            }
        }

        public uint TargetJobID
        {
            get {
                return master.TargetJobID;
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
            return string.Format("[TraitKiller: TraitType={0}, IsValid={1}, ID={2}, Name={3}, Description={4}, BattleMessage={5}, _TargetType={6}, TargetBelongingTo={7}, TargetJobID={8}, AtkUp={9}, DefUp={10}, WisUp={11}]", TraitType, IsValid, ID, Name, Description, BattleMessage, _TargetType, TargetBelongingTo, TargetJobID, AtkUp, DefUp, WisUp);
        }

    }

    public static class TraitKillerBuilder
    {
        /// <summary>
        /// A missing ID still produces a TraitKiller wrapping the invalid-data entry; callers such
        /// as TraitModelBuilder decide whether to keep it by checking IsValid.
        /// </summary>
        public static Landetix.Model.Character.Trait.TraitKiller BuildByTraitID(uint id)
        {
            var heapManagedDao = TeldaRel.Transaction.HeapManager.Get(typeof(KillerMaster).ToString()) as KillerMaster;
            if (heapManagedDao == null) {
                throw new System.Exception("failed to get KillerMasterDao in HeapManager");
            }

            var share = heapManagedDao.GetEntry(id.ToString()) as KillerMasterEntry;
            if (share == null) {
                // Used only when the lookup for the ID returns null or an entry of the wrong type.
                share = heapManagedDao.GetInvalidDataEntry();
                if (share == null) {
                    throw new System.Exception("failed to find invalid KillerMasterEntry");
                }
            }

            return new TraitKiller(share);
        }
    }
}
