/*
 * Opens and closes the footer options panel from the global button, and raises the button above
 * the filter layer while the panel is open. Awake records the original parent and widget depth,
 * and ReturnToDefaultDepth uses them to put the button back. Opening the panel reports a tutorial
 * trigger, opens the options and registers a close-film action that restores the button.
 * ResetGlobalButtonParentInHud returns every GlobalButton found under the filter to its own
 * recorded parent.
 */
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Tutorial;
using UnityEngine;

namespace Landetix.GameComponent.Hud
{
    public class GlobalButton : GameBehaviour
    {
        private Transform defaultParent = null;
        private int uiWidgetDefaultDepth = 0;

        void Awake()
        {
            defaultParent = gameObject.transform.parent;
            uiWidgetDefaultDepth = GetComponent<UIWidget>().depth;
        }

        public void OnGlobalButtonClick()
        {
            // A click while the options are open closes them, and the button is restored only in
            // the close callback.
            if (HudManager.Footer.IsOptionsOpen)
            {
                HudManager.Footer.CloseOptions(() => ReturnToDefaultDepth());
                return;
            }

            var tutorialDirector = TeldaRel.Singleton<TutorialDirector>.Instance;
            // The tutorial is told about the open before the options actually open.
            tutorialDirector.TryProgress(TutorialFlowTrigger.FooterGlobalNaviOpenOption);

            HudManager.Footer.OpenOptions(false);
            // When the options are closed by tapping the close film, this puts the button back,
            // but only if the options really ended up closed.
            HudManager.Footer.OnClickOptionCloseFilmAction = () =>
            {
                if (!HudManager.Footer.IsOptionsOpen)
                {
                    ReturnToDefaultDepth();
                }
            };

            ToForefrontDepth();
        }

        private void ToForefrontDepth()
        {
            // The button is moved under the filter and then brought to the front, so it stays
            // tappable above the filter.
            UIMisc.ChangeUIParent(gameObject, HudManager.Filter.gameObject.transform);
            UIMisc.ToForefront(gameObject);
        }

        private void ReturnToDefaultDepth()
        {
            ResetParent();
            // The depth saved in Awake is applied again after the parent change, and the film
            // action is cleared so that later film taps no longer restore this button.
            GetComponent<UIWidget>().depth = uiWidgetDefaultDepth;
            HudManager.Footer.OnClickOptionCloseFilmAction = null;
        }

        public void ResetParent()
        {
            // Unity's == also reports destroyed objects as null, so a destroyed button is not
            // reparented.
            if (gameObject == null)
            {
                return;
            }

            UIMisc.ChangeUIParent(gameObject, defaultParent);
        }

        /**
         * @param isEnable  Determines whether to enable this button or not.
         */
        public void EnableButton(bool isEnable)
        {
            GetComponent<UIButton>().isEnabled = isEnable;
        }

        /**
         * @brief       GlobalButtonがHUD上にある場合はParentを元の場所に戻してやる
         */
        public static void ResetGlobalButtonParentInHud()
        {
            // Only buttons currently parented under the filter are found, which are those moved
            // there by ToForefrontDepth.
            var globalButtons = HudManager.Filter.gameObject.GetComponentsInChildren<GlobalButton>();
            foreach (GlobalButton g in globalButtons)
            {
                g.ResetParent();
            }
        }
    }
}
