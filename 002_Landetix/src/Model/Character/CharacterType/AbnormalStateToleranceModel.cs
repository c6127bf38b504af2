/*
 * Character type effect that raises tolerance to one abnormal state. AbnormalStateID selects the
 * state it applies to, and Value is the amount CharacterTypeEffectApplicationModel adds for a
 * matching ID before capping the total at 100.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.CharacterType
{
	public class AbnormalStateToleranceModel : AbstractCharacterTypeEffectBase
	{
        private AbnormalStateToleranceMasterEntry detailMaster;
		
        public AbnormalStateToleranceModel(CharacterTypeEffectMasterEntry master, AbnormalStateToleranceMasterEntry detailMaster) : base(master)
		{
            this.detailMaster = detailMaster;
		}

        public uint AbnormalStateID
		{
            get { return this.detailMaster.AbnormalStateID; }
		}

		public
		uint Value {
            get { return this.detailMaster.Value; }
		}

		public override string ToString()
		{
			return base.ToString() + string.Format("[AbnormalStateToleranceModel: Value={0}]", Value);
		}
	}
}
