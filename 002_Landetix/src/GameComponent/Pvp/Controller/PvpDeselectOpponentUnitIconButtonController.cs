/*
 * Handles the unit icon that cancels the chosen PvP opponent. OnClick asks the parent
 * IPvpBehaviour to deselect; on success it takes a touch guard and disables the decide button.
 * FinishDeselection, called at the end of PvpDeselectOpponentHandler.Execute, releases that guard.
 * Initialize must run before OnClick to build the guard key and find the decide button.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Pvp.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpDeselectOpponentUnitIconButtonController : GameBehaviour
    {
        /// <summary>
        /// Built from the runtime type and instance ID, so each instance guards under its own key;
        /// it stays null until Initialize runs.
        /// </summary>
        private string touchGuardKey;
        private PvpDecideOpponentButtonController decideOpponentButtonController;
        private bool _active;

        /// <summary>
        /// Setting Active also toggles the GameObject, so an inactive icon receives no clicks.
        /// </summary>
        public bool Active
        {
            get
            {
                return this._active;
            }
            set
            {
                this._active = value;
                base.gameObject.SetActive(value);
            }
        }

        public void Initialize()
        {
            this.touchGuardKey = string.Format("{0}.{1}", base.GetType(), base.GetInstanceID());
            PvpUIRootController pvpUIRootController = base.GetComponentInParent<PvpUIRootController>();
            // The decide button is looked up under the PvpUIRootController ancestor rather than
            // under this object.
            this.decideOpponentButtonController = (pvpUIRootController.GetComponentInChildren(typeof(PvpDecideOpponentButtonController)) as PvpDecideOpponentButtonController);
        }

        public void OnClick()
        {
            Debug.Log("Deselect opponent clicked");
            IPvpBehaviour pvpBehaviour = base.gameObject.GetComponentInParent(typeof(IPvpBehaviour)) as IPvpBehaviour;
            if (pvpBehaviour == null)
            {
                return;
            }
            if (pvpBehaviour.DeselectOpponent())
            {
                TouchGuardManager.Guard(this.touchGuardKey);
                this.decideOpponentButtonController.DisableButton();
                return;
            }
            // A refused deselection leaves the guard and the decide button untouched.
            Debug.LogWarning("Can't deselect opponent");
        }

        public void FinishDeselection()
        {
            TouchGuardManager.UnguardAllIfNecessary(this.touchGuardKey);
        }
    }
}
