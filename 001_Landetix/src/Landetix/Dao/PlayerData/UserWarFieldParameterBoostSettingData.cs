namespace Landetix.Dao.PlayerData
{
	/// <summary>
	/// A parameter boost of a war field setting: which side, clan and attribute it applies to, and the
	/// rates it applies; a null field is not boosted or not restricted.
	/// </summary>
	public class UserWarFieldParameterBoostSettingData : IUserWarFieldParameterBoostSettingData
	{
		public uint? Side { get; set; }

		public uint? ClanID { get; set; }

		public byte? AttributeID { get; set; }

		public float? Life { get; set; }

		public float? Atk { get; set; }

		public float? Def { get; set; }

		public float? Wis { get; set; }
	}
}
