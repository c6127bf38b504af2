/*
 * Drives one unit's button on the war field. Initialize finds the overlay sprites under the
 * "Button" child and hides them, and subscribes click and long-tap handlers; a null unit instead
 * becomes an inert empty frame. The public Show* and Hide* methods start coroutines that fade
 * overlays in or out with TweenAlpha and count pending tweens down to zero. Each routine clears
 * onClick first and only assigns the next click action after its fades finish, then invokes the
 * caller's callback. A per-frame loop pulses the current-unit indicator until
 * StopCurrentIndication clears playCurrentIndication. The UI root's input lock gates every click
 * and long tap.
 */
using UnityEngine;
using System;
using System.Collections;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.NPCWarField.Helper;
using Landetix.GameComponent.WarField.Helper;

namespace Landetix.GameComponent.WarField.Controller
{
    public class UnitButtonController : GameBehaviour
    {
        /// <summary>
        /// These sprite fields are found in Initialize and stay null until it runs; characterSprite
        /// and attributeSprite also stay null for an empty slot.
        /// </summary>
        private UI2DSprite characterSprite;
        private UISprite attributeSprite;
        private UISprite currentIndicationSprite;
        private UISprite actionCompletedIconSprite;
        private UISprite actionCompletedMaskSprite;
        private UISprite recoverEmptyLifeIconSprite;
        private UISprite emptyLifeMaskSprite;
        private UISprite emptySprite;
        private UISprite switchIconSprite;
    
        private UIButton uiButton;
        private ButtonController buttonController;
        /// <summary>
        /// Null marks an empty slot; Initialize, Enable and the sprite updates branch on it.
        /// </summary>
        private IUnit unit;
        /// <summary>
        /// The action a click currently performs; null makes clicks do nothing. Each Show/Hide
        /// routine nulls it at its start and may assign a new one at its end.
        /// </summary>
        private Action onClick;
        private Action onLongTap;
        private WarFieldController warFieldController;
        private IWarField warField;
        /// <summary>
        /// Loop flag for PlayCurrentIndicationRoutine, cleared by StopCurrentIndicationRoutine so
        /// the pulse loop exits on its next resume.
        /// </summary>
        private bool playCurrentIndication;

        public bool Visible {
            get {
                return buttonController.Visible;
            }
            set {
                buttonController.Visible = value;
            }
        }

        /// <summary>
        /// Starts with an empty lambda so OnDestroy can invoke it without a null check; Initialize
        /// appends the matching unsubscribe for each ButtonController subscription.
        /// </summary>
        private event Action destroy = () => {};

		private void OnDestroy() {
			destroy();
		}
  	
