/*
 * Shows a PvP background texture on its own camera, loading textures through the supplied resource
 * cache. Initialize must come first: it stores the cache, enables the camera and hides the
 * texture. Setup then binds an IPvpBackground and loads its current texture without showing it.
 * ShowBackground fades the texture in from transparent. ChangeBackground switches to a new path
 * when the background reports one and disposes the previous texture.
 */
using UnityEngine;
using System;

using Landetix.Model;
using Landetix.Library.Resource;

using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpBackgroundUIRootController : GameBehaviour
	{
		[SerializeField]
		private Camera	backgroundUIRootCamera;

		[SerializeField]
		private	UITexture	backgroundTexture;

		private	IResourceCache	resourceCache;

		private	IPvpBackground	background;

		/// <summary>
		/// Path of the texture now assigned, which ChangeBackground compares against to skip
		/// reloading the same texture; it is null until Setup finds a path.
		/// </summary>
		private	string			currentBackgroundTexturePath;

		[SerializeField]
		private float				fadeInDuration = 2f / 15;

		/// <value>The background texture.</value>
		public UITexture BackgroundTexture {
			get { return backgroundTexture; }
		}

		/// <summary>
		/// Initialize the specified resourceCache.
		/// </summary>
		/// <param name="resourceCache">Resource cache.</param>
		public void Initialize(IResourceCache resourceCache)
		{
			this.resourceCache = resourceCache;

			backgroundUIRootCamera.enabled = true;

			backgroundTexture.enabled = false;

			currentBackgroundTexturePath = null;
		}

		/// <summary>
		/// Setup the specified background.
		/// </summary>
		/// <param name="background">Background.</param>
		public void Setup(IPvpBackground background)
		{
			this.background = background;

			string texturePath = background.GetCurrentTexturePath(false);
			currentBackgroundTexturePath = texturePath;
			if (texturePath != null)
			{
				Texture2D texture2d = resourceCache.GetResource<Texture2D>(texturePath);
				backgroundTexture.mainTexture = texture2d;
			}
		}

		/// <summary>
		/// Shows the background.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void ShowBackground(Action callback)
		{
			backgroundTexture.enabled = true;
			// Alpha is reset to zero so the tween always starts from fully transparent, even on a
			// repeated call.
			backgroundTexture.alpha = 0f;

			TweenAlpha tweenAlpha = TweenAlpha.Begin(
				backgroundTexture.gameObject,
				fadeInDuration,
				1f);

			tweenAlpha.SetOnFinished(() =>
			{
				if (callback != null) {
					callback();
				}
				return;
			});
		}

		public void ChangeBackground()
		{
			string texturePath = background.GetCurrentTexturePath(true);
			if (texturePath != null)
			{
				if (texturePath != currentBackgroundTexturePath) {
					string previousTexturePath = currentBackgroundTexturePath;

					currentBackgroundTexturePath = texturePath;

					Texture2D texture2d = resourceCache.GetResource<Texture2D>(texturePath);
					backgroundTexture.mainTexture = texture2d;

					// テクスチャが排他的リソースである場合に、Dispose しないと
					// UITexture.mainTexture は null になる。
					resourceCache.DisposeResource(previousTexturePath);
				}
			}
		}
	}
}
