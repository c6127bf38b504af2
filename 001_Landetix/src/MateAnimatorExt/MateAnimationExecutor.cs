namespace MateAnimatorExt
{
	/// <summary>
	/// Who runs the animations of a layout change. PendingExecutor is handed to a grid's
	/// Reposition by the deck editor; nothing shows it running anything, so it holds no work.
	/// </summary>
	public class MateAnimationExecutor
	{
		public static readonly MateAnimationExecutor PendingExecutor = new MateAnimationExecutor();
	}
}
