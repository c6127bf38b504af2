namespace Landetix.Dao.MasterData
{
	/// <summary> The rows of the attribute master (AttributeMaster) that the game names. </summary>
	public static class UserAttributeMaster
	{
		public enum AttributeID : uint
		{
			MELEE = 1,
			CAVALRY = 2,
			ARCHER = 3,
			GUNNER = 4,
			SUPPORT = 5,
			MERCHANT = 6,
		}
	}
}
