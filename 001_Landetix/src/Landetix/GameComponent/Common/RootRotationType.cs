namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// All is 0 and the default; inserting a member shifts the values after it.
	/// </summary>
	public enum RootRotationType
	{
		All,
		Y_only,
		Ignore,
		None,
		// The names the battle gives the same choices: the turn about the vertical axis is handed
		// on, or the clip's turn is held back.
		VERTICAL = Y_only,
		HORIZONTAL = Ignore,
	}
}
