/*
 * Slides the result screen's bottom frame between open and closed. Show and Hide spring the up
 * frame, turn the arrow and move the back panel between its initial and destination offsets,
 * recording progress in a four-value state. Arrow clicks are only forwarded to
 * OnArrowButtonClickAction, so the owner decides whether to call Show or Hide.
 */
using Landetix.GameComponent.Common.UI;
using System;
using UnityEngine;

namespace Landetix.GameComponent.Gacha
{
    public class GachaResultBottomFrame : GachaObjectBase
    {
        [SerializeField]
        private AnimationObject upFrame;

        [SerializeField]
        private AnimationObject arrow;

        [SerializeField]
        private AnimationObject backPanel;

        [SerializeField]
        private float springStrength;

        [SerializeField]
        private float tweenDuration;

        public Action OnArrowButtonClickAction;

        /// <summary>
        /// Starts Opened, so Show does nothing until a Hide has run.
        /// </summary>
        private GachaResultBottomFrame.State currentState = GachaResultBottomFrame.State.Opened;

        public GachaResultBottomFrame.State CurrentState
        {
            get
            {
                return this.currentState;
            }
        }

        public GachaResultBottomFrame()
        {
        }

        public override void Initialize()
        {
            this.isClosed = false;
            this.arrow.Initialize();
            this.upFrame.Initialize();
        }

        /// <summary>
        /// Ignored while already opening or open. The state becomes Opening right after the call
        /// and changes to Opened only in the up frame's spring callback, after onFinished has run.
        /// </summary>
        public void Show(Action onFinished = null)
        {
            if (this.currentState == GachaResultBottomFrame.State.Opening || this.currentState == GachaResultBottomFrame.State.Opened)
            {
                return;
            }
            this.upFrame.SpringPosition(() => {
                if (onFinished != null)
                {
                    onFinished();
                }
                this.currentState = GachaResultBottomFrame.State.Opened;
            }, false, this.springStrength);
            this.arrow.TweenRotation(null, false, this.tweenDuration);
            SpringPanelOffset.Begin(this.backPanel.SelfObject, this.backPanel.InitPos, this.springStrength, null);
            this.currentState = GachaResultBottomFrame.State.Opening;
        }

        /// <summary>
        /// Mirror of Show: ignored while closing or closed, it springs toward the destination
        /// positions and becomes Closed in the callback after onFinished.
        /// </summary>
        public void Hide(Action onFinished = null)
        {
            if (this.currentState == GachaResultBottomFrame.State.Closing || this.currentState == GachaResultBottomFrame.State.Closed)
            {
                return;
            }
            this.upFrame.SpringPosition(() => {
                if (onFinished != null)
                {
                    onFinished();
                }
                this.currentState = GachaResultBottomFrame.State.Closed;
            }, true, this.springStrength);
            this.arrow.TweenRotation(null, true, this.tweenDuration);
            SpringPanelOffset.Begin(this.backPanel.SelfObject, this.backPanel.DestPos, this.springStrength, null);
            this.currentState = GachaResultBottomFrame.State.Closing;
        }

        public void OnArrowButtonClick()
        {
            if (this.OnArrowButtonClickAction != null)
            {
                this.OnArrowButtonClickAction();
            }
        }

        public enum State
        {
            Opening,
            Opened,
            Closing,
            Closed
        }
    }
}
