/*
 * Parameter fluctuation effect: the shared effect master data plus a detail entry naming the
 * parameter, the amount and the operator.
 */
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

namespace Landetix.Model.Character.CharacterType
{
    public class ParameterFluctuationModel : AbstractCharacterTypeEffectBase 
    {
        public ParameterFluctuationModel (CharacterTypeEffectMasterEntry master, ParameterFluctuationMasterEntry detailMaster) : base(master)
        {
            this.detailMaster = detailMaster;
            // Computed once here from the detail TypeID; C# enum casts do not check the value, so
            // an undefined number still yields a Properties value.
            ParameterType = (CharacterModel.Properties)this.detailMaster.TypeID;
        }

        ParameterFluctuationMasterEntry detailMaster { get; set; }
        public CharacterModel.Properties ParameterType { get; private set; }
        public float Value { get { return this.detailMaster.Value; } }
        public CharacterTypeEffectOperatorTypes OperatorType { get { return (CharacterTypeEffectOperatorTypes)this.detailMaster.OperatorType; } }

        public override string ToString()
        {
            return string.Format ("[ParameterRelativeFluctuationModel: ParameterType={0}, Value={1}]", ParameterType, Value);
        }

    }
}
