using Landetix.Dao;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Clan
{
	public class ClanBuilder
	{
		/// <summary>
		/// Throws when the clan master holds no row for the ID, as every character names a clan.
		/// </summary>
		public ClanModel BuildByClanID(uint clanID)
		{
			ClanMasterEntry entry = DaoFacade.GetDao<ClanMaster>().GetEntry(clanID.ToString()) as ClanMasterEntry;
			if (entry == null)
			{
				throw new System.Exception("ClanMasterEntry not found: " + clanID);
			}
			return new ClanModel(entry);
		}
	}
}
