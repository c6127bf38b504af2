/*
 * Drives the present box signboard in the city. A badge showing the number of unreceived mails
 * follows the box's sprite animation, and the server is polled at intervals. Initialize creates
 * the badge under the UI root, ties its position to the animation frames and registers the box as
 * a tutorial touch target. When the required tutorials are cleared, it counts mail and starts a
 * mailbox sync loop and an information-time loop. Otherwise it only waits for the city tutorial to
 * end. Every count change goes through UpdateNewMailCount, which also starts or stops the box
 * animation.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Landetix.GameComponent;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Message;
using Landetix.Dao.MasterData;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.GameComponent.Tutorial;
using Landetix.Model.Mailbox;


namespace Landetix.GameComponent.City {
    public class PresentBoxController : GameBehaviour {
        /// <summary>
        /// This is the largest number the badge label shows, and SignboardBadgeController clamps
        /// higher counts to it.
        /// </summary>
        public const int MaxDisplayableMailCount = 99;
        public const int MaxReceivedMailCount = 100;

        [SerializeField] private GameObject signboardBadgePrefab;
        [SerializeField] private SpriteAnimationControllerLoop animationController;
        [SerializeField] private GameObject badgePositionGO;

        private SignboardBadgeController badgeController;
        private IconFollowTarget badgeFollowTarget;
        private Transform badgePositionTransform;
        private TweenPosition badgeTweenPosition;
        private PresentBoxView presentBoxView;
        private OverlayEffectController overlayEffectController;
        private CityController cityController;

        /// <summary>
        /// Intervals in seconds for WaitForSeconds: 300 for information and mailbox polling, and 5
        /// for the tutorial check.
        /// </summary>
        private readonly float informationCheckFrequency = 5 * 60;
        private readonly float messageUpdateFrequency = 5 * 60;
        private readonly float tutorialCheckFrequency = 5;


        public int NewMailCount { get; private set; }

        /// <summary>
        /// True while the server's latest information time is newer than the last one the user
        /// checked.
        /// </summary>
        public bool HasNewNotification {
            get {
                UserModel user = ModelFacade.Get<UserModel>();
                return user.LatestInformationTime > user.LatestInformationTimeChecked;
            }
        }


        /// <summary>
        /// Runs as a coroutine and yields a single frame after setup. The badge targets the world
        /// position of badgePositionGO, and UpdateBadgePosition refreshes that target on every
        /// animation frame.
        /// </summary>
        public IEnumerator Initialize(Transform signboardParentTransform, Transform uiRootTransform, CityController cityController) {
            this.cityController = cityController;
            var signboardBadgeGO = GameObject.Instantiate(signboardBadgePrefab) as GameObject;
            this.badgeController = signboardBadgeGO.GetComponentInChildren<SignboardBadgeController>();
            this.badgePositionTransform = this.badgePositionGO.transform;
            this.badgeTweenPosition = this.badgePositionGO.GetComponentInChildren<TweenPosition>();

            signboardBadgeGO.transform.parent = uiRootTransform;
            signboardBadgeGO.transform.localScale = Vector3.one;
            this.badgeFollowTarget = signboardBadgeGO.GetComponent<IconFollowTarget>();
            this.badgeFollowTarget.TargetPosition = this.badgePositionTransform.position;
            this.badgeFollowTarget.ScaleEnabled = true;
            this.animationController.OnFrameUpdated += UpdateBadgePosition;

            // register the sprite as tutorial mask target
            TutorialDirector.Instance.RegisterTouchManagerMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.SignedBoardSelection, gameObject);

            // Mail polling starts here only when all three tutorials are cleared. Otherwise the
            // badge is refreshed once, after the city tutorial alone is cleared, and the polling
            // loops are not started from that path.
            if (!IsSkipUpdateMailCountOnTutorial()) {
                this.UpdateNewMailCount();
                StartCoroutine(this.UpdateMessageBox());
                StartCoroutine(this.CheckForNewInformation());
            }
            else {
                // we need to check for the tutorial end to show the badge
                StartCoroutine(this.UpdateBadgeWhenTutorialFinished());
            }
            yield return null;
        }

        private bool IsSkipUpdateMailCountOnTutorial() {
            // not skip if all of the off those past tutorial are finished
            return !(TutorialDirector.Instance.IsCleared(TutorialID.City) && 
                     TutorialDirector.Instance.IsCleared(TutorialID.ReturnToWorldMapFromWarField) && 
                     TutorialDirector.Instance.IsCleared(TutorialID.CityLastCutScene));
        }

        /// <summary>
        /// Counts the entries from BuildUnreceived whose Received flag is false and pushes that
        /// count to the badge. The box animation plays while there is any new mail; with none, it
        /// is left to finish its current play.
        /// </summary>
        public void UpdateNewMailCount() {
            NewMailCount = 0;
            MailboxModelBuilder builder = new MailboxModelBuilder();
            foreach (MailboxModel mailData in builder.BuildUnreceived()) {
                if (!mailData.Received) {
                    NewMailCount++;
                }
            }

            this.badgeController.BadgeCount = this.NewMailCount;
            if (this.NewMailCount > 0) {
                this.animationController.StartAnimation();
            } else {
                this.animationController.StopAnimationAfterPlay();
            }
        }

        public void OpenNotificationDialog() {
            cityController.OpenNotificationDialog();
        }

        private void UpdateBadgePosition() {
            // Maps animation progress onto the badge tween: frame 3 of 12 samples the tween at
            // 0.25. The badge is then retargeted to the moved position object.
            float progress = (float)this.animationController.CurrentFrame / (float)this.animationController.NumFrames;
            this.badgeTweenPosition.Sample(progress, false);
            this.badgeFollowTarget.TargetPosition = this.badgePositionTransform.position;
        }

        private IEnumerator UpdateBadgeWhenTutorialFinished() {
            while (true) {
                // low frequency to check on tutorial end
                yield return new WaitForSeconds(this.tutorialCheckFrequency);
                if (TutorialDirector.Instance.IsCleared(TutorialID.City)) {
                    // if tutorial finished, we update it here to sop coroutine
                    UpdateNewMailCount();
                    yield break;
                }
            }
        }

        private IEnumerator UpdateMessageBox() {
            // Syncs immediately, then again every messageUpdateFrequency seconds for as long as
            // the coroutine runs.
            while (true) {
                StartSyncMailBox();
                yield return new WaitForSeconds(this.messageUpdateFrequency);
            }
        }

        public void StartSyncMailBox() {
            StartCoroutine(MessageTransaction.SyncMailbox(true, onSyncMailboxFinished));
        }

        /// <summary>
        /// On failure nothing changes, so the badge keeps its previous count until the next sync.
        /// </summary>
        private void onSyncMailboxFinished(bool success) {
            if (success) {
                UpdateNewMailCount();
                TeldaRel.Transaction.HeapManager.UpdateDirtyDao();
            }
        }

        /// <summary>
        /// The server is asked only while no notification is pending. Once the fetched time is
        /// newer than the checked time, asking pauses until the user's checked time catches up.
        /// </summary>
        private IEnumerator CheckForNewInformation() {
            while (true) {
                if (!HasNewNotification) {
                    UpdateInformationTime();
                }
                yield return new WaitForSeconds(this.informationCheckFrequency);
            }
        }

        public void UpdateInformationTime() {
            StartCoroutine(MessageTransaction.GetNewestInformationTime(SyncInformationTimeCallback));
        }
        /// <summary>
        /// Stores the fetched time on the user model, where HasNewNotification reads it, and
        /// flushes pending DAO changes when any exist.
        /// </summary>
        private void SyncInformationTimeCallback(long latestInformationTime) {
            UserModel user = ModelFacade.Get<UserModel>();
            user.LatestInformationTime = latestInformationTime;
            if (TeldaRel.Transaction.HeapManager.IsDirtyDaoExists) {
                TeldaRel.Transaction.HeapManager.UpdateDirtyDao();
            }
        }
    }
}
