/*
 * Carries the result of one hit: damage amount and type, death, buffs applied or cleared, abnormal
 * states added, resisted or cured, and skill-gauge changes. It also carries the hit's
 * presentation: knockback, camera shake, slow motion, hit effect and sound, point light and radial
 * blur. Clone builds a copy with its own lists and presentation params but shares the pawn and
 * squad references, and ToString flattens the data into one log line. Damage over time is told
 * apart from a direct hit only by FromSquad being null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;

namespace Landetix.GameComponent.Battle
{
    [Serializable]
    public class BattleDamageInfo
    {
		public PawnAttribute PawnType;

		public DamageType damageType;

		public int DamageAmount;

	    /// <summary>
	    /// Starts at Even; Clone and ToString pass on whatever value was set.
	    /// </summary>
	    public PawnAttributeMatchType Weakness = PawnAttributeMatchType.Even;

	    public bool IsDeath;
		
	    /// <summary>
	    /// Unsigned, so a decrease of the maximum HP is never stored as a negative number.
	    /// </summary>
	    public uint MaxHpDec;
		
        public int DropSkillAuraAmount;

        public int SkillGaugeRecoverAmountBySkill = 0;

        public int TraitAddedSkillGauge = 0;

        /// <summary>
        /// Clone gives the copy its own entries through BufInfo.Clone; the lists below are copied
        /// element by element into new containers instead.
        /// </summary>
        public List<BufInfo> bufInfos = new List<BufInfo>();

        public List<BufID> clearedBufs = new List<BufID>();

        public List<AbnormalStateID> AddedAbnormalStates = new List<AbnormalStateID>();

        public List<AbnormalStateID> ResistedAbnormalStates = new List<AbnormalStateID>();

        public List<AbnormalStateID> CuredAbnormalStates = new List<AbnormalStateID>();

        public List<uint> characterTypeEffectsAtk = new List<uint>();

        public List<uint> characterTypeEffectsDef = new List<uint>();

        /// <summary>
        /// Clone shares this reference, so a copy and its source point at the same pawn.
        /// </summary>
        public BattlePawn From;

		/// <summary>
		/// Left null for damage over time, and IsDamageOverTime depends on exactly that.
		/// </summary>
		public BattleSquad FromSquad;

		public BattleSquad TargetSquad;

		/// <summary>
		/// Defaults to +Z (0, 0, 1), so a hit whose direction is never set still has a unit vector.
		/// </summary>
		public Vector3 Dir = new Vector3(0, 0, 1);
		
		public Vector3 Pos = new Vector3();

        /// <summary>
        /// Unlike the other lists this starts null; Clone keeps null as null and otherwise copies
        /// the elements into a new list.
        /// </summary>
        public List<Model.Character.Trait.TraitBattleParameter> TriggeredBattleParametersByReceiver;

        public ActiveSkillComboInfo activeSkillComboInfo;

        public float ImpactPower; //吹っ飛ばし距離の倍率

        public bool BlowOff;

        public CameraShakeParam CamShakeParam = new CameraShakeParam(true);

		public bool Slomo;//スローモーション

		public bool IsImpulse; //Impulse有り

        /// <summary>
        /// Derived, not stored: setting FromSquad on a hit turns it from damage over time into a
        /// direct hit.
        /// </summary>
        public bool IsDamageOverTime
        {
            get { return (FromSquad == null); }
        }

		public bool IsCureReaction;

		/// <summary>
		/// Set on the damage over time of a unique skill's side effect (post-fight phase). Nothing
		/// reads it yet.
		/// </summary>
		public bool IsDamageOverTimeSideEffectSkill;

		/// <summary>
		/// Called by the post-fight phase with 2 on damage over time. Nothing shows what the value
		/// stands for, so it is not read.
		/// </summary>
		public void SetOriginalInfoForDOT(int originalInfo)
		{
		}

		public HitEffectParam HitEffectParam = new HitEffectParam();
  
		public HitSEParam HitSEParam = new HitSEParam();

        public PointLightParam pointLightParam = new PointLightParam();
        public RadialBlurParam radialBlurParam = new RadialBlurParam();

        /// <summary>
        /// A field not assigned here keeps its initializer value in the clone, so a new field must
        /// be added here to survive cloning. Dir and Pos are Vector3 structs and copy by value, the
        /// pawn and squads are shared references, and the lists get new containers.
        /// </summary>
        public BattleDamageInfo Clone()
        {

            BattleDamageInfo clone = new BattleDamageInfo();

            clone.PawnType = this.PawnType;
            clone.DamageAmount = this.DamageAmount;
            clone.damageType = this.damageType;
            clone.IsDeath = this.IsDeath;
            clone.MaxHpDec = this.MaxHpDec;
            clone.Weakness = this.Weakness;

            clone.DropSkillAuraAmount = this.DropSkillAuraAmount;

            foreach (var bufInfo in this.bufInfos)
            {
                clone.bufInfos.Add(bufInfo.Clone());
            }

            // New lists holding the same IDs, so adding or removing entries on either side leaves
            // the other alone.
            clone.clearedBufs = new List<BufID>(this.clearedBufs);
			clone.AddedAbnormalStates = new List<AbnormalStateID>(this.AddedAbnormalStates);
			clone.ResistedAbnormalStates = new List<AbnormalStateID>(this.ResistedAbnormalStates);
			clone.CuredAbnormalStates = new List<AbnormalStateID>(this.CuredAbnormalStates);
            clone.characterTypeEffectsAtk = new List<UInt32>(this.characterTypeEffectsAtk);
            clone.characterTypeEffectsDef = new List<UInt32>(this.characterTypeEffectsDef);

            clone.SkillGaugeRecoverAmountBySkill = this.SkillGaugeRecoverAmountBySkill;
            clone.TraitAddedSkillGauge = this.TraitAddedSkillGauge;

            clone.From = this.From;
            clone.FromSquad = this.FromSquad;
            clone.TargetSquad = this.TargetSquad;
            clone.Dir = this.Dir;
            clone.Pos = this.Pos;
			
            if(this.TriggeredBattleParametersByReceiver != null)
            {
                clone.TriggeredBattleParametersByReceiver = new List<TraitBattleParameter>(TriggeredBattleParametersByReceiver);    
            }			
            
            // A null combo info stays null in the copy; otherwise the copy gets its own from
            // ActiveSkillComboInfo.Clone.
            if(this.activeSkillComboInfo != null)
            {
                clone.activeSkillComboInfo = this.activeSkillComboInfo.Clone();
            }
            
            clone.ImpactPower = this.ImpactPower;

            clone.BlowOff = this.BlowOff;

            clone.Slomo = this.Slomo;

            clone.IsImpulse = this.IsImpulse;

            clone.IsCureReaction = this.IsCureReaction;
            clone.IsDamageOverTimeSideEffectSkill = this.IsDamageOverTimeSideEffectSkill;

            // Called without null checks, so each of these params must be non-null when Clone
            // runs; the field initializers provide that until one is set to null.
            clone.HitEffectParam = this.HitEffectParam.Clone();
            clone.HitSEParam = this.HitSEParam.Clone();
            clone.CamShakeParam = this.CamShakeParam.Clone();

            clone.pointLightParam = this.pointLightParam.Clone();
            clone.radialBlurParam = this.radialBlurParam.Clone();

            return clone;
        }

        /// <summary>
        /// Joins the scalar fields into one line, then appends the buff entries and the combo info.
        /// </summary>
        public override string ToString()
        {
            string description = "PawnType: " + PawnType +
                        " DamageAmount: " + DamageAmount +
                        " DamageType: " + damageType +
                        " IsDeath: " + IsDeath +
                        " MaxHpDec: " + MaxHpDec +
                        " Weakness: " + Weakness +
                        " clearedBufs: " + clearedBufs +
                        " DropSkillAuraAmount: " + DropSkillAuraAmount +
                        " AddedAbnormalStates: " + AddedAbnormalStates +
                        " ResistedAbnormalStates: " + ResistedAbnormalStates +
                        " CuredAbnormalStates: " + CuredAbnormalStates +
                        "characterTypeEffectsAtk: " + characterTypeEffectsAtk +
                        "characterTypeEffectsDef: " + characterTypeEffectsDef +
                        " SkillGaugeRecoverAmountBySkill: " + SkillGaugeRecoverAmountBySkill +
                        " TraitAddedSkillGauge: " + TraitAddedSkillGauge +
                        " From: " + From +
                        " FromSquad: " + FromSquad +
                        " TargetSquad: " + TargetSquad +
                        " Dir: " + Dir +
                        " Pos: " + Pos +
                        " ImpactPower: " + ImpactPower +
                        " BlowOff: " + BlowOff +
                        " CamShakeParam: " + CamShakeParam +
                        " Slomo: " + Slomo +
                        " IsImpulse: " + IsImpulse +
                        " HitEffect: " + HitEffectParam +
                        " HitSE: " + HitSEParam +
                        " PointLightParam: " + pointLightParam +
                        " RadialBlurParam: " + radialBlurParam;
						
			// Each buff adds its ID and coefficient, in list order.
			foreach (var bufInfo in this.bufInfos)
            {
                description += " BufInfo ID : " + bufInfo.bufID;
                description += " BufInfo Coeff : " + bufInfo.coeff;
            }
			
            // Combo count, index and type are appended only when combo info is set.
            if(activeSkillComboInfo != null)
            {
                description += " ActiveSkillComboInfo.comboCount : " + activeSkillComboInfo.comboCount;
                description += " ActiveSkillComboInfo.comboIndex : " + activeSkillComboInfo.comboIndex;
                description += " ActiveSkillComboInfo.comboType : " + activeSkillComboInfo.comboType;
            }

            return description;
        }
    }
}