        /// <summary>
        /// Must run before any other public member, since they all dereference fields assigned
        /// here.
        /// </summary>
        public void Initialize(IUnit unit, WarFieldController warFieldController) {
            this.unit = unit;
            this.warFieldController = warFieldController;
            warField = warFieldController.WarField;
			
            Transform buttonTransform = transform.FindChild("Button");
            uiButton = buttonTransform.GetComponent<UIButton>();
			// The predicate accepts every entry, so all delegates already on the UIButton's own
			// onClick list are removed.
			uiButton.onClick.RemoveAll(ed => true);
            currentIndicationSprite = buttonTransform.FindChild("CurrentIndication").GetComponent<UISprite>();
            actionCompletedIconSprite = buttonTransform.FindChild("ActionCompletedIcon").GetComponent<UISprite>();
            actionCompletedMaskSprite = buttonTransform.FindChild("ActionCompletedMask").GetComponent<UISprite>();
            recoverEmptyLifeIconSprite = buttonTransform.FindChild("RecoverEmptyLifeIcon").GetComponent<UISprite>();
            emptyLifeMaskSprite = buttonTransform.FindChild("EmptyLifeMask").GetComponent<UISprite>();

            // A zero-duration tween sets alpha to 0 at once, so every overlay starts hidden; later
            // routines test alpha > 0 to decide whether a fade-out is needed.
            TweenAlpha.Begin(currentIndicationSprite.gameObject, 0f, 0f);
            TweenAlpha.Begin(actionCompletedIconSprite.gameObject, 0f, 0f);
            TweenAlpha.Begin(actionCompletedMaskSprite.gameObject, 0f, 0f);
            TweenAlpha.Begin(recoverEmptyLifeIconSprite.gameObject, 0f, 0f);
            TweenAlpha.Begin(emptyLifeMaskSprite.gameObject, 0f, 0f);

            ButtonController buttonController = GetComponentInChildren<ButtonController>();
            this.buttonController = buttonController;
            buttonController.Initialize(false);
            // Empty slot: the frame switches to the empty sprite and every other sprite under
            // Button is deactivated. The collider is turned off, and no handlers are subscribed,
            // so destroy stays a no-op.
            if (unit == null) {
                UISprite frameSprite = buttonTransform.FindChild("Frame").GetComponent<UISprite>();
                frameSprite.spriteName = "UnitButtonEmptyFrame";
                
                UIBasicSprite[] sprites = buttonTransform.GetComponentsInChildren<UIBasicSprite>();
                Array.ForEach(sprites, delegate(UIBasicSprite sprite) {
                    if (sprite.gameObject != buttonTransform.gameObject && sprite.gameObject != frameSprite.gameObject) {
                        sprite.gameObject.SetActive(false);
                    }
                });

                uiButton.GetComponent<BoxCollider>().enabled = false;
            } else {
                buttonController.Click += OnClick;
                destroy += () => buttonController.Click -= OnClick;
                buttonController.LongTap += OnLongTap;
                destroy += () => buttonController.LongTap -= OnLongTap;

                // Runs after OnLongTap has locked input. In manual play it opens the status screen
                // for this unit and puts the UIButton back to Normal in the callback passed to
                // Show; when the user side is on auto it only releases the lock.
                onLongTap = () => {
                    if (warField.GetPlayerBySide(Side.User).IsAuto == false) {
                        UnitStatusController controller = warFieldController.UIRootController.UnitStatusController;
                        controller.HideHudBeforeShow = true;
                        controller.HideFooterBeforeShow = true;
                        controller.ShowBackgroundOnShow = true;
                        controller.Show(this.unit, () => {
                            GetComponentInChildren<UIButton>().SetState(UIButtonColor.State.Normal, true);
                        }, null);
					} else {
                        warFieldController.UIRootController.UnlockInput();
                    }
                };

                characterSprite = buttonTransform.FindChild("Character").GetComponent<UI2DSprite>();
                UpdateCharacterSprite();
                attributeSprite = buttonTransform.FindChild("AttributeMark").GetComponent<UISprite>();
                UpdateAttributeSprite();
            }
        }

        private void OnClick() {
			// Clicks arriving while the UI root holds the input lock are dropped rather than
			// queued.
			if (this.warFieldController.UIRootController.IsInputLocked) {
				return;
			}
            if (onClick != null) {
                onClick();
            }
        }

        private void OnLongTap() {
			if (this.warFieldController.UIRootController.IsInputLocked) {
				return;
			}
            if (onLongTap != null) {
                // The lock is taken before onLongTap runs so no further click or long tap gets
                // through while the status screen opens.
                warFieldController.UIRootController.LockInput();
				onLongTap();
            }
        }

        public void Show(Action callback) {
            StartCoroutine(ShowRoutine(callback));
        }
  		
        /// <summary>
        /// Polls once per frame until buttonController.Show reports completion; if that callback
        /// fires synchronously, the loop is skipped and the callback runs in the same frame.
        /// </summary>
        private IEnumerator ShowRoutine(Action callback) {
            bool showing = true;
            buttonController.Show(() => {
                showing = false;
            });
            while (showing) {
                yield return null;
            }
			
            if (callback != null) {
                callback();
            }
        }

        public void Hide(Action callback) {
            StartCoroutine(HideRoutine(callback));
        }

        /// <summary>
        /// Same wait pattern as ShowRoutine, driven by buttonController.Hide.
        /// </summary>
        private IEnumerator HideRoutine(Action callback) {
            bool hiding = true;
            buttonController.Hide(() => {
                hiding = false;
            });
            while (hiding) {
                yield return null;
            }
			
            if (callback != null) {
                callback();
            }
        }

        public void Enable() {
            buttonController.Enabled = true;
            // For an empty slot the collider is switched off again after enabling, so the slot
            // still cannot be pressed.
            if (unit == null) {
                uiButton.GetComponent<BoxCollider>().enabled = false;
            }
            // Visible overlays are tinted to match the button's enabled or disabled color.
            Color color = uiButton.defaultColor;
            ChangeIconColor(color);
        }

