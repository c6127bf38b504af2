/*
 * Builds an AbnormalStateToleranceModel. The tolerance detail entry is looked up in
 * AbnormalStateToleranceMaster by the effect master's ID converted to a string, so both masters
 * must share IDs. The result wraps both entries.
 */
namespace Landetix.Model.Character.CharacterType
{
	public class AbnormalStateToleranceBuilder : ICharacterTypeEffectBuilder
	{
		public AbnormalStateToleranceBuilder ()
		{
		}
		#region ICharacterTypeEffectBuilder implementation
		public ICharacterTypeEffect BuildByCharacterTypeEffectMaster (Landetix.Dao.MasterData.CharacterTypeEffectMasterEntry master)
		{
			Landetix.Dao.MasterData.AbnormalStateToleranceMaster dao = DaoFacade.GetDao<Landetix.Dao.MasterData.AbnormalStateToleranceMaster>();
			Landetix.Dao.MasterData.AbnormalStateToleranceMasterEntry detailMaster = (Landetix.Dao.MasterData.AbnormalStateToleranceMasterEntry)dao.GetEntry(master.ID.ToString());
			return new AbnormalStateToleranceModel(master, detailMaster);
		}
		#endregion
	}
}
