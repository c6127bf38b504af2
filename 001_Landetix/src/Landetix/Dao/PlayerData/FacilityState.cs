namespace Landetix.Dao.PlayerData
{
	/// <summary>
	/// 状態 0:空き地, 1:建設中, 2:建設完了, 3:生成中, 4:保管中, 5:生成完了, 6:再建築完了
	/// </summary>
	public enum FacilityState
	{
		/// <summary>
		/// vacancy is zero, so a default state reads as an empty lot.
		/// </summary>
		vacancy = 0,
		building = 1,
		finishBuilding = 2,
		generating = 3,
		storing = 4,
		finishStoring = 5,
		finishRebuilding = 6,
	}
}
