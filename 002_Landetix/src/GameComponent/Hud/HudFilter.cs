/*
 * Fades a filter overlay in or out over 0.2 seconds, starting from its current alpha. Show fades
 * toward 1 and Hide toward 0. When the tween finishes, the optional callback runs once, the child
 * collider is enabled only when the filter was shown, and the temporary tween component is
 * destroyed.
 */
using UnityEngine;
using System;

namespace Landetix.GameComponent.Hud
{
    /// <summary>
    /// HudFilter
    /// </summary>
    public class HudFilter : GameBehaviour
    {
        [SerializeField]
        private GameObject filterObj;

        public GameObject FilterObj
        {
            get{ return filterObj; }
            private set{ filterObj = value; }
        }

        public bool IsShown
        {
            // Uses a 0.1 threshold, so a filter that is partway through a fade above that alpha
            // already counts as shown.
            get { return FilterObj.GetComponent<UIWidget>().alpha > 0.1f; }
        }

        public void Show(Action onFinishedAction = null)
        {
            TweenFilterAlpha(onFinishedAction);
        }

        public void Hide(Action onFinishedAction = null)
        {
            TweenFilterAlpha(onFinishedAction, false);
        }

        private void TweenFilterAlpha(Action onFinishedAction, bool isForward = true)
        {
            var tween = UITweener.Begin<TweenAlpha>(FilterObj, 0.2f);
            // Starting from the current alpha lets a Hide that interrupts a Show fade smoothly
            // from wherever it stopped.
            tween.from = FilterObj.GetComponent<UIWidget>().alpha;
            tween.to   = isForward ? 1f : 0f;
            tween.AddOnFinished(() => {
                if (onFinishedAction != null) {
                    onFinishedAction();
                    // Nulled after the call so the captured callback cannot run a second time.
                    onFinishedAction = null;
                }

                // The collider follows the fade direction: on after Show, off after Hide.
                FilterObj.GetComponentInChildren<Collider>().enabled = isForward;

                // Removes the TweenAlpha component when the fade is done.
                GameObject.Destroy(tween);
            });
        }
    }
}
