using UnityEngine;

namespace Landetix.GameComponent.Tutorial
{
	/// <summary>
	/// The tutorial's camera layer: a UI root with its own camera on an isolated layer, under
	/// which the tutorial puts its messages so that they draw above the screen being taught.
	/// </summary>
	public class TutorialCameraLayerController : GameBehaviour
	{
		/// <summary>
		/// Adds an instance of prefab under this layer, on this layer's own layer.
		/// </summary>
		public GameObject AddNGUIChild(GameObject prefab)
		{
			GameObject child = NGUITools.AddChild(gameObject, prefab);
			NGUITools.SetLayer(child, gameObject.layer);
			return child;
		}
	}
}
