/*
 * Wraps one skill master entry and its optional direction master entry behind read-only properties
 * used during battle. The constructor fetches the skill entry from a DAO held in HeapManager and
 * falls back to the DAO's invalid entry for unknown IDs. It fetches the direction entry only when
 * the skill names a nonzero DirectionID. Most properties pass master fields through, casting
 * stored integers to enums without range checks. Properties that depend on the direction entry
 * return fixed defaults when it is absent.
 */
using System;
using Landetix.Dao;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// スキルマスターと演出マスターの情報が統合された、スキルの実働パラメータクラス
	/// </summary>
	public class BattleActiveSkillParam
	{
        /// <summary>
        /// 追加/回復指定情報
        /// </summary>
        public enum AbnormalStateWorkType
        {
            // 何もしない
            Nothing = 0,

            // 追加
            Add,

            // 回復
            Cure,
        }

        // スキルマスターデータ
        private BattleActiveSkillMasterEntry skillMaster;
        // 演出マスターデータ
        private BattleActiveSkillDirectionMasterEntry skillDirectionMaster;

        /// <summary>
        /// 実働パラメータを取得
        /// </summary>
        /// <param name="activeSkillID"></param>
		public BattleActiveSkillParam( int activeSkillID )
        {
            skillMaster = GetActiveSkillMaster(activeSkillID);

            // A DirectionID of 0 skips the lookup and leaves skillDirectionMaster null. A nonzero
            // ID that is not found also leaves it null, with only a warning logged.
            if(skillMaster.DirectionID != 0)
            {
                skillDirectionMaster = GetActiveSkillDirectionMaster(skillMaster.DirectionID);
            }
        }

        public bool IsValid
        {
            get
            {
                return skillMaster.IsValid();
            }
        }

		public uint ID
        {
            get
            {
                return skillMaster.ID;
            }
        }

		public string Name
        {
            get
            {
                return skillMaster.Name;
            }
        }

        public string NameWithoutAbnormalState
        {
            get
            {
                return skillMaster.NameWithoutAbnormalState;
            }
        }

		public bool IsSuperSkill
        {
            get
            {
                // Without a direction entry the skill is never a super skill. Otherwise any
                // nonzero IsSuperSkillUse counts.
                if (skillDirectionMaster == null)
                {
                    return false;
                }
                return skillDirectionMaster.IsSuperSkillUse != 0;
            }
        }

        public bool IsDamageMultipleTimes
        {
            get
            {
                bool isMultipleTimes = false;

                // True only for Damage2Times and Damage3Times, the same target types for which
                // ExecuteTimes returns more than one.
                switch(_TargetType)
                {
                    case TargetType.Damage2Times:
                    case TargetType.Damage3Times:
                        isMultipleTimes = true;
                        break;
                }

                return isMultipleTimes;
            }
        }

		public TargetType _TargetType
        {
            get
            {
                return (TargetType)skillMaster.TargetType;
            }
        }
        /// <summary>
        /// 状態異常を何かする必要性
        /// </summary>
		public AbnormalStateWorkType _AbnormalStateWorkType
        {
            get
            {
                return (BattleActiveSkillParam.AbnormalStateWorkType)skillMaster.AbnormalStateWorkType;
            }
        }

		/// <summary>
		/// Damage3Times yields 3, Damage2Times yields 2, and any other target type yields 1.
		/// </summary>
		public uint ExecuteTimes
        {
            get
            {
                if( _TargetType == TargetType.Damage2Times )
                {
                    return 2;
                }
                else if( _TargetType == TargetType.Damage3Times )
                {
                    return 3;
                }

                return 1;
            }
        }


		public int InvokeTiming
        {
            get
            {
                return skillMaster.InvokeTiming;
            }
        }

		public bool DoseDoNormalAttack
        {
            get
            {
                // Any nonzero DoNormalAttack value in the master counts as true.
                return skillMaster.DoNormalAttack != 0;
            }
        }

		public DamageType _DamageType
        {
            get
            {
                return (DamageType)skillMaster.DamageType;
            }
        }

		public int DmageCoeff
        {
            get
            {
                return skillMaster.DamageCoeff;
            }
        }

		public int WisDamageCoeff
        {
            get
            {
                return skillMaster.WisDamageCoeff;
            }
        }

	    public int RepairCoeff
        {
            get
            {
                return skillMaster.RepairCoeff;
            }
        }

	    public int BufContinueTurn
        {
            get
            {
                return skillMaster.BufContinueTurn;
            }
        }

		public int BufGiveDamageCoeff
        {
            get
            {
                return skillMaster.BufGiveDamageCoeff;
            }
        }

		public int BufTakeDamageCoeff
        {
            get
            {
                return skillMaster.BufTakeDamageCoeff;
            }
        }

		public int AddAbnormalStateProb
        {
            get
            {
                return skillMaster.AddAbnormalStateProb;
            }
        }

		public AbnormalStateID AbnormalStateID
        {
            get
            {
                return (AbnormalStateID)skillMaster.AddAbnormalStateID;
            }
        }

	    public float RecoverSkillGaugeRate
        {
            get
            {
                // Converts the master's percentage to a fraction, so a SkillGaugeUpAmount of 25
                // gives 0.25. GetSkillType in the model only checks whether this value is above
                // zero.
                return skillMaster.SkillGaugeUpAmount / 100f;
            }
        }
        /// <summary>
        /// スキル説明文
        /// </summary>
        public string Description
        {
            get
            {
                return skillMaster.Description;
            }
        }
        /// <summary>
        /// スキル演出Prefabのパス
        /// </summary>
		public string PrefabPath
        {
            get
            {
                if(skillDirectionMaster != null)
                {
                    return GetSkillPrefabFullPath(skillDirectionMaster.PrefabName);
                }
                
                // An empty string, not null, is returned when there is no direction entry.
                return string.Empty;
            }
        }
        /// <summary>
        /// スキル演出の相性属性ID
        /// </summary>
        public int RecommendAttributeID
        {
            get
            {
                if(skillDirectionMaster != null)
                {
                    return skillDirectionMaster.RecommendAttributeID;
                }
                
                // -1 marks the absence of a direction entry.
                return -1;
            }
        }

        public static string GetSkillPrefabFullPath(string skillPrefabName)
        {
            // Plain concatenation: a name of "Foo" becomes "Prefabs/Battle/Skill/Cutscene/Foo".
            return "Prefabs/Battle/Skill/Cutscene/" + skillPrefabName;
        }

        // 指定したスキルIDのスキルマスターデータを取得
        private static BattleActiveSkillMasterEntry GetActiveSkillMaster(int activeSkillID)
        {
            // 戦闘用スキルマスターのDAOはHeapにロードされているからそれを使う
            BattleActiveSkillMaster dao = (BattleActiveSkillMaster)HeapManager.Get(typeof(BattleActiveSkillMaster).ToString());
            // A missing DAO throws, which also aborts the constructor.
            if (dao == null)
            {
                throw new Exception("BattleActiveSkillMaster is not found in Heap");
            }

            // Entries are keyed by the ID's decimal string, so ID 12 is looked up as "12".
            BattleActiveSkillMasterEntry entry = (BattleActiveSkillMasterEntry)dao.GetEntry(activeSkillID.ToString());
            if(entry == null)
            {
                // Unknown IDs fall back to the DAO's invalid entry instead of null, so the
                // properties read from that entry and IsValid can report it.
                entry = dao.GetInvalidEntry();
            }
            
            return entry;
        }

        // 指定したスキルIDのスキル演出マスターデータを取得
	    private static BattleActiveSkillDirectionMasterEntry GetActiveSkillDirectionMaster(int activeSkillDirectionID)
        {
            // 戦闘用スキル演出マスターのDAOはHeapにロードされているからそれを使う
            BattleActiveSkillDirectionMaster dao 
                = (BattleActiveSkillDirectionMaster)HeapManager.Get(typeof(BattleActiveSkillDirectionMaster).ToString());
            if (dao == null)
            {
                throw new Exception("BattleActiveSkillDirectionMaster is not found in Heap");
            }

            BattleActiveSkillDirectionMasterEntry entry
                = (BattleActiveSkillDirectionMasterEntry)dao.GetEntry(activeSkillDirectionID.ToString());
            // Unlike the skill master, a missing direction entry is not replaced. Null is returned
            // after the warning, and the direction-based properties check for it.
            if (entry == null)
            {
                global::Debug.LogWarning(String.Format("BattleActiveSkillDirectionMasterEntry (ID:{0}) is not found in BattleActiveSkillDirectionMaster)",activeSkillDirectionID));
            }

            return entry;
        }
	}
}
