namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// Values are implicit from 0, so All is the default and reordering renumbers the members.
	/// </summary>
	public enum RootPositionType
	{
		All,
		XZ_only,
		Y_only,
		Ignore,
		None,
	}
}
