/*
 * Highlight frame drawn on a gacha result icon. Show and Hide tween the wrapped AnimationObject's
 * alpha over 0.25 seconds, with the flag set to true and false respectively.
 */
using Landetix.GameComponent.Common;
using UnityEngine;

namespace Landetix.GameComponent.Gacha
{
    public class GachaResultIconHighlightFrame : GachaObjectBase
    {
        [SerializeField]
        private AnimationObject charaIconHighlightFrame;

        public override void Initialize()
        {
            charaIconHighlightFrame.Initialize();
        }

        public void Show()
        {
            charaIconHighlightFrame.TweenAlpha(null, true, 0.25f);
        }

        public void Hide()
        {
            charaIconHighlightFrame.TweenAlpha(null, false, 0.25f);
        }
    }
}
