/*
 * Blinks a low-life warning when the player's whole deck is at or below a life-ratio threshold.
 * UpdateStatus only recomputes shouldShow. Show acts on it later, and only when Enabled is also
 * true, which Initialize resets to false. isHidden tracks visibility, so repeated Show or Hide
 * calls return at once. Each routine waits for the root fade animation, then fixes the final alpha
 * and calls back.
 */
using System.Collections;
using Landetix.GameComponent.WarField.Model;
using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
	public class LowLifeAlertController : GameBehaviour
	{
		[SerializeField]
		private AnimatedAlpha rootAlpha;
		[SerializeField]
		private Animation rootAnimation;
		[SerializeField]
		private Animation containerAnimation;
		[SerializeField]
		private UISprite image;
		/// <summary>
		/// Deck life ratio at or below which the alert may show.
		/// </summary>
		[SerializeField]
		private float threshold = 0.333f;
		
		public bool Enabled { get; set; }
		
		private bool isHidden = true;
		private IPlayer player;
		private bool isAnchorInitialized;
		private bool shouldShow;
		
		public void Initialize(IPlayer player)
		{
			InitAnchor();
			
			this.player = player;
			// The blink loops, so it runs until HideRoutine stops it.
			containerAnimation["LowLifeAlertBlink"].wrapMode = WrapMode.Loop;
			
			isHidden = true;
			rootAlpha.alpha = 0f;
			shouldShow = false;
			Enabled = false;
		}
		
		/// <summary>
		/// The body runs once per component, even across repeated Initialize calls. It expects a
		/// UIRoot above this object and a UIRect on it.
		/// </summary>
		private void InitAnchor()
		{
			if(isAnchorInitialized)
			{
				return;
			}
			isAnchorInitialized = true;
			
			// ANDROID_HACK:
			// Unityバージョンアップによって生じたレイアウトのブレを直すため UIRootにレイアウトアンカーを設定する。
			// BEGIN
			var uiRoot = GetComponentInParent<UIRoot>();
			var rect = GetComponent<UIRect>();
			rect.SetAnchor(uiRoot.transform);
			rect.UpdateAnchors();
			// ANDROID_HACK END:
		}
		
		public void UpdateStatus()
		{
			shouldShow = ShouldShow();
		}
		
		public void Show(System.Action callback)
		{
			StartCoroutine(ShowRoutine(callback));
		}
		private IEnumerator ShowRoutine(System.Action callback)
		{
			if(!shouldShow || !Enabled)
			{
				if(callback != null)
				{
					callback();
				}
				yield break;
			}
			
			// Already showing: the fade and blink are not restarted.
			if(!isHidden)
			{
				if(callback != null)
				{
					callback();
				}
				yield break;
			}
			
			// Marked visible before animating, so calls arriving during the fade-in return early.
			isHidden = false;
			
			var rootAnimName = "LowLifeAlertFadeIn";
			rootAnimation.Play(rootAnimName);
			
			var containerAnimName = "LowLifeAlertBlink";
			// Restarts the blink from its first frame each time the alert appears.
			containerAnimation[containerAnimName].normalizedTime = 0;
			containerAnimation.Play(containerAnimName);
			
			// Also stops waiting if the Animation component is disabled, so the callback is not
			// held indefinitely.
			while(rootAnimation.enabled && rootAnimation.IsPlaying(rootAnimName))
			{
				yield return null;
			}
			
			rootAlpha.alpha = 1f;
			
			if(callback != null)
			{
				callback();
			}
		}
		
		public void Hide(System.Action callback)
		{
			StartCoroutine(HideRoutine(callback));
		}
		private IEnumerator HideRoutine(System.Action callback)
		{
			if(isHidden)
			{
				if(callback != null)
				{
					callback();
				}
				yield break;
			}
			
			isHidden = true;
			
			var rootAnimName = "LowLifeAlertFadeOut";
			rootAnimation.Play(rootAnimName);
			
			while(rootAnimation.enabled && rootAnimation.IsPlaying(rootAnimName))
			{
				yield return null;
			}
			
			rootAlpha.alpha = 0f;
			
			// The blink stops only after the fade-out, so it keeps animating while fading.
			containerAnimation.Stop("LowLifeAlertBlink");
			
			if(callback != null)
			{
				callback();
			}
		}
		
		private bool ShouldShow()
		{
			uint totalMaxLife = 0;
			uint totalRemainingLife = 0;
			// Sums life over every unit in the deck. For example, 900 remaining of 3000 gives 0.3,
			// which is at or below 0.333 and shows the alert.
			player.Deck.Units.ForEach(unit => {
				totalMaxLife += unit.TotalMaxLife();
				totalRemainingLife += unit.TotalRemainingLife();
			});
			
			var totalLifeRate = 0f;
			// With no maximum life the rate stays 0, so the alert shows for any non-negative
			// threshold.
			if(totalMaxLife > 0)
			{
				totalLifeRate = (float)totalRemainingLife / totalMaxLife;
			}
			
			var shouldShow = totalLifeRate <= threshold;
			
			return shouldShow;
		}
	}
}
