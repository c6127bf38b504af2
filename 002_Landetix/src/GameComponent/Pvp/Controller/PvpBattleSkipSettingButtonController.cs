/*
 * Shows and toggles the PvP skip-battle setting on a two-state button. Initialize copies the
 * current value from the IPvpUserSetting into the on and off widgets, with the caption text
 * hidden. A click starts OnClickRoutine, which blocks touches, asks the setting to toggle, and
 * waits for its callback. If the value changed, it plays the "ButtonSkipIn" clip on the matching
 * animation. The caption is visible only while that clip plays.
 */
using System.Collections;
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Pvp.Model;

namespace Landetix.GameComponent.Pvp.Controller {
	public class PvpBattleSkipSettingButtonController : GameBehaviour {
		[SerializeField] private AnimatedAlpha skipOnWidgetAnimatedAlpha;
		[SerializeField] private AnimatedAlpha skipOffWidgetAnimatedAlpha;
		[SerializeField] private Animation skipOnAnimation;
		[SerializeField] private Animation skipOffAnimation;
		[SerializeField] private UISprite skipOnButtonSprite;
		[SerializeField] private UISprite skipOffButtonSprite;
		[SerializeField] private AnimatedAlpha skipOnTextAnimatedAlpha;
		[SerializeField] private AnimatedAlpha skipOffTextAnimatedAlpha;
		
		/// <summary>
		/// Stays null until Initialize runs, and OnClickButton ignores clicks while it is null.
		/// </summary>
		private IPvpUserSetting userSetting;
		private UICompositeButtonSpriteColor uiCompositeButtonSpriteColor;

		public void Initialize(IPvpUserSetting userSetting) {
			this.userSetting = userSetting;
			this.uiCompositeButtonSpriteColor = GetComponent<UICompositeButtonSpriteColor>();

			// Only one of the on and off widgets and sprites is visible at a time, and both
			// captions start at alpha 0.
			bool skip = this.userSetting.IsSkipBattleEnabled;
			if (skip) {
				this.skipOnWidgetAnimatedAlpha.alpha = 1f;
				this.skipOnButtonSprite.enabled = true;
				this.skipOnTextAnimatedAlpha.alpha = 0f;
				this.skipOffWidgetAnimatedAlpha.alpha = 0f;
				this.skipOffButtonSprite.enabled = false;
				this.skipOffTextAnimatedAlpha.alpha = 0f;
			} else {
				this.skipOnWidgetAnimatedAlpha.alpha = 0f;
				this.skipOnButtonSprite.enabled = false;
				this.skipOnTextAnimatedAlpha.alpha = 0f;
				this.skipOffWidgetAnimatedAlpha.alpha = 1f;
				this.skipOffButtonSprite.enabled = true;
				this.skipOffTextAnimatedAlpha.alpha = 0f;
			}
		}

		public void OnClickButton() {
			if (this.userSetting == null) {
				return;
			}

			StartCoroutine(OnClickRoutine());
		}

		public IEnumerator OnClickRoutine() {
			string touchGuardKey = "PvpBattleSkipSettingButtonController.OnClickRoutine";
			TouchGuardManager.Guard(touchGuardKey);

			// The value is read before toggling so the visuals change only when the setting really
			// flipped. A failed toggle leaves the button as it was.
			bool lastEnabled = this.userSetting.IsSkipBattleEnabled;

			bool toggling = true;
			this.userSetting.ToggleSkipBattle((result) => {
				if (result) {
					Debug.Log("Skip battle toggled.");
				} else{
					Debug.LogWarning("Can't toggle skip battle");
				}
				toggling = false;
			});

			// Polls once per frame until the callback clears the flag, so touches stay guarded
			// until ToggleSkipBattle invokes its callback.
			while (toggling) {
				yield return null;
			}

			bool enabled = this.userSetting.IsSkipBattleEnabled;

			if (lastEnabled != enabled) {
				Animation anim = null;
				if (enabled) {
					this.skipOnWidgetAnimatedAlpha.alpha = 1f;
					this.skipOnButtonSprite.enabled = true;
					this.skipOnTextAnimatedAlpha.alpha = 1f;
					this.skipOffWidgetAnimatedAlpha.alpha = 0f;
					this.skipOffButtonSprite.enabled = false;
					this.skipOffTextAnimatedAlpha.alpha = 0f;
					anim = skipOnAnimation;
				} else {
					this.skipOnWidgetAnimatedAlpha.alpha = 0f;
					this.skipOnButtonSprite.enabled = false;
					this.skipOnTextAnimatedAlpha.alpha = 0f;
					this.skipOffWidgetAnimatedAlpha.alpha = 1f;
					this.skipOffButtonSprite.enabled = true;
					this.skipOffTextAnimatedAlpha.alpha = 1f;
					anim = skipOffAnimation;
				}

				string clipName = "ButtonSkipIn";
				anim.Play(clipName);

				// The wait also ends if the Animation component is disabled, so a disabled
				// animation does not keep the touch guard up.
				while (anim.enabled && anim.IsPlaying(clipName)) {
					yield return null;
				}

				// Hides the caption of the state just shown, which returns it to the resting look
				// that Initialize sets.
				if (enabled) {
					this.skipOnTextAnimatedAlpha.alpha = 0f;
				} else {
					this.skipOffTextAnimatedAlpha.alpha = 0f;
				}
			}

			TouchGuardManager.Unguard(touchGuardKey);
		}

		/// <summary>
		/// Depends on Initialize, because the UICompositeButtonSpriteColor reference is fetched
		/// there.
		/// </summary>
		public void ForceUpdateCompositeButtonSpriteColor(){
			this.uiCompositeButtonSpriteColor.UpdateColorOfSprites();
		}
	}
}
