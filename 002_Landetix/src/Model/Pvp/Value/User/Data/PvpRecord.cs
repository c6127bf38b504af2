namespace Landetix.Model.Pvp.Value.User.Data
{
	/// <summary>
	/// A player's PvP record, held by PvpBattleResultModel for each side. Nothing reads a member of
	/// it, so it has none.
	/// </summary>
	public class PvpRecord
	{
	}
}
