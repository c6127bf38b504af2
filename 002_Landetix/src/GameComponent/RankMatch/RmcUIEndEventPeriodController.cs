/*
 * Shows the event-ended screen over the background blur and registers with HistoryManager so the
 * back key calls Back. Touches are blocked while its intro animation plays, and Back opens the
 * quit-application dialog.
 */
using UnityEngine;
using TeldaRel.Localize;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;

namespace Landetix.GameComponent.RankMatch
{
    public class RmcUIEndEventPeriodController : RmcResourceUIBase, IBackKeyAcceptable
    {
        private GameObject cachedGO;
        private Animation anim;

        public void Initialize()
        {
            InitializeAnchors();

            anim = GetComponent<Animation>();
            cachedGO = gameObject;
            cachedGO.SetActive(false);
        }

        public void Setup()
        {
            cachedGO.SetActive(false);
            
            // Keeps the view hidden and prepares the blur, which RmcUIController creates on first
            // use.
            RmcUIController.Instance.UIBackGroundBlurCtrl.Setup();
        }

        public void Show(System.Action onFinish = null)
        {
            cachedGO.SetActive(true);

            RmcUIController.Instance.UIBackGroundBlurCtrl.Show(null);

            HistoryManager.PushBackableElem(this);

            TouchGuardManager.Guard("RmcUIEndEventPeriodController.Show");

            if (onFinish == null)
                onFinish = ()=> { };
            
            // Multicast delegates run in the order they were added, so the caller's callback runs
            // before the touch guard is lifted.
            onFinish += ()=> { 
                TouchGuardManager.Unguard("RmcUIEndEventPeriodController.Show");
            };
            StartCoroutine(anim.PlayWithCallback("EndEventPeriodIn", onFinish));
        }

        public void Back()
        {
            AlertDialog.OpenQuitApplicationDialog();
        }
    }
}
