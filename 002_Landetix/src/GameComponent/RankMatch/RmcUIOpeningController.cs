/*
 * Drives the rank-match opening screen. Setup fills in the day, the grade and three grade-up
 * counts, then leaves the view hidden with its confirm button off. Show plays the intro animation,
 * spawns a particle effect after a short delay, and enables the button only once the animation
 * ends. Hide plays a sound and the outro, then unregisters from HistoryManager and hides the root.
 * Touches are guarded for the length of each animation under separate keys, and IsVisible tracks
 * the state from Show until the end of Hide.
 */
using UnityEngine;
using TeldaRel.DeAL;
using TeldaRel.Localize;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.RankMatch
{
    public class RmcUIOpeningController : RmcResourceUIBase, IBackKeyAcceptable
    {
        [SerializeField]
        private UILabel dayLabel;
        [SerializeField]
        private UILabel gradeLabel;
        [SerializeField]
        private UILabel up3Label;
        [SerializeField]
        private UILabel up2Label;
        [SerializeField]
        private UILabel up1Label;
        [SerializeField]
        private Animation anim;
        [SerializeField]
        private GameObject openingRootGO;
        [SerializeField]
        private UIButton confirmButton;
        [SerializeField]
        private GameObject textTapObject;
        [SerializeField]
        private string effectPrefabName;

        [SerializeField] private GameObject effectOffsetGo;
        
        /// <summary>
        /// SpawnEffect waits this many seconds before adding the particle effect.
        /// </summary>
        [SerializeField]
        private float titleLandingTime = 0.16666667f; // タイトルが着弾するまでの時間

        public bool IsVisible { get; private set; }

        public void Initialize()
        {
            InitializeAnchors();
            IsVisible = false;
        }

        public void Setup(int day, uint gradeID, int up3Num, int up2Num, int up1Num)
        {
            // Format "00" pads to at least two digits before conversion: day 7 becomes "07", while
            // 123 stays "123".
            dayLabel.text = day.ToString("00").ConvertNarrowNumberToWideNumber();

            // gradeID must be an existing GradeMaster key; the entry is fetched by its string
            // form.
            var gradeMaster = HeapManager.Get(typeof(GradeMaster).ToString()) as GradeMaster;
            var grade = gradeMaster.GetEntry(gradeID.ToString()) as GradeMasterEntry;
            gradeLabel.text = grade.Name;

            up3Label.text = Text.Get("rmc.opening_grade_up_3", up3Num.ToString("00").ConvertNarrowNumberToWideNumber());
            up2Label.text = Text.Get("rmc.opening_grade_up_2", up2Num.ToString("00").ConvertNarrowNumberToWideNumber());
            up1Label.text = Text.Get("rmc.opening_grade_up_1", up1Num.ToString("00").ConvertNarrowNumberToWideNumber());

            // The button stays disabled until OpeningIn finishes, so a tap cannot confirm before
            // the intro completes.
            confirmButton.isEnabled = false;

            openingRootGO.SetActive(false);
            IsVisible = false;
        }

        public void Show()
        {
            TouchGuardManager.Guard("RmcUIOpeningController.Show");

            openingRootGO.SetActive(true);
            IsVisible = true;
            HistoryManager.PushBackableElem(this);
            
            StartCoroutine(anim.PlayWithCallback("OpeningIn", ()=>
            {
                StartTextTapAnimation();
                confirmButton.isEnabled = true;

                TouchGuardManager.Unguard("RmcUIOpeningController.Show");
            }));

            // Runs alongside the intro animation rather than after it, so the effect appears
            // titleLandingTime seconds into OpeningIn.
            StartCoroutine(SpawnEffect());
        }

        public void Hide()
        {
            DeALAudio.Instance.Play("Common3DSE", "Horagai", (System.Action<PlayCompletedAudioNotice>)null);
            TouchGuardManager.Guard("RmcUIOpeningController.Hide");

            StopTextTapAnimation();
            confirmButton.isEnabled = false;

            // IsVisible stays true and the root stays active during the outro; both reset only in
            // the completion callback.
            StartCoroutine(anim.PlayWithCallback("OpeningOut", ()=>
            {
                HistoryManager.RemoveBackableElem(this);
                TouchGuardManager.Unguard("RmcUIOpeningController.Hide");
                IsVisible = false;
                openingRootGO.SetActive(false);
            }));
        }

        private void StartTextTapAnimation()
        {
            // Requires a direct child named TextTapBlur under textTapObject. The blur child is
            // shown while the blink animation runs and hidden again by StopTextTapAnimation.
            var textTapBlurGO = textTapObject.transform.FindChild("TextTapBlur").gameObject;
            textTapBlurGO.SetActive(true);
            
            var animation = textTapObject.GetComponent<Animation>();
            animation.Play("TextTapBlink");

        }

        private void StopTextTapAnimation()
        {
            var animation = textTapObject.GetComponent<Animation>();
            animation.Stop();

            var textTapBlurGO = textTapObject.transform.FindChild("TextTapBlur").gameObject;
            textTapBlurGO.SetActive(false);
        }

        public void Back()
        {
            AlertDialog.OpenQuitApplicationDialog();
        }

        System.Collections.IEnumerator SpawnEffect()
        {
            yield return new WaitForSeconds(titleLandingTime);

            ParticlePrefabManager.AddChild(effectOffsetGo, "Prefabs/V6.0/Effects/" + effectPrefabName);
        }
    }
}
