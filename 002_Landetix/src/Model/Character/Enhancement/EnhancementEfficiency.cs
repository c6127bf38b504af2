/*
 * Result of an enhancement draw: an outcome tier and its efficiency value. A default instance has
 * type 0, which matches none of the three tiers.
 */
namespace Landetix.Model.Character.Enhancement
{
    public struct EnhancementEfficiency{
        public float efficiency;
        public EfficiencyType type;

        public EnhancementEfficiency(EfficiencyType efficiencyType, float efficiency){
            this.type = efficiencyType;
            this.efficiency = efficiency;
        }

        public enum EfficiencyType : byte{
            Success = 1,
            BigSuccess = 2,
            UltraSuccess = 3
        }   
    }
}
