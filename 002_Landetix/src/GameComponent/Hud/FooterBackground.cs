/*
 * Gives the footer's two cloud layers their own materials with a cloud and a mask texture on
 * Start, then scales the clouds with NGUI TweenScale when the footer opens or closes. Open grows
 * both clouds to their configured maximum scale, and the front cloud waits tweenDelayOnOpen. Close
 * shrinks both to zero, and the back cloud waits tweenDelayOnClose. The layers therefore appear
 * back to front and disappear front to back.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.Library;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.Hud
{
	public class FooterBackground : GameBehaviour
	{
		[SerializeField]
		private GameObject backCloudObj;
		[SerializeField]
		private GameObject frontCloudObj;

		[SerializeField]
		private float backCloudObjMaxScale;
		[SerializeField]
		private float frontCloudObjMaxScale;

		[SerializeField]
		private float tweenDurationOnOpen;
		[SerializeField]
		private float tweenDelayOnOpen;
		[SerializeField]
		private float tweenDurationOnClose;
		[SerializeField]
		private float tweenDelayOnClose;


		private void Start()
		{
			IResourceCache cache = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache;

			UITexture backCloudTex = backCloudObj.GetComponent <UITexture> ();
			// Copying the current material gives each cloud its own instance, so setting textures
			// below does not change a material that other UITextures share.
			Material backCloudMat = new Material (backCloudTex.material);
			Texture backCloudTexture = cache.GetResource<Texture> ("Textures/Hud/cloud01.png");
			Texture backCloudMaskTexture = cache.GetResource <Texture> ("Textures/Hud/cloud01_mask.png");
			// The shader on the copied material is expected to read both _MainTex and _MaskTex.
			backCloudMat.SetTexture ("_MainTex", backCloudTexture);
			backCloudMat.SetTexture ("_MaskTex", backCloudMaskTexture);
			backCloudTex.material = backCloudMat;

			UITexture frontCloudTex = frontCloudObj.GetComponent <UITexture> ();
			Material frontCloudMat = new Material (frontCloudTex.material);
			Texture frontCloudTexture = cache.GetResource<Texture> ("Textures/Hud/cloud02.png");
			Texture frontCloudMaskTexture = cache.GetResource<Texture> ("Textures/Hud/cloud02_mask.png");
			frontCloudMat.SetTexture ("_MainTex", frontCloudTexture);
			frontCloudMat.SetTexture ("_MaskTex", frontCloudMaskTexture);
			frontCloudTex.material = frontCloudMat;
		}

		public void Open()
		{
			// Vector3(x, y) leaves z at 0, and TweenScale.Begin tweens from the object's current
			// scale, so calling Open in the middle of a Close continues from wherever the cloud
			// has shrunk to.
			TweenScale tweenScale1 = TweenScale.Begin (backCloudObj, tweenDurationOnOpen, new Vector3 (backCloudObjMaxScale, backCloudObjMaxScale));
			tweenScale1.method = UITweener.Method.EaseOut;
			tweenScale1.delay = 0;

			TweenScale tweenScale2 = TweenScale.Begin (frontCloudObj, tweenDurationOnOpen, new Vector3 (frontCloudObjMaxScale, frontCloudObjMaxScale));
			tweenScale2.method = UITweener.Method.EaseOut;
			// For example, with a tweenDelayOnOpen of 0.1 the back cloud has been growing for a
			// tenth of a second when the front one starts.
			tweenScale2.delay = tweenDelayOnOpen;
		}

		public void Close()
		{
			// Both clouds collapse fully to zero scale. Here the front cloud starts at once and
			// the back one follows after tweenDelayOnClose.
			TweenScale tweenScale1 = TweenScale.Begin (backCloudObj, tweenDurationOnClose, Vector3.zero);
			tweenScale1.method = UITweener.Method.EaseOut;
			tweenScale1.delay = tweenDelayOnClose;

			TweenScale tweenScale2 = TweenScale.Begin (frontCloudObj, tweenDurationOnClose, Vector3.zero);
			tweenScale2.method = UITweener.Method.EaseOut;
			tweenScale2.delay = 0;
		}
	}
}
