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
		// The battle's other choices.
		VERTICAL = 4,
		HORIZONTAL = 5,
	}
}
