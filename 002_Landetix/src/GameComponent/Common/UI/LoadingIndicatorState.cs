/*
 * LoadingIndicator's lifecycle, in order: Opened, then Closing, then Closed.
 */
namespace Landetix.GameComponent.Common.UI
{
	public enum LoadingIndicatorState
	{
		Opened,
		Closing,
		Closed,
	}
}
