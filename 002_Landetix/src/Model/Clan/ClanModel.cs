using Landetix.Dao.MasterData;

namespace Landetix.Model.Clan
{
	/// <summary>
	/// Read-only view of one clan master row: the clan a character belongs to.
	/// </summary>
	public class ClanModel
	{
		private readonly ClanMasterEntry clanMaster;

		public ClanModel(ClanMasterEntry clanMaster)
		{
			this.clanMaster = clanMaster;
		}

		public uint ID
		{
			get { return clanMaster.ID; }
		}

		public string Name
		{
			get { return clanMaster.Name; }
		}
	}
}
