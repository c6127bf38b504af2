/*
 * Drives the button that confirms the selected PvP opponent. OnClick asks the parent IPvpBehaviour
 * to decide; on success it takes a touch guard under a fixed key, marks itself waiting and
 * disables the button. FinishDecision later releases that guard and re-enables the button.
 * EnableButton turns the button on and calls back after the UIButton's transition duration, and
 * DisableButton is called from the deselect icon button.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Pvp.Model;
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpDecideOpponentButtonController : GameBehaviour
    {
        [SerializeField]
        private UIButton uiButton;

        /// <summary>
        /// True only between a successful OnClick and FinishDecision, so FinishDecision never
        /// releases a guard this button did not take.
        /// </summary>
        private bool isWaiting;

        /// <summary>
        /// A fixed key, so every instance of this class shares one guard.
        /// </summary>
        private readonly string touchGuardKey = "PvpDecideOpponentButtonController.OnClick";

        private bool visible;

        public bool Visible
        {
            get
            {
                return this.visible;
            }
            // Alpha-only visibility on a required AnimatedAlpha; the button's enabled state is
            // left as it was.
            set
            {
                this.visible = value;
                this.GetComponent<AnimatedAlpha>().alpha = ((!value) ? 0f : 1f);
            }
        }

        public void Initialize()
        {
            this.isWaiting = false;
        }

        public void EnableButton(Action callback = null)
        {
            base.StartCoroutine(this.EnableButtonRoutine(callback));
        }

        public IEnumerator EnableButtonRoutine(Action callback = null)
        {
            // disableしているとTouchGuardでhoverが効かないのでisEnbaledを先にtrueする。Hoverのintensityはインスペクタで0が入っているので見かけ上は問題ない。
            this.uiButton.isEnabled = true;
            // Waiting the UIButton's own duration lets the callback run after its state transition
            // has had time to finish.
            float duration = this.uiButton.duration;
            yield return new WaitForSeconds(duration);
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        public void DisableButton()
        {
            this.uiButton.isEnabled = false;
        }

        public void OnClick()
        {
            IPvpBehaviour pvpBehaviour = base.gameObject.GetComponentInParent(typeof(IPvpBehaviour)) as IPvpBehaviour;
            // Without an IPvpBehaviour ancestor the click does nothing.
            if (pvpBehaviour == null)
            {
                return;
            }
            if (pvpBehaviour.DecideOpponentSelection())
            {
                TouchGuardManager.Guard(this.touchGuardKey);
                this.isWaiting = true;
                this.uiButton.isEnabled = false;
                Debug.Log("Decide opponent ok");
            }
            else
            {
                // On refusal no guard is taken and the button stays enabled.
                Debug.LogWarning("Can't decide opponent");
            }
        }

        public void FinishDecision()
        {
            if (this.isWaiting)
            {
                TouchGuardManager.UnguardAllIfNecessary(this.touchGuardKey);
                this.isWaiting = false;
                this.uiButton.isEnabled = true;
            }
        }
    }
}
