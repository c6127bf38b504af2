using UnityEngine;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// A character's bust-up picture on the UITexture beside it.
	/// </summary>
	[RequireComponent(typeof(UITexture))]
	public class CharacterBustUp : GameBehaviour
	{
		/// <summary>
		/// Shows the bust-up of characterID, cut out by its mask, with a new material.
		/// </summary>
		public void SetTexture(uint characterID)
		{
			IResourceCache cache = CachedResourceManager.Instance.ResourceCache;
			Material material = new Material(Shader.Find("Landetix/CharacterDetail/2MaskedColoredFaded"));
			material.SetTexture("_MainTex", cache.GetResource<Texture2D>(Path.Character.BustUpStill(characterID)));
			material.SetTexture("_MaskTex", cache.GetResource<Texture2D>(Path.Character.BustUpStillMask(characterID)));
			GetComponent<UITexture>().material = material;
		}
	}
}
