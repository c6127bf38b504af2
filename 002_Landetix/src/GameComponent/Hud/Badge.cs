namespace Landetix.GameComponent.Hud
{
	/// <summary>
	/// A count badge on a button: the global menu badge (hidden at 0, "！" for -1, at most 99).
	/// </summary>
	public class Badge : GlobalMenuBadge
	{
	}
}
