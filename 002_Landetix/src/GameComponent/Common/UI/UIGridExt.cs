using MateAnimatorExt;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// A grid whose Reposition names who runs its animations.
	/// </summary>
	public class UIGridExt : UIGrid
	{
		/// <summary>
		/// Puts every child in its cell at once; nothing shows the executor doing work, so it is
		/// not read.
		/// </summary>
		public void Reposition(MateAnimationExecutor executor)
		{
			Reposition();
		}
	}
}