        public void Disable() {
            buttonController.Enabled = false;
            Color color = uiButton.disabledColor;
            ChangeIconColor(color);
        }

        public void UpdateCharacterSprite() {
            if (characterSprite != null) {
                CharacterSpriteHelper spriteHelper = new CharacterSpriteHelper(this.warFieldController.ResourceCache);
                // Does nothing when characterSprite is null, as for an empty slot; otherwise loads
                // the thumbnail of the unit's main character through the controller's resource
                // cache.
                spriteHelper.LoadThumbnail(characterSprite, unit.MainCharacter.CharacterID);
            }
        }

        public void UpdateAttributeSprite() {
            if (attributeSprite != null) {
                // Builds the sprite name from the attribute ID, e.g. AttributeID 3 gives
                // "AttributeMark3".
                attributeSprite.spriteName = string.Format("AttributeMark{0}", unit.MainCharacter.AttributeID.ToString());
            }
        }

        /// <summary>
        /// Only overlays with alpha above 0 are tinted, each over 0.2 seconds; hidden overlays keep
        /// their previous color.
        /// </summary>
        private void ChangeIconColor(Color color) {
            if (currentIndicationSprite.alpha > 0f) {
                TweenColor.Begin(currentIndicationSprite.gameObject, 0.2f, color);
            }
            if (actionCompletedIconSprite.alpha > 0f) {
                TweenColor.Begin(actionCompletedIconSprite.gameObject, 0.2f, color);
            }
            if (actionCompletedMaskSprite.alpha > 0f) {
                TweenColor.Begin(actionCompletedMaskSprite.gameObject, 0.2f, color);
            }
            if (recoverEmptyLifeIconSprite.alpha > 0f) {
                TweenColor.Begin(recoverEmptyLifeIconSprite.gameObject, 0.2f, color);
            }
            if (emptyLifeMaskSprite.alpha > 0f) {
                TweenColor.Begin(emptyLifeMaskSprite.gameObject, 0.2f, color);
            }
        }
		
        private void PlayCurrentIndication() {
            StartCoroutine(PlayCurrentIndicationRoutine());
        }
        private IEnumerator PlayCurrentIndicationRoutine() {
            playCurrentIndication = true;

            // Resets the color to white but keeps the current alpha, so starting the pulse causes
            // no visible jump.
            float alpha = currentIndicationSprite.color.a;
            Color color = Color.white;
            color.a = alpha;
            currentIndicationSprite.color = color;
            
            while (playCurrentIndication) {
                // Each frame a zero-duration tween sets alpha to the rate read from
                // UnitSetController, so the pulse shape comes from that shared value rather than
                // from this button.
                TweenAlpha.Begin(currentIndicationSprite.gameObject, 0f, warFieldController.UnitSetController.CurrentAnimationRate);
                yield return null;
            }
        }

        private void StopCurrentIndication(Action callback) {
            StartCoroutine(StopCurrentIndicationRoutine(callback));
        }
        private IEnumerator StopCurrentIndicationRoutine(Action callback) {
            // Clearing the flag ends the play loop on its next resume; both coroutines touch the
            // same sprite, so the fade below takes over from the pulse.
            playCurrentIndication = false;

            // If the indicator is already hidden, no tween starts and the callback runs
            // synchronously inside StartCoroutine.
            if (currentIndicationSprite.alpha > 0f) {
                int waitingCount = 1;
                TweenAlpha tween = TweenAlpha.Begin(currentIndicationSprite.gameObject, 0.2f, 0f);
                EventDelegate.Set(tween.onFinished, () => {
                    waitingCount--;
                });
                
                while (waitingCount > 0) {
                    yield return null;
                }
            }

            if (callback != null) {
                callback();
            }

        }

