namespace Landetix.GameComponent.Common.UI
{
	/// <summary> Where a loading indicator sits on its container. </summary>
	public enum LoadingIndicatorAnchorPos
	{
		Center,
		Top,
		Bottom,
		Left,
		Right,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
	}
}
