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
		// The names the battle gives the same choices.
		FullPosition = All,
		XZPlane = XZ_only,
		VERTICAL = Y_only,
		NONE = None,
		// The ground velocity is read while the bone keeps the clip's motion; with the bone, the
		// bone is held back on the ground as with XZPlane.
		Curve,
		CurveAndBone,
	}
}
