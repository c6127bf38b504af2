/*
 * Button that opens the special law web view, keeps itself on the back-key history while the view
 * is open, and blocks touches until the view's callback runs.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
    public class LawButton : Landetix.GameBehaviour, TeldaRel.Scene.IBackKeyAcceptable
    {
        private const string TouchGuardKey = "LawButton.SpecialLawDialog";

        [SerializeField]
        private UIButton lawButton;

        public void OnLawButtonClick()
        {
            // The button stays disabled and touches stay guarded until the web view callback turns
            // them back on.
            this.lawButton.isEnabled = false;

            TouchGuardManager.Guard( LawButton.TouchGuardKey );

            TeldaRel.Scene.HistoryManager.PushBackableElem(this);
            TeldaRel.Singleton<Library.WebViewManager>.Instance.OpenSpecialLawDialog( delegate(BridaFen.WebViewPlus.Ui.WebViewDialog webView) {
                // Unity's overloaded equality makes a destroyed button compare equal to null, so
                // its UI is skipped while the guard is still lifted.
                if( this != null )
                {
                    this.Back();
                    this.lawButton.isEnabled = true;
                }
                
                TouchGuardManager.Unguard( LawButton.TouchGuardKey );
            } );
        }

        /// <summary>
        /// Pops the history only when this button is on top, so entries pushed by others stay in
        /// place.
        /// </summary>
        public void Back()
        {
            if (TeldaRel.Scene.HistoryManager.PeekBackableElem() == this)
            {
                TeldaRel.Scene.HistoryManager.PopBackableElem();
            }
        }
    }
}
