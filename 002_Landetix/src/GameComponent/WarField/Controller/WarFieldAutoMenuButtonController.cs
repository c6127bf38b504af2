/*
 * Drives the war-field menu button that also serves as an auto-mode indicator: it shows either the
 * menu widget or the auto widget depending on the player's IsAuto flag, and plays a looping blink
 * on the luster sprite while auto is on. Initialize must run first; it wires the button's Click to
 * the supplied onClick and adds the matching unsubscribe to the destroy event that OnDestroy
 * raises. ShowButton, HideButton and HideAuto run coroutines that wait for the button animation or
 * alpha tween to finish before invoking their callbacks. A separate cancel collider forwards taps
 * to onClick only while the player is auto.
 */
namespace Landetix.GameComponent.WarField.Controller
{
    using Landetix.GameComponent.WarField.Model;
    using System;
    using System.Collections;
    using UnityEngine;

    public class WarFieldAutoMenuButtonController : GameBehaviour
    {
        [SerializeField]
        private UIWidget menuWidget;
        [SerializeField]
        private UIWidget autoWidget;
        [SerializeField]
        private ButtonController menuButtonController;
        [SerializeField]
        private UISprite autoLusterSprite;
        [SerializeField]
        private Animation autoLusterAnimation;
        [SerializeField]
        private UIButton cancelButton;
        [SerializeField]
        private Collider cancelButtonCollider;
        private Action onClick;
        private IPlayer player;
        private bool isTutorial;

        /// <summary>
        /// Collects cleanup actions added by Initialize; it starts with an empty delegate so
        /// OnDestroy can invoke it without a null check even if Initialize never ran.
        /// </summary>
        private event Action destroy = delegate {
        };

        private void OnDestroy()
        {
            this.destroy();
        }

        public void Initialize(IPlayer player, bool isTutorial, Action onClick)
        {
            this.player = player;
            this.isTutorial = isTutorial;
            this.onClick = onClick;
            this.menuButtonController.Initialize(false);
            this.menuButtonController.Visible = true;
            // In tutorial mode the button starts disabled, and EnableButton never turns it back
            // on.
            if (this.isTutorial)
            {
                this.DisableButton();
            }
            this.menuButtonController.Click += new Action(this.OnClickButton);
            // The unsubscribe builds a new delegate for the same method and target, which delegate
            // equality treats as the handler added above, so the removal matches.
            this.destroy += () => this.menuButtonController.Click -= new Action(this.OnClickButton);
            // PingPong makes the blink run back and forth continuously instead of stopping after
            // one pass.
            this.autoLusterAnimation["AutoOffLuster@Blink"].wrapMode = WrapMode.PingPong;
            // The luster sprite and cancel collider start off; ShowButton and EnableButton turn
            // them on when the player is auto.
            this.autoLusterSprite.enabled = false;
            this.cancelButtonCollider.enabled = false;
        }

        public void ShowButton(Action callback)
        {
            base.StartCoroutine(this.ShowButtonRoutine(callback));
        }

        private IEnumerator ShowButtonRoutine(Action callback)
        {
            // IsAuto decides which widget is visible by swapping alphas between 0 and 1;
            // MarkAsChanged makes each widget redraw with its new alpha.
            if (this.player.IsAuto)
            {
                this.menuWidget.alpha = 0f;
                this.menuWidget.MarkAsChanged();
                this.autoWidget.alpha = 1f;
                this.autoWidget.MarkAsChanged();
            }
            else
            {
                this.menuWidget.alpha = 1f;
                this.menuWidget.MarkAsChanged();
                this.autoWidget.alpha = 0f;
                this.autoWidget.MarkAsChanged();
            }
            bool isPlaying = true;
            // Polls each frame until the button's show animation reports completion through this
            // callback.
            this.menuButtonController.Show(delegate {
                isPlaying = false;
            });
            while (isPlaying)
            {
                yield return null;
            }
            // IsAuto is read again after the show animation, and the blink starts only if the
            // player is still auto at that point.
            if (this.player.IsAuto)
            {
                base.StartCoroutine(this.StartAutoLusterRoutine(null));
            }
            if (callback != null)
            {
                callback();
            }
        }

