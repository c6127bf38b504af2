/*
 * Character type effect whose detail entry supplies Value. CharacterTypeEffectApplicationModel
 * adds up Value across all such effects, and ToString appends it to the base text.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.CharacterType
{
	public class AbnormalStateCausingModel : AbstractCharacterTypeEffectBase
	{
        private AbnormalStateCausingMasterEntry detailMaster;
		
		public AbnormalStateCausingModel(CharacterTypeEffectMasterEntry master, AbnormalStateCausingMasterEntry detailMaster) : base(master)
		{
            this.detailMaster = detailMaster;
		}
		
		public uint Value
        {
            get { return this.detailMaster.Value; }
		}

		public override string ToString()
		{
			return base.ToString() + string.Format("[AbnormalStateCausingModel: Value={0}]", Value);
		}
	}
}
