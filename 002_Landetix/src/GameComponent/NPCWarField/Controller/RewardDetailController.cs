/*
 * Full-screen modal that shows the reward details for the current war field. Initialize takes the
 * war field from its controller, and Show stores an action to run on close before showing. The
 * first PlayShow builds the reward view from a view model for the war field ID, adapts the built
 * content to this dialog, and then slides it in; later shows reuse it. The close button slides the
 * dialog out to the right and then runs the stored action.
 */
using Landetix.Model.WorldMap.RewardDetail;
using Landetix.GameComponent.WorldMap.RewardDetail;
using System.Collections;
using System;
using Landetix.GameComponent.NPCWarField.Model;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    public class RewardDetailController : FullScreenModalController
    {
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject contentRoot;

        private Action onClickClose;
        private IWarField warField;
        /// <summary>
        /// Set inside the builder callback, so the reward view is built only once per instance.
        /// </summary>
        private bool initialized = false;

        public RewardDetailController()
        {

        }

        protected override void Start()
        {
            base.Start();
            var closeButton = transform.FindChild("CloseButton");
            var closeButtonController = closeButton.GetComponentInChildren<ButtonController>();
            closeButtonController.Click += OnClickClose;

            // Unhooks the click handler when the destroy event fires.
            destroy += () => {
                closeButtonController.Click -= OnClickClose;
            };
        }

        public void Initialize(WarFieldController warFieldController)
        {
            warField = warFieldController.WarField;
        }

        private void OnClickClose()
        {
            // Hides without restoring the background, HUD or footer, and slides out to the right.
            HideBackgroundOnHide = false;
            ShowHudAfterHide = false;
            ShowFooterAfterHide = false;
            DialogTransitionMode = DialogTransitionMode.SlideRight;
            this.Hide(() => {
                // The action is copied and cleared before it runs, so it runs at most once per
                // Show.
                var a = onClickClose;
                onClickClose = null;
                if(a != null) {
                    a();
                }
            });
        }

        public void Show(Action onClickClose, Action callback)
        {
            this.onClickClose = onClickClose;
            Show(callback);
        }

        protected override IEnumerator PlayShow()
        {
            if(!initialized) {
                RewardDetailViewBuilder builder =
                    GetComponent<RewardDetailViewBuilder>();

                // Uses the war field set by Initialize, so Initialize must run before the first
                // show.
                WarFieldRewardDetailViewModel viewModel =
                    new WarFieldRewardDetailViewModelBuilder().
                    BuildByWarFieldID(warField.ID);

                UIPanel rewardPanel = null;
                yield return StartCoroutine(builder.BuildInitializer(
                contentRoot, viewModel, (controller) => {
                    Action<UnityEngine.Transform> changeLayer = null;
                    // Declared as null first so the lambda can call itself; moves the whole built
                    // hierarchy onto this dialog's layer.
                    changeLayer = (trans) => {
                        trans.gameObject.layer = gameObject.layer;
                        foreach(UnityEngine.Transform child in trans) {
                            changeLayer(child);
                        }
                    };
                    changeLayer(controller.transform);

                    // The built panel's own UIPanel is destroyed and its title hidden, and each
                    // widget's depth is raised by 200, for example 5 becomes 205.
                    rewardPanel = controller.GetComponentInChildren<UIPanel>();
                    var go = rewardPanel.gameObject;
                    var title = go.transform.FindChild("Title").gameObject;
                    title.SetActive(false);
                    UnityEngine.Object.Destroy(rewardPanel);

                    foreach(var widget in go.transform.GetComponentsInChildren<UIWidget>()) {
                        widget.depth += 200;
                    }

                    // Anchors are recomputed after the panel removal so the widgets lay out again.
                    foreach(var rect in go.transform.GetComponentsInChildren<UIRect>()) {
                        rect.ResetAnchors();
                        rect.UpdateAnchors();
                    }

                    // A zero duration sets the content's alpha to 1 at once.
                    TweenAlpha.Begin(controller.gameObject, 0f, 1f);
                    initialized = true;
                }));
            }

            RemoveOffset();

            // The counter drops to 0 in the animation's completion callback, and the loop waits
            // for it.
            var waitCount = 1;

            // 表示
            BasicDialogAnimationController.Show(DialogTransitionMode, () => {
                waitCount--;
            });

            while (waitCount > 0) {
                yield return null;
            }
            yield break;
        }

        protected override IEnumerator PlayHide()
        {
            var waitCount = 1;

            BasicDialogAnimationController.Hide(DialogTransitionMode, () => {
                waitCount--;
            });

            while (waitCount > 0) {
                yield return null;
            }

            // Undoes the offset change that PlayShow made.
            ResetOffset();
            yield break;
        }
    }
}
