namespace Landetix.Dao.PlayerData
{
	/// <summary>
	/// Read-only view: neither the facility ID nor its level has a setter here.
	/// </summary>
	public interface IUserFacilityLevel
	{
		/// <summary>
		/// 施設IDを取得する
		/// </summary>
		int FacilityID { get; }

		/// <summary>
		/// 施設のレベルを取得する
		/// </summary>
		int FacilityLevel { get; }
	}
}
