/*
 * Shows and hides a UIWidget by fading its alpha and keeps a matching visible flag. Initialize
 * caches the widget and sets the alpha directly, and Start calls it with true if it has not
 * already run. Show fades from 0 to 1 over 0.2 s, and Hide fades from the current alpha to 0 over
 * 0.15 s, each through an iTween value tween awaited in a coroutine. Both methods call back at
 * once if the widget is already in the target state.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Landetix.GameComponent.WarField.Controller {
	public class SpriteController : MonoBehaviour {

		protected UIWidget widget;
		private bool initialized = false;

		/// <summary>
		/// Visible
		/// </summary>
		private bool visible;
		public bool Visible {
			get { return visible; }
			// The setter changes the alpha immediately, with no fade.
			set {
				visible = value;
				UpdateAlpha(value ? 1f : 0f);
			}
		}
		
		// Use this for initialization
		protected virtual void Start(){
			if (! initialized) Initialize(true);
		}
		

		public void Initialize(bool enabled) {
			widget = GetComponent<UIWidget>();
			Visible = enabled;
			initialized = true;
		}
		
		public void Show(Action callback){
			Action onComplete = () => {
				if (callback != null) callback();
				return;
			};

			if (visible)
			{
				onComplete();
				return;
			}

			// The flag is set before the fade begins, so a second Show during the fade calls back
			// at once.
			this.visible = true;
			StartCoroutine(ChangeAlpha(0f,1f, 0.2f, onComplete));
		}
		
		public void Hide(Action callback){
			Action onComplete = () => {
				// Hide clears the flag only after the fade finishes, so a Hide called mid-fade
				// starts another fade.
				this.visible = false;
				if (callback != null) callback();
				return;
			};

			if (! visible)
			{
				onComplete();
				return;
			}

			StartCoroutine(ChangeAlpha(widget.alpha, 0f, 0.15f, onComplete));
		}

		private IEnumerator ChangeAlpha(float from, float to, float duration, Action callback){
			UpdateAlpha(from);
			iTween.EaseType easeType = iTween.EaseType.easeOutQuad;

			Action<float> onUpdate = val => UpdateAlpha(val);
			bool isDone = false;
			Action onComplete = () => { isDone = true; };

			global::iTween.ValueTo(gameObject,global::iTween.Hash(
				"from",from,
				"to",to,
				"easetype",easeType,
				"time",duration,
				"delay",0f,
				"onupdate",onUpdate,
				"oncomplete",onComplete
			));
			
			while (!isDone) {
				yield return null;
			}
			if (callback != null) callback();
		}

		private void UpdateAlpha(float alpha) {
			widget.alpha = alpha;
			// MarkAsChanged makes the widget redraw with the new alpha.
			widget.MarkAsChanged();
		}
}
}
