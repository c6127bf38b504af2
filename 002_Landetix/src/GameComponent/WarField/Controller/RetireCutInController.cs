/*
 * Plays the retirement cut-in over the whole screen. Initialize stretches it to the UI root, puts
 * the cached jaggy texture on both edges and records each letter's starting position. Play lifts
 * the letters by offsetForDialog for any take other than "Take1", and PlayThenWait waits a given
 * time after the cut-in ends before calling back.
 */
namespace Landetix.GameComponent.WarField.Controller
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;

	using Landetix.GameComponent.Common;

	public class RetireCutInController : CutInControllerBase
	{
		[SerializeField] private UISprite[] letterSprites;
		[SerializeField] private UITexture leftJaggyTexture;
		[SerializeField] private UITexture rightJaggyTexture;
		/// <summary>
		/// Filled by Initialize and read by Play, so Play needs Initialize first.
		/// </summary>
		private Dictionary<UISprite, Vector3> defaultPositionByLetterSprite;

		[SerializeField] private float offsetForDialog = 260f;

		public override void Initialize(bool canSkip = false)
		{
			UIRoot root = GetComponentInParent<UIRoot>();
			UIWidget widget = GetComponent<UIWidget>();
			// All four anchors follow the root's edges with no offset.
			widget.SetAnchor(root.gameObject);
			widget.leftAnchor.Set(0, 0);
			widget.rightAnchor.Set(1, 0);
			widget.bottomAnchor.Set(0, 0);
			widget.topAnchor.Set(1, 0);

			Texture jaggyTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>("Textures/RetireJaggy.png");
			this.leftJaggyTexture.mainTexture = jaggyTexture;
			this.rightJaggyTexture.mainTexture = jaggyTexture;

			base.Initialize(canSkip);

			defaultPositionByLetterSprite = new Dictionary<UISprite, Vector3>();
			Array.ForEach(letterSprites, (UISprite sprite) => {
				defaultPositionByLetterSprite.Add(sprite, sprite.gameObject.transform.localPosition);
			});
		}

		public override void Play(Action callback)
		{
			// Offsets start from the recorded position, not the current one, so repeated plays do
			// not pile up: a letter at y 10 goes to 270 with the default 260.
			if (TakeName != "Take1") {
				Array.ForEach(letterSprites, (UISprite sprite) => {
					Vector3 position = defaultPositionByLetterSprite[sprite];
					position.y += offsetForDialog;
					sprite.gameObject.transform.localPosition = position;
				});
			}

			base.Play(callback);
		}

		public void PlayThenWait(Action callback, float time)
		{
			StartCoroutine(PlayThenWaitRoutine(callback, time));
		}

		/// <summary>
		/// The local flag is cleared by Play's callback; the loop polls it each frame, then the
		/// extra wait runs.
		/// </summary>
		private IEnumerator PlayThenWaitRoutine(Action callback, float time)
		{
			bool playing = true;

			Play(() => {
				playing = false;
			});

			while (playing) yield return null;

			yield return new WaitForSeconds(time);

			if (callback != null) callback();
		}
	}
}
