/*
 * Builds an AbnormalStateCausingModel. It fetches the AbnormalStateCausingMaster detail entry
 * keyed by the effect master's ID as a string and pairs that entry with the generic effect entry.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.CharacterType
{
	public class AbnormalStateCausingBuilder : ICharacterTypeEffectBuilder
	{
		public AbnormalStateCausingBuilder ()
		{
		}
		#region ICharacterTypeEffectBuilder implementation
		public ICharacterTypeEffect BuildByCharacterTypeEffectMaster (CharacterTypeEffectMasterEntry master)
		{
			AbnormalStateCausingMaster dao = DaoFacade.GetDao<AbnormalStateCausingMaster>();
			AbnormalStateCausingMasterEntry detailMaster = (AbnormalStateCausingMasterEntry)dao.GetEntry(master.ID.ToString());
			return new AbnormalStateCausingModel(master, detailMaster);
		}
		#endregion
	}
}
