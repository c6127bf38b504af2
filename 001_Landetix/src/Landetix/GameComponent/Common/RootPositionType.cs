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
		// The battle's other choices.
		VERTICAL = 5,
		Curve = 6,
		CurveAndBone = 7,
	}
}
