using UnityEngine;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	/// <summary>
	/// The centre character of a scenario cut scene: LoadCutScene shows the bust-up still of the
	/// given character on the texture under this object.
	/// </summary>
	public class ScenarioCharacterController : GameBehaviour
	{
		public void LoadCutScene(uint characterID)
		{
			string path = Path.Character.BustUpStill(characterID);
			Texture2D texture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(path);
			if (texture == null) {
				Debug.LogWarning("No texture loaded: " + path);
			}
			GetComponentInChildren<UITexture>().mainTexture = texture;
		}
	}
}
