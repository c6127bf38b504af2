/*
 * Gives UI sprites a character image drawn through masking shaders. It takes the image and its
 * mask from a resource cache by character ID. The thumbnail variant uses one mask. The circle
 * thumbnail adds a shared white-circle texture as a second mask, and the bust-up variant uses a
 * second mask supplied by the caller. The shaders and circle texture are looked up lazily once and
 * then reused by every call, while each call builds a fresh material for its sprite.
 */
using UnityEngine;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.NPCWarField.Helper {
	public class CharacterSpriteHelper {
		IResourceCache resourceCache;
		Shader maskedSpriteShader;
		Shader doubleMaskedSpriteShader;
		Texture2D circleMaskTexture;

		public CharacterSpriteHelper(IResourceCache resourceCache) {
			this.resourceCache = resourceCache;
		}

		/// <summary>
		/// Cached after the first lookup; Shader.Find returns null when no shader has that name, so
		/// a failed lookup is tried again on the next access.
		/// </summary>
		Shader MaskedSpriteShader {
			get {
				if (maskedSpriteShader == null) {
					maskedSpriteShader = Shader.Find("Landetix/WarField/MaskedSprite");
				}
				return maskedSpriteShader;
			}
		}

		Shader DoubleMaskedSpriteShader {
			get {
				if (doubleMaskedSpriteShader == null) {
					doubleMaskedSpriteShader = Shader.Find("Landetix/WarField/DoubleMaskedSprite");
				}
				return doubleMaskedSpriteShader;
			}
		}

		/// <summary>
		/// Unity's == null also treats a destroyed texture as missing, so an unloaded texture is
		/// loaded again from Resources.
		/// </summary>
		Texture2D CircleMaskTexture {
			get {
				if (circleMaskTexture == null) {
					circleMaskTexture = Resources.Load<Texture2D>("Textures/WarField/Unit/WhiteCircle128");
				}
				return circleMaskTexture;
			}
		}

		public void LoadThumbnail(UI2DSprite characterSprite, uint characterID) {
			var material = new Material(MaskedSpriteShader);
			var cachePath = Path.Character.Thumbnail(characterID);
			var mainTex   = resourceCache.GetResource<Texture2D>(cachePath);
			// A missing texture is only logged, and the sprite and its main texture stay unset.
			if (mainTex == null) {
				Debug.LogWarning("No texture loaded: " + cachePath);
			} else {
				var rect      = new Rect(0f, 0f, mainTex.width, mainTex.height);
				// Uses the whole texture, a centred pivot and 100 pixels per unit.
				var sprite    = Sprite.Create(mainTex, rect, new Vector2(0.5f, 0.5f), 100);
				characterSprite.sprite2D = sprite;
				material.SetTexture("_MainTex", mainTex);
			}

			var maskPath = Path.Character.ThumbnailMask(characterID);
			var maskTex = resourceCache.GetResource<Texture2D>(maskPath);
			if (maskTex == null) {
				Debug.LogWarning("No texture loaded: " + maskPath);
			}
			// Set even when the lookup failed, so the material then gets a null mask.
			material.SetTexture("_MaskTex", maskTex);
			characterSprite.material = material;
		}

		/// <summary>
		/// Works like LoadThumbnail, except the double-mask shader also applies the shared circle
		/// texture as a second mask.
		/// </summary>
		public void LoadCircleThumbnail(UI2DSprite characterSprite, uint characterID) {
			var material = new Material(DoubleMaskedSpriteShader);
			var cachePath = Path.Character.Thumbnail(characterID);
			var mainTex   = resourceCache.GetResource<Texture2D>(cachePath);
			if (mainTex == null) {
				Debug.LogWarning("No texture loaded: " + cachePath);
			} else {
				var rect      = new Rect(0f, 0f, mainTex.width, mainTex.height);
				var sprite    = Sprite.Create(mainTex, rect, new Vector2(0.5f, 0.5f), 100);
				characterSprite.sprite2D = sprite;
				material.SetTexture("_MainTex", mainTex);
			}

			var maskPath = Path.Character.ThumbnailMask(characterID);
			var maskTex = resourceCache.GetResource<Texture2D>(maskPath);
			if (maskTex == null) {
				Debug.LogWarning("No texture loaded: " + maskPath);
			}
			material.SetTexture("_MaskTex", maskTex);
			// The circle texture is loaded once and shared by every material this helper creates.
			material.SetTexture("_SecondMaskTex", CircleMaskTexture);
			characterSprite.material = material;
		}

		/// <summary>
		/// Uses the bust-up still and its own mask, plus the caller's maskTexture as the second
		/// mask, which is assigned as given even when null.
		/// </summary>
		public void LoadBustUpWithMask(UI2DSprite characterSprite, uint characterID, Texture2D maskTexture) {
			var material = new Material(DoubleMaskedSpriteShader);
			var cachePath = Path.Character.BustUpStill(characterID);
			var mainTex   = resourceCache.GetResource<Texture2D>(cachePath);
			if (mainTex == null) {
				Debug.LogWarning("No texture loaded: " + cachePath);
			} else {
				var rect      = new Rect(0f, 0f, mainTex.width, mainTex.height);
				var sprite    = Sprite.Create(mainTex, rect, new Vector2(0.5f, 0.5f), 100);
				characterSprite.sprite2D = sprite;
				material.SetTexture("_MainTex", mainTex);
			}

			var maskPath = Path.Character.BustUpStillMask(characterID);
			var maskTex = resourceCache.GetResource<Texture2D>(maskPath);
			if (maskTex == null) {
				Debug.LogWarning("No texture loaded: " + maskPath);
			}
			material.SetTexture("_MaskTex", maskTex);
			material.SetTexture("_SecondMaskTex", maskTexture);
			characterSprite.material = material;
		}
	}
}
