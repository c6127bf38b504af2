/*
 * Handles the back key during the war field: while the user's player is in auto mode it forwards
 * to the UI root's auto-menu handler, but only after AutoStarted was raised and no AutoStopped
 * since; outside auto mode it opens the quit-application dialog. Initialize subscribes to both
 * events, queues their unsubscription on the destroy event raised by OnDestroy, and registers the
 * acceptor with the back-key history.
 */
namespace Landetix.GameComponent.WarField.Controller
{
    using TeldaRel.Scene;
    using Landetix.GameComponent.Common.UI;
    using Landetix.GameComponent.WarField.Model;
    using System;

    public class WarFieldBackKeyAcceptor : GameBehaviour, IBackKeyAcceptable
    {
        private IWarField warField;
        private UIRootController uiRootController;
        private bool canStopAuto;

        private event Action destroy = delegate {
        };

        private void OnDestroy()
        {
            this.destroy();
        }

        public void Initialize(IWarField warField, UIRootController uiRootController)
        {
            this.warField = warField;
            this.uiRootController = uiRootController;
            this.canStopAuto = false;
            // The handlers are kept in locals so the very same delegate instances can be removed
            // on destroy.
            Action onAutoStarted = delegate {
                this.canStopAuto = true;
            };
            Action onAutoStopped = delegate {
                this.canStopAuto = false;
            };
            this.uiRootController.AutoStarted += onAutoStarted;
            this.uiRootController.AutoStopped += onAutoStopped;
            this.destroy += delegate {
                this.uiRootController.AutoStarted -= onAutoStarted;
            };
            this.destroy += delegate {
                this.uiRootController.AutoStopped -= onAutoStopped;
            };
            HistoryManager.PushBackableElem(this);
        }

        public void Back()
        {
            if (this.warField.GetPlayerBySide(Side.User).IsAuto)
            {
                // In auto mode before AutoStarted has been raised, or after AutoStopped, the back
                // key does nothing.
                if (this.canStopAuto)
                {
                    this.uiRootController.OnClickAutoMenu();
                }
            }
            else
            {
                AlertDialog.OpenQuitApplicationDialog();
            }
        }
    }
}
