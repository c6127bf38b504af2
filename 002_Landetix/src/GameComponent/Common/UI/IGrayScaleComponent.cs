namespace Landetix.GameComponent.Common.UI
{
	/// <summary> A widget that can be shown grayed (and scaled), and shown as it was again. </summary>
	public interface IGrayScaleComponent
	{
		void Apply(float scaleFactor = 1.0f, float grayScaleFactor = 0.0f);

		void Revert();
	}
}
