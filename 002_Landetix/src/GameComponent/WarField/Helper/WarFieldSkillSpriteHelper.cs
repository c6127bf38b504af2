using UnityEngine;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.WarField.Helper
{
	/// <summary>
	/// Puts a war field skill's images on sprites, from the resource cache.
	/// </summary>
	public class WarFieldSkillSpriteHelper
	{
		private IResourceCache resourceCache;

		public WarFieldSkillSpriteHelper(IResourceCache resourceCache)
		{
			this.resourceCache = resourceCache;
		}

		/// <summary>
		/// The label a skill's effect shows over the units, the whole texture of the skill's image.
		/// </summary>
		public void LoadEffectLabelSprite(UI2DSprite sprite, uint imageID)
		{
			Load(sprite, string.Format("Textures/WarField/Skill/EffectLabel/{0}", imageID));
		}

		/// <summary>
		/// The skill's own image, the whole texture (the rank up popup shows it beside the description).
		/// </summary>
		public void LoadSprite(UI2DSprite sprite, uint imageID)
		{
			Load(sprite, string.Format("Textures/WarField/Skill/{0}", imageID));
		}

		private void Load(UI2DSprite sprite, string path)
		{
			Texture2D texture = resourceCache.GetResource<Texture2D>(path);
			if (texture == null)
			{
				Debug.LogWarning("No texture loaded: " + path);
				return;
			}
			sprite.sprite2D = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
		}
	}
}
