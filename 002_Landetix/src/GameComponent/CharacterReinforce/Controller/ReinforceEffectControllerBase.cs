using System;
using System.Collections;
using UnityEngine;
using MateAnimatorExt;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.CharacterReinforce.Controller
{
	/// <summary>
	/// What the enhancement and the evolution result effects share: a take played from its start
	/// until the animation calls OnAnimationFinished, the camera shake and background requests the
	/// animation keys through the On* methods, and the tap that then finishes the effect.
	/// </summary>
	public abstract class ReinforceEffectControllerBase : GameBehaviour
	{
		public delegate void CameraShakeHandler(float horizontalMagnitude, float verticalMagnitude, float frequency, float duration, float attenuationRate);

		[SerializeField]
		private AnimatorData mainAnimatorData;

		[SerializeField]
		private PropertyResetter propertyResetter;

		[SerializeField]
		private float shakeHorizontalMagnitude = 10f;

		[SerializeField]
		private float shakeVerticalMagnitude = 10f;

		[SerializeField]
		private float shakeFrequency = 30f;

		[SerializeField]
		private float shakeDuration = 0.5f;

		[SerializeField]
		private float shakeAttenuationRate = 0.9f;

		private bool animationFinished;

		private bool tappable;

		public event CameraShakeHandler CameraShakeRequested = delegate {};

		public event Action CameraShakeCancelRequested = delegate {};

		public event Action BackgroundZoomOutRequested = delegate {};

		public event Action Finished = delegate {};

		/// <summary> Nothing is loaded ahead: the thumbnails load when the effect is played. </summary>
		public IEnumerator GetInitializer()
		{
			yield break;
		}

		/// <summary> Plays the take from its start and waits for its end; from then on a tap finishes the effect. </summary>
		protected IEnumerator PlayTake(string takeName)
		{
			this.animationFinished = false;
			this.tappable = false;
			this.mainAnimatorData.Stop();
			this.mainAnimatorData.PlayAtFrame(takeName, 0f, false);
			while (!this.animationFinished)
			{
				yield return null;
			}
			this.tappable = true;
		}

		/// <summary>
		/// Stops the take and restores what it changed, so the next playback starts from the
		/// initial state.
		/// </summary>
		public void FinalizeAnimation()
		{
			this.mainAnimatorData.Stop();
			this.CameraShakeCancelRequested();
			this.propertyResetter.Reset();
		}

		protected static void SetThumbnail(IResourceCache resourceCache, UITexture texture, uint characterID)
		{
			texture.mainTexture = null;
			resourceCache.GetResourceAsync<Texture2D>(Landetix.Library.Resource.Path.Character.Thumbnail(characterID), loaded =>
			{
				texture.mainTexture = loaded;
			});
		}

		public void OnShakeStarted()
		{
			this.CameraShakeRequested(this.shakeHorizontalMagnitude, this.shakeVerticalMagnitude, this.shakeFrequency, this.shakeDuration, this.shakeAttenuationRate);
		}

		public void OnShakeEnded()
		{
			this.CameraShakeCancelRequested();
		}

		public virtual void OnResultShown()
		{
			this.BackgroundZoomOutRequested();
		}

		public void OnAnimationFinished()
		{
			this.animationFinished = true;
		}

		public void OnTapped()
		{
			if (this.tappable)
			{
				this.tappable = false;
				this.Finished();
			}
		}
	}
}
