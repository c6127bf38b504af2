/*
 * Builds a CureModel by looking up the CureMaster detail entry keyed by the effect master's ID as
 * a string and pairing it with that master entry.
 */
namespace Landetix.Model.Character.CharacterType
{
	public class CureBuilder : ICharacterTypeEffectBuilder
	{
		public CureBuilder ()
		{
		}
		#region ICharacterTypeEffectBuilder implementation
		public ICharacterTypeEffect BuildByCharacterTypeEffectMaster (Landetix.Dao.MasterData.CharacterTypeEffectMasterEntry master)
		{
			Landetix.Dao.MasterData.CureMaster masterDao = DaoFacade.GetDao<Landetix.Dao.MasterData.CureMaster>();
            Landetix.Dao.MasterData.CureMasterEntry detailMaster = (Landetix.Dao.MasterData.CureMasterEntry)masterDao.GetEntry(master.ID.ToString());
			return new CureModel(master, detailMaster);
		}
		#endregion
	}
}
