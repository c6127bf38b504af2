namespace Landetix.GameComponent.WarField.Controller {
    using System;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Plays the common parts of a war field dialog: the frame with its content (slid in or out by
    /// the transition mode), the title, the title ornament and, DelayBeforeShowButtons after the
    /// start of showing, the buttons. The callback runs once every clip it started has ended.
    /// </summary>
    public class BasicDialogAnimationController : GameBehaviour {
        [SerializeField]
        private Animation frameAnimation;

        [SerializeField]
        private Animation titleAnimation;

        [SerializeField]
        private Animation titleOrnamentAnimation;

        [SerializeField]
        private Animation buttonsAnimation;

        /// <summary> The title's clip, played whole; a dialog with several titles swaps it. </summary>
        public Animation TitleAnimation { get { return titleAnimation; } set { titleAnimation = value; } }

        public float DelayBeforeShowButtons { get; set; }

        public string TitleOrnamentShowAnimationName { get; set; }

        public string TitleOrnamentHideAnimationName { get; set; }

        private void Awake() {
            TitleOrnamentShowAnimationName = "DialogTitleOrnament@Show";
            TitleOrnamentHideAnimationName = "DialogTitleOrnament@Hide";
        }

        public void Show(DialogTransitionMode mode, Action callback) {
            StartCoroutine(PlayShow(FrameClipName(mode, true), callback));
        }

        /// <summary> Shows all but the frame, whose content the caller animates itself. </summary>
        public void ShowWithoutContent(Action callback) {
            StartCoroutine(PlayShow(null, callback));
        }

        public void Hide(DialogTransitionMode mode, Action callback) {
            StartCoroutine(PlayHide(FrameClipName(mode, false), callback));
        }

        public void Hide(Action callback) {
            Hide(DialogTransitionMode.Normal, callback);
        }

        public void HideWithoutContent(Action callback) {
            StartCoroutine(PlayHide(null, callback));
        }

        private static string FrameClipName(DialogTransitionMode mode, bool show) {
            switch (mode) {
            case DialogTransitionMode.SlideLeft:
                return show ? "DialogFrame@SlideInLeft" : "DialogFrame@SlideOutLeft";
            case DialogTransitionMode.SlideRight:
                return show ? "DialogFrame@SlideInRight" : "DialogFrame@SlideOutRight";
            default:
                return show ? "DialogFrame@Show" : "DialogFrame@Hide";
            }
        }

        private IEnumerator PlayShow(string frameClipName, Action callback) {
            Play(frameAnimation, frameClipName);
            Play(titleAnimation, null);
            Play(titleOrnamentAnimation, TitleOrnamentShowAnimationName);
            if (DelayBeforeShowButtons > 0f) {
                yield return new WaitForSeconds(DelayBeforeShowButtons);
            }
            Play(buttonsAnimation, "DialogButtons@Show");
            yield return StartCoroutine(WaitForAll());
            if (callback != null) {
                callback();
            }
        }

        private IEnumerator PlayHide(string frameClipName, Action callback) {
            Play(buttonsAnimation, "DialogButtons@Hide");
            Play(titleOrnamentAnimation, TitleOrnamentHideAnimationName);
            Play(frameAnimation, frameClipName);
            yield return StartCoroutine(WaitForAll());
            if (callback != null) {
                callback();
            }
        }

        /// <summary> A null clip name plays the animation's own clip; a null animation plays nothing. </summary>
        private static void Play(Animation animation, string clipName) {
            if (animation == null || !animation.gameObject.activeInHierarchy) {
                return;
            }
            if (clipName == null) {
                animation.Play();
            } else {
                animation.Play(clipName);
            }
        }

        private IEnumerator WaitForAll() {
            while (IsPlaying(frameAnimation) || IsPlaying(titleAnimation) || IsPlaying(titleOrnamentAnimation) || IsPlaying(buttonsAnimation)) {
                yield return null;
            }
        }

        private static bool IsPlaying(Animation animation) {
            return animation != null && animation.enabled && animation.isPlaying;
        }
    }
}
