/*
 * Slides this footer option button between an off-screen local x of -300 and x 0 with a short
 * ease-out tween, and switches it between a locked and an unlocked look. Initialize must run
 * before the other methods, because they all use the GameObject, Transform and UIButton it caches.
 * Setup activates the object for a moment so that Lock or Unlock can reach the lock buttons, then
 * restores the previous active state. Show activates the object and slides it in, while Hide
 * slides it out and deactivates it once the slide ends; both go through Move, which builds the
 * tween and chains the finish callback.
 */
using System;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Tutorial;
using UnityEngine;

namespace Landetix.GameComponent.Hud
{
    public class FooterWarFieldOptionButton : GameBehaviour
    {
        /// <summary>
        /// Local x where the button rests while hidden; Show, Hide and HideImmediately keep the
        /// current y and force z to 0.
        /// </summary>
        private const float WarFieldOptionOutPosition = -300f;

        /// <summary>
        /// These follow the button's lock state, but Lock and Unlock only touch them while the
        /// object is active in the hierarchy.
        /// </summary>
        [SerializeField] private LockButton[] lockButtons = null;
        [SerializeField] private Balloon balloon = null;
        [SerializeField] private UILabel scenarioTypeLabel = null;

        private GameObject cachedGO = null;
        private Transform cachedTransform = null;
        private UIButton button = null;

        /// <summary>
        /// Locked and unlocked labels both use a white top; the locked bottom is grey (146 of 255)
        /// and the unlocked bottom is pale yellow.
        /// </summary>
        private static readonly Color LockedLabelTopColor    = new Color(1, 1, 1);
        private static readonly Color LockedLabelBottomColor = new Color(146 / 255.0f, 146 / 255.0f, 146 / 255.0f);
        private static readonly Color UnlockedLabelTopColor    = new Color(1, 1, 1);
        private static readonly Color UnlockedLabelBottomColor = new Color(1, 240 / 255.0f, 120 / 255.0f);

        public void Initialize()
        {
            cachedGO = gameObject;
            cachedTransform = transform;
            button = GetComponent<UIButton>();
        }

        public void Setup(bool isLocked, string balloonMessage = null, bool isBalloonTappable = false, Action onTapBalloon = null)
        {
            // The active state is saved so that the forced activation below can be undone at the
            // end of Setup.
            var isActiveOrigin = cachedGO.activeSelf;
            cachedGO.SetActive(true);

            if (balloon == null)
            {
                // Without a balloon the balloon arguments cannot be applied, so only a warning is
                // logged; calls that leave those arguments at their defaults log nothing.
                if (!string.IsNullOrEmpty(balloonMessage) || isBalloonTappable || onTapBalloon != null)
                {
                    Debug.LogWarning("Could not setup Balloon! Balloon is null.");
                }
            }
            else
            {
                balloon.Setup(balloonMessage, isBalloonTappable, onTapBalloon);
            }

            if (isLocked)
            {
                Lock();
            }
            else
            {
                Unlock();
            }

            cachedGO.SetActive(isActiveOrigin);
        }

        private void Lock()
        {
            // A disabled UIButton ignores taps, so a locked button cannot be pressed.
            button.isEnabled = false;

            if (cachedGO.activeInHierarchy)
            {
                foreach (var lockButton in lockButtons)
                {
                    lockButton.Lock();
                }
            }

            scenarioTypeLabel.gradientTop = LockedLabelTopColor;
            scenarioTypeLabel.gradientBottom = LockedLabelBottomColor;
        }

        private void Unlock()
        {
            button.isEnabled = true;

            if (cachedGO.activeInHierarchy)
            {
                foreach (var lockButton in lockButtons)
                {
                    lockButton.Unlock();
                }
            }

            scenarioTypeLabel.gradientTop = UnlockedLabelTopColor;
            scenarioTypeLabel.gradientBottom = UnlockedLabelBottomColor;
        }

        public void Show(float animationDelay = 0.0f, Action onFinish = null)
        {
            cachedGO.SetActive(true);

            // Both ends of the slide keep the button's current y, so only x changes, from -300 to
            // 0.
            var start = new Vector3(WarFieldOptionOutPosition, cachedTransform.localPosition.y, 0f);
            var end = new Vector3(0f, cachedTransform.localPosition.y, 0f);

            // The balloon appears only after the slide-in ends, and only when it already holds a
            // message; the caller's onFinish runs first, then balloon.Show.
            if (balloon != null && !string.IsNullOrEmpty(balloon.Message))
            {
                if (onFinish == null)
                {
                    onFinish = () => {};
                }

                onFinish += () =>
                {
                    balloon.Show();
                };
            }

            Move(start, end, animationDelay, onFinish);
        }

        public void Hide(float animationDelay = 0.0f, Action onFinish = null)
        {
            var start = new Vector3(0f, cachedTransform.localPosition.y, 0f);
            var end = new Vector3(WarFieldOptionOutPosition, cachedTransform.localPosition.y, 0f);

            if (onFinish == null)
            {
                onFinish = () => {};
            }

            // Deactivation is appended after the caller's callback, so the object stays visible
            // until the slide-out tween ends.
            onFinish += () =>
            {
                cachedGO.SetActive(false);
            };

            // The balloon is hidden at the start of the slide, not when it ends.
            if (balloon != null)
            {
                balloon.Hide();
            }

            Move(start, end, animationDelay, onFinish);
        }

        public void HideImmediately()
        {
            // Jumps straight to the hidden position with no tween, and runs no callbacks.
            cachedTransform.localPosition = new Vector3(WarFieldOptionOutPosition, cachedTransform.localPosition.y, 0f);
            cachedGO.SetActive(false);
        }

        private void Move(Vector3 start, Vector3 end, float animationDelay, Action onFinish)
        {
            // The tween lasts 0.15 seconds and targets end; from is then set to start, so the
            // slide begins at the given point and not wherever the button currently sits.
            var tweenPosition = TweenPosition.Begin(cachedGO, 0.15f, end);
            tweenPosition.from = start;
            tweenPosition.method = UITweener.Method.EaseOut;
            tweenPosition.delay = animationDelay;

            tweenPosition.SetOnFinished(() =>
            {
                // The widget tree is invalidated after the move and before the caller's onFinish
                // runs.
                UIMisc.InvalidateRecurrsively(cachedGO);

                if (onFinish != null)
                {
                    onFinish();
                }
            });
        }
    }
}
