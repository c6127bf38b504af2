/*
 * Animates a single decimal digit with two child sprites: the main sprite shows the current digit,
 * and the sub sprite carries the incoming digit during an increment. Increment wraps 9 to 0 and
 * reports the overflow at once. It then runs a coroutine that fades and lifts the old digit while
 * fading in and shrinking the new one, and swaps the two sprites once all four tweens finish.
 * Assigning Number cancels any running animation, restores both sprites to rest and shows the
 * digit immediately.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI {
	public class UISpriteNumberFigure : GameBehaviour {
		public event Action<uint> FigureOverFlows = _ => {};
		
		public event Action<uint, uint> IncrementingNumberPlaced = (a, b) => {};
		
		public UIAtlas UiAtlas { get; set; }

		public string spriteNameFormat { get; set; }
		
		public uint Figure { get; set; }

		private uint number;
		
		public uint Number {
			get {
				return number;
			}
			set {
				SetNumber (value);
			}
		}
		
		/// <summary>
		/// Follows whichever sprite is currently main, so the value changes after each increment
		/// swap.
		/// </summary>
		public int Width {
			get {
				return uiMainSprite.width;
			}
		}
		
		private int depth;
		private UISprite uiMainSprite;
		private UISprite uiSubSprite;
		private IEnumerator animator;
		
		private void Awake ()
		{
			uiMainSprite = NGUITools.AddChild<UISprite> (gameObject); 
			uiSubSprite = NGUITools.AddChild<UISprite> (gameObject); 
			uiSubSprite.enabled = false;
		}
		
		public void SetDepth (int depth)
		{
			this.depth = depth;
			UpdateDepth ();
		}
		
		public void Increment (Action callback = null)
		{
			var currentNumber = number;
			number++;    
			if (number == 10) {
				number = 0;
				// The carry is raised before this digit's animation starts, so the next place
				// begins animating first.
				FigureOverFlows (Figure);
			}
			// The wrapper clears animator before the caller's callback runs, so IsAnimating is
			// already false inside that callback.
			var _callback = new Action (() => {
				OnFinishedAnimation ();
				if (callback != null) {
					callback ();
				}
			});
			var incrementor = GetIncrementor (currentNumber, number, _callback);
			PlayAnimation (incrementor);
		}
		
		public void Decrement ()
		{
			throw new NotImplementedException ("Not implemented yet!");
		}
		
		private bool IsAnimating ()
		{
			return animator != null;
		}
		
		private void OnFinishedAnimation ()
		{
			animator = null;
		}
		
		private string GetSpriteNameOf (uint number)
		{
			if (number < 0 || 9 < number) {
				throw new ArgumentOutOfRangeException ("number should be ... 0 <= n <= 9 !");
			}
			return string.Format (spriteNameFormat, (int)number);
		}
		
		private void SetNumber (uint number)
		{
			if (number < 0 || 9 < number) {
				throw new ArgumentOutOfRangeException ("number should be ... 0 <= n <= 9 !");
			}
			
			// Stopping the coroutine leaves its tweens behind. They are destroyed and both sprites
			// are reset to rest: main fully visible at the origin, sub transparent.
			if (IsAnimating ()) {								
				StopCoroutine (animator);
				uiMainSprite.alpha = 1f;
				uiMainSprite.gameObject.transform.localPosition = Vector3.zero;
				uiMainSprite.gameObject.transform.localScale = Vector3.one;
				uiSubSprite.alpha = 0f;
				uiSubSprite.gameObject.transform.localPosition = Vector3.zero;
				uiSubSprite.gameObject.transform.localScale = Vector3.one;
				
				var tweens1 = uiMainSprite.gameObject.GetComponentsInChildren<UITweener> ();
				foreach (var tween in tweens1) {
					Destroy (tween);
				}
				
				var tweens2 = uiSubSprite.gameObject.GetComponentsInChildren<UITweener> ();
				foreach (var tween in tweens2) {
					Destroy (tween);
				}
			}
			this.number = number;
			SetNumber (number, uiMainSprite);
		}
		
		/// <summary>
		/// Looks up the digit's sprite by its formatted name and sizes the sprite to that atlas
		/// entry; for example, format "Character{0}" and digit 7 give "Character7".
		/// </summary>
		private void SetNumber (uint number, UISprite sprite)
		{
			if (number < 0 || 9 < number) {
				throw new ArgumentOutOfRangeException ("number should be ... 0 <= n <= 9 !");
			}
			
			var spriteName = GetSpriteNameOf (number);
			var uiSpriteData = UiAtlas.GetSprite (spriteName);
			sprite.atlas = UiAtlas;
			sprite.spriteName = spriteName;
			sprite.SetDimensions (uiSpriteData.width, uiSpriteData.height);
			sprite.ReloadAtlas ();
		}
		
		private void PlayAnimation (IEnumerator animation)
		{
			if (IsAnimating ()) {
				StopCoroutine (animator);
			}
			animator = animation;
			StartCoroutine (animation);
		}
		
		private void OnIncrementedNumberPlaced (uint figure, uint number)
		{
			IncrementingNumberPlaced (figure, number);
		}

		/// <summary>
		/// Because this is an iterator, none of it runs until PlayAnimation starts it as a
		/// coroutine. Each tween bumps currentCount when it finishes, and the loop polls once per
		/// frame until all four have done so.
		/// </summary>
		private IEnumerator GetIncrementor (uint beforeNumber, uint afterNumber, Action callback = null)
		{
			int requiredCount = 0;
			int currentCount = 0;
		
			// prepare for increment animation
			SetNumber (beforeNumber, uiMainSprite);
			requiredCount++;
			uiMainSprite.alpha = 1f;
			var tweenBeforeMinimize = TweenAlpha.Begin (uiMainSprite.gameObject, 0.2f, 0f);
			tweenBeforeMinimize.AddOnFinished (() => {currentCount++;});
		
			requiredCount++;
			uiMainSprite.gameObject.transform.localPosition = Vector3.zero;
			var tweenBefore = TweenPosition.Begin (uiMainSprite.gameObject, 0.2f, new Vector3 (0.0f, 100.0f, 0.0f));
			tweenBefore.AddOnFinished (() => {currentCount++;});
		
			uiSubSprite.enabled = true;
			SetNumber (afterNumber, uiSubSprite);
			requiredCount++;
			uiSubSprite.alpha = 0f;
			var tweenAfterOpacity = TweenAlpha.Begin (uiSubSprite.gameObject, 0.2f, 1f);
			tweenAfterOpacity.AddOnFinished (() => {currentCount++;});
		
			requiredCount++;
			uiSubSprite.gameObject.transform.localScale = new Vector3 (3, 3, 3);
			var tweenAfterScale = TweenScale.Begin (uiSubSprite.gameObject, 0.2f, Vector3.one);
			tweenAfterScale.AddOnFinished (() => {
				currentCount++;
				OnIncrementedNumberPlaced (Figure, afterNumber);
			});
		
			while (currentCount < requiredCount) {
				yield return null;
			}
		
			// The incoming sprite becomes main, and the outgoing one is hidden and recentred to
			// serve as the next sub sprite.
			var tmp = uiMainSprite;
			uiMainSprite.enabled = false;
			uiMainSprite.gameObject.transform.localPosition = Vector3.zero;
			uiMainSprite = uiSubSprite;
			uiSubSprite = tmp;
			UpdateDepth ();
			if (callback != null) {
				callback ();
			}
			yield break;
		}
		
		/// <summary>
		/// The sub sprite draws one step above main, so an incoming digit covers the outgoing one.
		/// </summary>
		private void UpdateDepth ()
		{
			uiMainSprite.depth = depth;
			uiSubSprite.depth = depth + 1;
		}        
	}
}
