/*
 * Shows the out-of-event-period notice. Setup writes the next day and the hours and minutes left
 * until the next period starts, and Show fades the notice in over the background blur with touches
 * guarded until the fade ends. It registers with HistoryManager, so the back key opens the
 * quit-application dialog.
 */
using UnityEngine;
using TeldaRel.Localize;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch
{
    public class RmcUIOutOfEventPeriodController : RmcResourceUIBase, IBackKeyAcceptable
    {
        [SerializeField]
        private UILabel dayLabel;
        [SerializeField]
        private UILabel hoursLabel;
        [SerializeField]
        private UILabel minutesLabel;

        private GameObject cachedGO;
        private Animation anim;

        public void Initialize()
        {
            InitializeAnchors();

            anim = GetComponent<Animation>();
            cachedGO = gameObject;
            cachedGO.SetActive(false);
        }

        public void Setup(int nextDay, long nextPeriodStartTime)
        {
            cachedGO.SetActive(false);
            
            RmcUIController.Instance.UIBackGroundBlurCtrl.Setup();

            dayLabel.text = nextDay.ToString("00").ConvertNarrowNumberToWideNumber();
            // The difference is treated as seconds: 9000 gives 2 hours and 30 minutes, since 9000
            // / 3600 = 2 and (9000 % 3600) / 60 = 30.
            var spanSec = nextPeriodStartTime - RmcTime.Now;

            var spanHour = (int)(spanSec / 3600);
            var spanMinites = (int)(spanSec % 3600) / 60;

            // Clamping keeps both labels non-negative and the hours within two digits. A start
            // time already passed shows 00:00, and 400000 seconds shows 99 hours and 6 minutes.
            spanHour = Mathf.Clamp(spanHour, 0, 99);
            spanMinites = Mathf.Clamp(spanMinites, 0, 59);

            hoursLabel.text = spanHour.ToString("00").ConvertNarrowNumberToWideNumber();
            minutesLabel.text = spanMinites.ToString("00").ConvertNarrowNumberToWideNumber();
        }

        public void Show(System.Action onFinish = null)
        {
            cachedGO.SetActive(true);

            RmcUIController.Instance.UIBackGroundBlurCtrl.Show(null);

            HistoryManager.PushBackableElem(this);

            TouchGuardManager.Guard("RmcUIOutOfEventPeriodController.Show");

            if (onFinish == null)
                onFinish = ()=> { };

            // The caller's callback runs first, then the touch guard set above is lifted when the
            // fade ends.
            onFinish +=()=> { 
                TouchGuardManager.Unguard("RmcUIOutOfEventPeriodController.Show");
            };
            StartCoroutine(anim.PlayWithCallback("Fadein", onFinish));
        }

        public void Back()
        {
            AlertDialog.OpenQuitApplicationDialog();
        }
    }
}
