namespace Landetix.Dao.MasterData
{
	/// <summary> The rows of the attribute master (AttributeMaster) that the game names, numbered as CharacterAttributeModel.Types. </summary>
	public static class UserAttributeMaster
	{
		public enum AttributeID : uint
		{
			MELEE = 2,
			CAVALRY = 3,
			ARCHER = 4,
			GUNNER = 5,
			SUPPORT = 6,
			MERCHANT = 7,
		}
	}
}