        public void HideButton(Action callback)
        {
            base.StartCoroutine(this.HideButtonRoutine(callback));
        }

        private IEnumerator HideButtonRoutine(Action callback)
        {
            bool isPlaying = true;
            this.menuButtonController.Hide(delegate {
                isPlaying = false;
            });
            while (isPlaying)
            {
                yield return null;
            }
            base.StopCoroutine(this.StopAutoLusterRoutine(null));
            if (callback != null)
            {
                callback();
            }
        }

        public void HideAuto(Action callback)
        {
            base.StartCoroutine(this.HideAutoRoutine(callback));
        }

        private IEnumerator HideAutoRoutine(Action callback)
        {
            // Both tweens use the same duration and start together, so only the menu tween's
            // finish is awaited.
            float duration = 0.13333334f;
            TweenAlpha.Begin(this.autoWidget.gameObject, duration, 0f);
            bool isPlaying = true;
            TweenAlpha alpha = TweenAlpha.Begin(this.menuWidget.gameObject, duration, 1f);
            alpha.SetOnFinished(delegate {
                isPlaying = false;
            });
            while (isPlaying)
            {
                yield return null;
            }
            // After the fade back to the menu widget, the blink clip is stopped and the Animation
            // component disabled.
            base.StartCoroutine(this.StopAutoLusterRoutine(null));
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Tutorial mode keeps both the button and cancel collider as they are; otherwise the
        /// cancel collider follows IsAuto, so it takes taps only while the auto widget is meant to
        /// be shown.
        /// </summary>
        public void EnableButton()
        {
            if (!this.isTutorial)
            {
                this.menuButtonController.Enabled = true;
                if (this.player.IsAuto)
                {
                    this.cancelButtonCollider.enabled = true;
                }
                else
                {
                    this.cancelButtonCollider.enabled = false;
                }
            }
        }

        public void DisableButton()
        {
            this.menuButtonController.Enabled = false;
            this.cancelButtonCollider.enabled = false;
        }

        public void EnableCancelButton()
        {
            this.cancelButtonCollider.enabled = true;
        }

        public void DisableCancelButton()
        {
            this.cancelButtonCollider.enabled = false;
        }

        private void OnClickButton()
        {
            this.onClick();
        }

        /// <summary>
        /// A cancel tap goes to the same onClick as the menu button, but only while the player is
        /// auto; otherwise it is ignored.
        /// </summary>
        public void OnClickCancelButton()
        {
            if (this.player.IsAuto)
            {
                this.onClick();
            }
        }

        /// <summary>
        /// Contains no yield before the end, so all of its work happens in the first step run by
        /// StartCoroutine; Play is skipped while the clip is already playing so the blink is not
        /// restarted.
        /// </summary>
        private IEnumerator StartAutoLusterRoutine(Action callback)
        {
            this.autoLusterSprite.enabled = true;
            this.autoLusterAnimation.enabled = true;
            if (!this.autoLusterAnimation.IsPlaying("AutoOffLuster@Blink"))
            {
                this.autoLusterAnimation.Play("AutoOffLuster@Blink");
            }
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        /// <summary>
        /// Stops the clip only when the component is enabled and playing it, then disables the
        /// Animation component in every case.
        /// </summary>
        private IEnumerator StopAutoLusterRoutine(Action callback)
        {
            if (this.autoLusterAnimation.enabled && this.autoLusterAnimation.IsPlaying("AutoOffLuster@Blink"))
            {
                this.autoLusterAnimation.Stop("AutoOffLuster@Blink");
            }
            this.autoLusterAnimation.enabled = false;
            if (callback != null)
            {
                callback();
            }
            yield break;
        }
    }
}
