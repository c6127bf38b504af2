/*
 * Picks an enhancement efficiency by a weighted random draw over up to three outcomes from the
 * schedule master entry. The master is not loaded at construction; Initialize runs the injected
 * callback, which is expected to set Master. Without a master, every draw gives Success at 1.0,
 * Notification is false and both timestamps are zero.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

namespace Landetix.Model.Character.Enhancement
{
    public class CharacterEnhancementEfficiencyScheduleModel : IEnhancementEfficiencyStrategy
    {
        CharacterEnhancementEfficiencyScheduleMasterEntry master = null;
        Action<CharacterEnhancementEfficiencyScheduleModel> masterInitializer = null;

        /// <summary>
        /// Required because Initialize invokes the callback without checking it.
        /// </summary>
        public CharacterEnhancementEfficiencyScheduleModel(Action<CharacterEnhancementEfficiencyScheduleModel> masterInitializer){
            if(masterInitializer == null){
                throw new ArgumentNullException("masterInitializer");
            }

            this.masterInitializer = masterInitializer;
        }

        private struct Lot{
            public float Weight;
            public EnhancementEfficiency Efficiency;
        }

        /// <summary>
        /// Sum of the three weights, used to turn each weight into a fraction; it is 1 without a
        /// master, so the single fallback lot covers the whole range.
        /// </summary>
        private uint TotalWeight { 
            get {
                if(this.Master==null){
                    return 1;
                }

                uint w = 0;
                w += this.Master.Type1Weight;
                w += this.Master.Type2Weight;
                w += this.Master.Type3Weight;
                return w;
            } 
        }

        public CharacterEnhancementEfficiencyScheduleMasterEntry Master { 
            get {
                return this.master;
            }
            set {

                // Null is accepted, but a non-null entry must have at least one positive weight,
                // since the draw divides each weight by their sum.
                if(value!=null && value.Type1Weight == 0 && value.Type2Weight == 0 && value.Type3Weight == 0){
                    throw new ArgumentOutOfRangeException("value", "All of weight is zero!");
                }
                this.master = value;
            }
        }

        public bool Notification { get { return this.Master != null && this.Master.Notification; } }
        public long OpenedAt { get { return this.Master == null ? 0 : this.Master.OpenedAt; } }
        public long ClosedAt { get { return this.Master == null ? 0 : this.Master.ClosedAt; } }

        public EnhancementEfficiency GetEfficiency(bool isOnMaturePhase){

            // The mature phase skips the draw and gives plain Success at 1.0.
            if(isOnMaturePhase){
                return new EnhancementEfficiency(EnhancementEfficiency.EfficiencyType.Success, 1.0f);
            }

            var totalWeight = this.TotalWeight;
            var lots = new List<Lot>();

            if(this.Master == null){

                global::Debug.LogWarning("No enhancement efficiency schedule master found! Falling into safe mode.");

                var lot = new Lot(){
                    Weight = totalWeight,
                    Efficiency = new EnhancementEfficiency(EnhancementEfficiency.EfficiencyType.Success, 1.0f)
                };
                
                lots.Add(lot);
            }
            else {
                // Zero-weight outcomes are left out, so they can never be drawn.
                if(0 < this.Master.Type1Weight){
                    var lot = new Lot(){
                        Weight = this.Master.Type1Weight,
                        Efficiency = new EnhancementEfficiency(EnhancementEfficiency.EfficiencyType.Success, this.Master.Type1Efficiency)
                    };
                    
                    lots.Add(lot);
                }

                if(0 < this.Master.Type2Weight){
                    var lot = new Lot(){
                        Weight = this.Master.Type2Weight,
                        Efficiency = new EnhancementEfficiency(EnhancementEfficiency.EfficiencyType.BigSuccess, this.Master.Type2Efficiency)
                    };
                    
                    lots.Add(lot);
                }

                if(0 < this.Master.Type3Weight){
                    var lot = new Lot(){
                        Weight = this.Master.Type3Weight,
                        Efficiency = new EnhancementEfficiency(EnhancementEfficiency.EfficiencyType.UltraSuccess, this.Master.Type3Efficiency)
                    };
                    
                    lots.Add(lot);
                }
            }

            var dice = new System.Random();
            var number = (float)dice.NextDouble();
            float cumulativeWeightSum = 0.0f;

            // Each lot claims a slice of [0,1] sized weight/total. With weights 3, 1 and 0 the
            // total is 4, the lots end at 0.75 and 1.0, and a roll of 0.8 returns BigSuccess.
            foreach(var l in lots){
                cumulativeWeightSum += l.Weight / totalWeight;                    
                if(number <= cumulativeWeightSum){
                    return l.Efficiency;
                }
            }

            // Covers a roll left just above the final cumulative sum by float rounding; the last
            // lot takes it.
            return lots[lots.Count-1].Efficiency;
        }

        public void Initialize(){
            this.masterInitializer(this);
        }
    }
}