        public void ShowCurrent(Action callback) {
            StartCoroutine(ShowCurrentRoutine(callback));
        }
        private IEnumerator ShowCurrentRoutine(Action callback) {
            // Clicks stay disabled for the current unit: nothing assigns onClick at the end of
            // this routine.
            onClick = null;

            int waitingCount = 0;
            // The action-completed icon and mask fade together; each increment comes before its
            // tween, and each onFinished decrements. For example, both fades give a count of 2,
            // and the wait ends when the second tween finishes.
            if (actionCompletedIconSprite.alpha > 0f) {
                waitingCount++;
                TweenAlpha tween = TweenAlpha.Begin(actionCompletedIconSprite.gameObject, 0.2f, 0f);
                waitingCount++;
                TweenAlpha tweenMask = TweenAlpha.Begin(actionCompletedMaskSprite.gameObject, 0.2f, 0f);
                EventDelegate.Set(tween.onFinished, () => {
                    waitingCount--;
                });
                EventDelegate.Set(tweenMask.onFinished, () => {
                    waitingCount--;
                });
            }
            // The pulse starts right away and is not waited for, because it loops until stopped.
            PlayCurrentIndication();

            while (waitingCount > 0) {
                yield return null;
            }
            
            if (callback != null) {
                callback();
            }
        }

