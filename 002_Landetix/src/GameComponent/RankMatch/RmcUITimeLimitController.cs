/*
 * Shows a time-limit panel with a point value. Open refreshes the label from Point, registers the
 * panel for back-key handling and runs OpenTransition; Close refreshes the label again and runs
 * CloseTransition. Both transitions block touch input with a keyed guard for their whole duration
 * and release it with the same key once every clip has reported back.
 */
using System.Collections;
using TeldaRel.Scene;
using Landetix.Library;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
    public class RmcUITimeLimitController : GameBehaviour, IBackKeyAcceptable
    {
        [SerializeField]
        private UILabel pointLabel;
        [SerializeField]
        private GameObject mainGO;
        [SerializeField]
        private Animation closeButtonAnim;
        [SerializeField]
        private Animation timeLimitSetAnim;

        /// <summary>
        /// Set by callers before Open or Close; only Rebuild copies it into the label, so a change
        /// while the panel is open does not show until Rebuild runs.
        /// </summary>
        public uint Point { get; set; }
        private bool isOpen;
        public bool IsOpen
        {
            get
            {
                return isOpen;
            }
            set
            {
                isOpen = value;
            }
        }

        public void Open()
        {
            Rebuild();

            HistoryManager.PushBackableElem(this);
            // Started by method name, which is how Unity's string overload of StartCoroutine finds
            // the private iterator.
            StartCoroutine("OpenTransition");
        }

        public void Close()
        {
            Rebuild();

            StartCoroutine("CloseTransition");
        }

        public void Rebuild()
        {
            if (pointLabel != null)
            {
                pointLabel.text = Point.ToString();
            }   
        }

        IEnumerator OpenTransition()
        {
            // The same key string is passed to Unguard at the end of this routine; the two must
            // stay identical.
            TouchGuardManager.Guard("RmcUITimeLimtController.OpenTransition");

            isOpen = true;
            mainGO.SetActive(true);

            RmcUIController ui = RmcUIController.Instance;
            ui.UIBackGroundBlurCtrl.Setup();
            yield return null;
            ui.UIBackGroundBlurCtrl.Show();

            int waitCount = 0;
            waitCount++;
            StartCoroutine(closeButtonAnim.PlayWithCallback("BtnCloseIn", () => { waitCount--; }));
            waitCount++;
            StartCoroutine(timeLimitSetAnim.PlayWithCallback("TimeLimitSetIn", () => { waitCount--; }));

            while (waitCount > 0)
            {
                yield return null;
            }

            TouchGuardManager.Unguard("RmcUITimeLimtController.OpenTransition");
        }

        IEnumerator CloseTransition()
        {
            TouchGuardManager.Guard("RmcUITimeLimtController.CloseTransition");

            int waitCount = 0;
            waitCount++;
            StartCoroutine(closeButtonAnim.PlayWithCallback("BtnCloseOut", () => { waitCount--; }));
            waitCount++;
            StartCoroutine(timeLimitSetAnim.PlayWithCallback("TimeLimitSetOut", () => { waitCount--; }));

            RmcUIController.Instance.UIBackGroundBlurCtrl.Hide();

            while (waitCount > 0)
            {
                yield return null;
            }

            // isOpen is cleared and the history entry removed only after both out-clips finish, so
            // IsOpen still reports true during the close transition.
            isOpen = false;
            mainGO.SetActive(false);

            HistoryManager.RemoveBackableElem(this);
            TouchGuardManager.Unguard("RmcUITimeLimtController.CloseTransition");
        }

        #region IBackKeyAcceptable Impliment

        public void Back()
        {
            AlertDialog.OpenQuitApplicationDialog();
        }

        #endregion
    }
}
