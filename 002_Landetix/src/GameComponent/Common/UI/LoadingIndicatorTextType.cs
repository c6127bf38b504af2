namespace Landetix.GameComponent.Common.UI
{
	/// <summary> What a loading indicator says it waits for. </summary>
	public enum LoadingIndicatorTextType
	{
		Loading,
		Communicating,
	}
}
