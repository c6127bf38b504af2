/*
 * Plays a character cut-in under a UI root: it shows a character image, plays a sound and an
 * animation, then calls an optional callback and hides itself. While the animation plays, each
 * widget's color is reassigned every frame so the widgets register a change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.Battle
{
    [RequireComponent(typeof(UIRoot))]
    public class BattleCaptureChara : GameBehaviour
    {
        [SerializeField]
        private UIRoot uiRoot = null;

        [SerializeField]
        private BattleCaptureCharaImage charaImage = null;

        [SerializeField]
        private Animation animationCtrl = null;

        private List<UIWidget> uiWidgetsCache = null;
        /// <summary>
        /// Collected once on first use, inactive children included, so widgets added later are not
        /// in the list.
        /// </summary>
        private List<UIWidget> uiWidgets
        {
            get
            {
                if (uiWidgetsCache == null)
                {
                    uiWidgetsCache = new List<UIWidget>();
                    var widgets = gameObject.GetComponentsInChildren<UIWidget>(true);
                    foreach(var widget in widgets)
                    {
                        uiWidgetsCache.Add(widget);
                    }
                }
                return uiWidgetsCache;
            }
        }

        /// <summary>
        /// Leaves every widget transparent and the object inactive until Play is called.
        /// </summary>
        public void Initialize()
        {
            ResetUIWidgetsAlpha();
            gameObject.SetActive(false);
        }

        private void ResetUIWidgetsAlpha()
        {
            foreach(var widget in uiWidgets)
            {
                widget.alpha = 0f;
            }
        }

        private void ForceUpdateUIWidgets()
        {
            foreach(var widget in uiWidgets)
            {
                var color = widget.color;
                // The temporary color differs from the original in red and alpha. Assigning it and
                // then the original therefore always counts as a color change, even when the
                // animation left the color value the same.
                var tmpColor = (color.r == 1f ? Color.black : Color.white);
                tmpColor.a = (color.a == 0f ? 1f : 0f);
                
                widget.color = tmpColor;
                widget.color = color;
            }
        }

        private void SetCharaIamge(int charaId)
        {
            charaImage.SetCharaImage(charaId);
        }

        public void Play(int charaId, float delay = 0f, System.Action finishCallback = null)
        {
            // Activation has to come first, because a coroutine cannot start on an inactive game
            // object.
            gameObject.SetActive(true);
			SetCharaIamge(charaId);
            ResetUIWidgetsAlpha();
            StartCoroutine(PlaySub(delay, finishCallback));
        }

        private IEnumerator PlaySub(float delay = 0f, System.Action finishCallback = null)
        {
            yield return new WaitForSeconds(delay);
            BattleSoundUtil.PlaySE("BattleUISE", "CaptureCharacter");
            animationCtrl.Play();

            while(animationCtrl.isPlaying)
            {
                ForceUpdateUIWidgets();
                yield return null;
            }

            // One last update makes sure the final animation frame reaches the widgets before the
            // callback runs.
            ForceUpdateUIWidgets();

            if(finishCallback != null)
            {
                finishCallback();
            }
            gameObject.SetActive(false);
        }
    }
}