        public void ShowSwitch(Action callback) {
            StartCoroutine(ShowSwitchRoutine(callback));
        }
        private IEnumerator ShowSwitchRoutine(Action callback) {
            onClick = null;
            int waitingCount = 0;
            // Completed overlays are cleared before the indicator is stopped, so the two phases
            // run one after the other.
            if (actionCompletedIconSprite.alpha > 0f) {
                waitingCount++;
                TweenAlpha tween = TweenAlpha.Begin(actionCompletedIconSprite.gameObject, 0.2f, 0f);
                waitingCount++;
                TweenAlpha tweenMask = TweenAlpha.Begin(actionCompletedMaskSprite.gameObject, 0.2f, 0f);
                EventDelegate.Set(tween.onFinished, () => {
                    waitingCount--;
                });
                EventDelegate.Set(tweenMask.onFinished, () => {
                    waitingCount--;
                });
                while (waitingCount > 0) {
                    yield return null;
                }
            }
            
            // Incremented before the call because StopCurrentIndication may invoke its callback
            // synchronously; counting afterwards would leave the count at 1 and the loop would
            // never end.
            waitingCount++;
            StopCurrentIndication(() => {
                waitingCount--;
            });
            while (waitingCount > 0) {
                yield return null;
            }
			
            // A switch is only offered after every fade has ended.
            onClick = SwitchToThisUnit;
            if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// The switch action. If ChangeCurrentUnit returns false, input is unlocked again because
        /// nothing will follow that would unlock it.
        /// </summary>
        private void SwitchToThisUnit() {
            // The lock keeps further input out while the field changes the current unit.
            warFieldController.UIRootController.LockInput();
            if (! warField.ChangeCurrentUnit()) {
                warFieldController.UIRootController.UnlockInput();
            }
        }

        public void ShowActionCompleted(Action callback) {
            StartCoroutine(ShowActionCompletedRoutine(callback));
        }
        private IEnumerator ShowActionCompletedRoutine(Action callback) {
            onClick = null;
            
            int waitingCount = 0;
            waitingCount++;
            // The pulse is stopped and fully faded before the action-completed overlays appear.
            StopCurrentIndication(() => {
                waitingCount--;
            });
            
            while (waitingCount > 0) {
                yield return null;
            }
            
            if (actionCompletedIconSprite.alpha <= 1f) {
                waitingCount++;
                // Icon and mask fade in to full alpha over 0.2 seconds; the routine resumes only
                // after both onFinished callbacks have run.
                TweenAlpha tween = TweenAlpha.Begin(actionCompletedIconSprite.gameObject, 0.2f, 1f);
                waitingCount++;
                TweenAlpha tweenMask = TweenAlpha.Begin(actionCompletedMaskSprite.gameObject, 0.2f, 1f);
                EventDelegate.Set(tween.onFinished, () => {
                    waitingCount--;
                });
                EventDelegate.Set(tweenMask.onFinished, () => {
                    waitingCount--;
                });
                while (waitingCount > 0) {
                    yield return null;
                }
            }
            
            if (callback != null) {
                callback();
            }
        }

        public void ShowRecoverEmptyLife(Action callback) {
            StartCoroutine(ShowRecoverEmptyLifeRoutine(callback));
        }
        /// <summary>
        /// Two phases run in sequence: first the pulse stops and the action-completed icon fades
        /// out, then the recovery icon and empty-life mask fade in. Only after both phases does a
        /// click open the recovery confirmation dialog.
        /// </summary>
        private IEnumerator ShowRecoverEmptyLifeRoutine(Action callback) {
            onClick = null;

            {
                int waitingCount = 0;
                waitingCount++; // StopCurrentIndicationのコールバックは即座に呼ばれる可能性があるので、呼び出しより前に置いておかないといけない
                StopCurrentIndication(() => {
                    waitingCount--;
                });
                // Only the completed icon is faded here; the action-completed mask keeps its
                // alpha.
                if (actionCompletedIconSprite.alpha > 0f) {
                    waitingCount++;
                    TweenAlpha tween = TweenAlpha.Begin(actionCompletedIconSprite.gameObject, 0.2f, 0f);
                    EventDelegate.Set(tween.onFinished, () => {
                        waitingCount--;
                    });
                }
            
                while (waitingCount > 0) {
                    yield return null;
                }
            }

            {
                // Both fade-ins always start, so the count begins at 2 instead of being
                // incremented per tween.
                int waitingCount = 2;
                TweenAlpha tween = TweenAlpha.Begin(recoverEmptyLifeIconSprite.gameObject, 0.2f, 1f);
                TweenAlpha tweenMask = TweenAlpha.Begin(emptyLifeMaskSprite.gameObject, 0.2f, 1f);
                EventDelegate.Set(tween.onFinished, () => {
                    waitingCount--;
                });
                EventDelegate.Set(tweenMask.onFinished, () => {
                    waitingCount--;
                });
            
                while (waitingCount > 0) {
                    yield return null;
                }
            }

            onClick = () => {
                ShowRecoverEmptyLifeConfirmationDialog();
            };

            if (callback != null) {
                callback();
            }
        }

        public void HideRecoverEmptyLife(Action callback) {
            StartCoroutine(HideRecoverEmptyLifeRoutine(callback));
        }
        /// <summary>
        /// Fades out the recovery overlays, then picks the follow-up state from the deck. A
        /// non-current unit that can move gets SwitchToThisUnit as its click. A non-current unit
        /// that cannot move gets its action-completed icon back and no click. The current unit gets
        /// neither.
        /// </summary>
        private IEnumerator HideRecoverEmptyLifeRoutine(Action callback) {
            this.onClick = null;

            {
                int waitingCount = 2;
                TweenAlpha tween = TweenAlpha.Begin(recoverEmptyLifeIconSprite.gameObject, 0.2f, 0f);
                TweenAlpha tweenMask = TweenAlpha.Begin(emptyLifeMaskSprite.gameObject, 0.2f, 0f);
                EventDelegate.Set(tween.onFinished, () => {
                    waitingCount--;
                });
                EventDelegate.Set(tweenMask.onFinished, () => {
                    waitingCount--;
                });
            
                while (waitingCount > 0) {
                    yield return null;
                }
            }

            GameObject iconGameObject = null;
            // This local shadows the field; it is copied to this.onClick only after the icon fade,
            // so clicks stay disabled while that fade runs.
            Action onClick = null;
            if (warField.GetPlayerBySide(unit.Side).Deck.CurrentUnit != unit) {
                if (unit.CanMove()) {
                    onClick = SwitchToThisUnit;
                } else {
                    iconGameObject = actionCompletedIconSprite.gameObject;
                }
            }
            if (iconGameObject != null) {
                int waitingCount = 1;
                TweenAlpha tween = TweenAlpha.Begin(iconGameObject, 0.2f, 1f);
                EventDelegate.Set(tween.onFinished, () => {
                    waitingCount--;
                });
            
                while (waitingCount > 0) {
                    yield return null;
                }
            }

            this.onClick = onClick;
            
            if (callback != null) {
                callback();
            }
        }

        private void ShowRecoverEmptyLifeConfirmationDialog() {
            // A click on a unit that is still alive does nothing; for a dead unit, input is locked
            // and the dialog opens in UnitsAliveExist mode with a null callback.
            if (unit.IsAlive() == false) {
                warFieldController.UIRootController.LockInput();
                RecoverEmptyLifeConfirmationDialogController controller = warFieldController.UIRootController.RecoverEmptyLifeConfirmationDialogController;
                controller.ShowBackgroundOnShow = true;
                controller.HideHudBeforeShow = true;
                controller.HideFooterBeforeShow = true;
                controller.DialogTransitionMode = DialogTransitionMode.Normal;
                controller.Show(RecoverEmptyLifeConfirmationDialogController.Mode.UnitsAliveExist, unit, null);
            }
        }
    }
}
