/*
 * Presents a battle-parameter trait as an ITrait by reading every value from one master-data
 * entry. Its builder fetches the master DAO from the heap manager by type name and throws if
 * either the DAO or the entry for the ID is missing. The builder does not fall back to a
 * placeholder entry when the ID is missing. ParamDict turns the entry's parameter list into a
 * lookup keyed by target the first time it is read.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.Trait
{
    /// <summary>
    /// Holds no state of its own apart from the cached ParamDict, so every value changes if the
    /// master entry changes.
    /// </summary>
    public class TraitBattleParameter : ITrait
    {
        private TraitBattleParameterMasterEntry master;

        public TraitBattleParameter(TraitBattleParameterMasterEntry master)
        {
            this.master = master;
        }

        #region ITrait implementation
        public TraitType TraitType
        {
            get {
                return TraitType.BattleParameter;
            }
        }

        public bool IsValid
        {
            get {
                return master.IsValid;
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

        public bool IsInheritable
        {
            get {
                return master.IsInheritable;
            }
        }

        public uint? TraitBookID
        {
            get {
                return master.TraitBookID;
            }
        }

        public uint? TransmissionMoney
        {
            get {
                return master.TransmissionMoney;
            }
        }
        #endregion ITrait implementation

        public global::Landetix.Dao.MasterData.TraitInvocationType InvocationType
        {
            get {
                return master.InvocationType;
            }
        }

        public uint DirectionID
        {
            get {
                return master.DirectionID;
            }
        }

        ///<summary>
        ///このTraitが通常攻撃時に有効ならばtrueを返します。
        ///SKILLその他の場合にはfalseが返されます。
        ///</summary>
        public bool EffectiveWithNormalAttack
        {
            get {
                return master.EffectiveWithNormalAttack;
            }
        }

        ///<summary>
        ///このTraitが通常スキル時に有効ならばtrueを返します。
        ///</summary>
        public bool EffectiveWithNormalSkill
        {
            get {
                return master.EffectiveWithNormalSkill;
            }
        }

        ///<summary>
        ///このTraitが強スキル時に有効ならばtrueを返します。
        ///</summary>
        public bool EffectiveWithSuperSkill
        {
            get {
                return master.EffectiveWithSuperSkill;
            }
        }


        public System.Collections.Generic.List<uint> AttributeIDs
        {
            get {
                return master.AttributeIDs;
            }
        }

        public float Probability
        {
            get {
                return master.Probability;
            }
        }

        public float RemainingLife
        {
            get {
                return master.RemainingLife;
            }
        }

        public System.Collections.Generic.List<TraitBattleParameterMasterEntry.Param> Params
        {
            get {
                return master.Params;
            }
        }

        /// <summary>
        /// Built on the first read and reused after that, so later changes to Params are not
        /// reflected in the dictionary.
        /// </summary>
        public System.Collections.Generic.Dictionary<BattleParameterTarget, uint> ParamDict
        {
            get {
                //mutable defaultにしようと思ったが、これ自信が変更されることはないので、そこまで手間をかけたくなかった
                if (__paramDict == null) {
                    __paramDict = new Dictionary<BattleParameterTarget, uint>();
                    foreach (var pair in Params) {
                        // Dictionary.Add throws ArgumentException if two params share the same
                        // Target, so each target may appear only once in the master data.
                        __paramDict.Add(pair.Target, pair.Value);
                    }
                }
                return __paramDict;
            }
        }
        private Dictionary<BattleParameterTarget, uint> __paramDict = null;

        /// <summary>
        /// A null or empty AttributeIDs or Params list is printed as "[]".
        /// </summary>
        public override string ToString()
        {
            string attributeIDs = "[]";
            if (AttributeIDs != null && AttributeIDs.Count > 0) {
                var attributeIDStrList = new List<string>();
                AttributeIDs.ForEach((uint attributeID) => {
                    attributeIDStrList.Add(attributeID.ToString());
                });
                attributeIDs = string.Format("[{0}]", string.Join(", ", attributeIDStrList.ToArray()));
            }

            string paramsStr = "[]";
            if (Params != null && Params.Count > 0) {
                var paramStrList = new List<string>();
                Params.ForEach((TraitBattleParameterMasterEntry.Param param) => {
                    paramStrList.Add(param.ToString());
                });
                paramsStr = string.Format("[{0}]", string.Join(", ", paramStrList.ToArray()));
            }


            return string.Format(@"[TraitBattleParameter: TraitType={0}, IsValid={1}, ID={2}, Name={3}, Description={4}, BattleMessage={5}, InvocationType={6}, DirectionID={7}, EffectiveWithNormalAttack={8}, EffectiveWithNormalSkill={9}, EffectiveWithSuperSkill={10}, Probability={11}, RemainingLife={12}, AttributeIDs={13}, Params={14}]", TraitType, IsValid, ID, Name, Description, BattleMessage, InvocationType, DirectionID, EffectiveWithNormalAttack, EffectiveWithNormalSkill, EffectiveWithSuperSkill, Probability, RemainingLife, attributeIDs, paramsStr);
        }

    }

    public static class TraitBattleParameterBuilder
    {
        public static Landetix.Model.Character.Trait.TraitBattleParameter BuildByTraitID(uint id)
        {
            // The DAO is stored in the heap manager under its type's full name string, so it has
            // to be registered there before this is called.
            var heapManagedDao = TeldaRel.Transaction.HeapManager.Get(typeof(TraitBattleParameterMaster).ToString()) as TraitBattleParameterMaster;
            if (heapManagedDao == null) {
                throw new System.Exception("failed to get TraitBattleParameterMasterDao in HeapManager");
            }

            // An ID with no matching entry throws.
            var share = heapManagedDao.GetEntry(id.ToString()) as TraitBattleParameterMasterEntry;
            if (share == null) {
                throw new System.Exception(string.Format("failed to get TraitBattleParameterMasterEntry ID:{0}", id));
            }

            return new TraitBattleParameter(share);
        }
    }
}
