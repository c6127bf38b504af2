namespace Landetix.Model.Pvp.Value.User.Data
{
	/// <summary>
	/// Held by PvpBattleResultModel for a battle's opponent. Nothing names its values, so it has none.
	/// </summary>
	public enum OpponentControlType
	{
	}
}
