using UnityEngine;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// A screen shown as if it were a scene of its own over the former one, which hands it a
	/// screen shot of itself to draw behind.
	/// </summary>
	public interface IFakeSceneHandler
	{
		void SetFormerSceneScreenShot(Texture2D screenShot);
	}
}
