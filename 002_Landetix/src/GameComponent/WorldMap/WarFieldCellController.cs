/*
 * Controls one war field entry in the world map list. Initialize binds a view model plus the
 * user's stamina and ticket holdings, fills the title, difficulty and entrance cost labels, picks
 * the grade sprite and leaves the cell transparent. Display, Hide and their immediate variants
 * fade the whole cell, while DisplaySubItem plays the ShowSubItem animation to reveal the grade. A
 * click guards touches, waits for the WarFieldClicked animation and then raises Tap with the
 * cell's GameObject. Every frame, Update recolours the cost labels and toggles the lack sprite
 * according to whether the entrance resource is sufficient.
 */
using UnityEngine;

using System.Collections;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.Model.WorldMap;
using Landetix.Model.WarField;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Common;
using Landetix.Dao.PlayerData;
using TeldaRel.Localize;
using System;

namespace Landetix.GameComponent.WorldMap {
    [RequireComponent(typeof(Animation))]
    public class WarFieldCellController : GameBehaviour, ICellController {

        /// <summary>
        /// Starts with an empty handler, so raising it with no subscribers is harmless.
        /// </summary>
        public event Action<GameObject> Tap = (a) => { };

        /// <summary>
        /// The touch guard key set by OnCellClick; this class never lifts the guard.
        /// </summary>
        public const string WarFieldCellTouchGuardKey = "WarFieldCellController.SelectWarField";

        Animation anim;

        AbstractWarFieldViewModel viewModel = null;

        [SerializeField]
        UILabel titleLabel;

        [SerializeField]
        UILabel resourceTitleLabel;

        [SerializeField]
        UILabel staminaLabel;

        [SerializeField]
        UILabel difficultyLabel;

        [SerializeField]
        GameObject gradeBase;

        [SerializeField]
        UISprite evaluationSprite;

        [SerializeField]
        UISprite lackSprite;

        UserModel userModel;
        InventoryItemWarFieldTicket inventoryItemWarFieldTicket;

        /// <summary>
        /// Applied to both cost labels when the resource is short, while defaultResourceCololr
        /// holds the colour to restore.
        /// </summary>
        readonly Color lackResourceColor = Color.red;
        Color defaultResourceCololr;

        public AbstractWarFieldViewModel ViewModel {
            get { return viewModel; }
        }

        /// <summary>
        /// Must run before Update does anything, since UpdateLackResourceViews returns while
        /// viewModel is null. A view model with IsDisplayed false deactivates the cell, which makes
        /// the display and hide methods go straight to their callbacks.
        /// </summary>
        public void Initialize(AbstractWarFieldViewModel viewModel, UserModel userModel, InventoryItemWarFieldTicket inventoryItemWarFieldTicket) {
            this.viewModel = viewModel;
            this.userModel = userModel;
            this.inventoryItemWarFieldTicket = inventoryItemWarFieldTicket;

            gameObject.SetActive(this.viewModel.IsDisplayed);

            titleLabel.text = viewModel.Title;
            difficultyLabel.text = CityUITools.NumericStringHalfToFull(viewModel.Model.Difficulty.ToString());
            SetResourceText();

            anim = GetComponent<Animation>();

            // Cells start fully transparent until Display or DisplayImmediately makes them
            // visible.
            GetComponent<UIWidget>().alpha = 0;

            gameObject.GetComponent<UIPlayAnimation>();

            SetEvaluationSprite();
        }


        /// <summary>
        /// An inactive cell calls the callback at once; an active one fades to full alpha over 0.15
        /// seconds and calls it when the tween finishes.
        /// </summary>
        public void Display(System.Action callback) {
            if (!gameObject.activeInHierarchy) {
                if (callback != null) {
                    callback();
                }

                return;
            }

            var tweenAlpha = TweenAlpha.Begin(gameObject, 0.15f, 1.0f);

            tweenAlpha.AddOnFinished(() => {
                callback();
            });
        }

        public void DisplayImmediately() {
            TweenAlpha.Begin(gameObject, 0, 1.0f);
        }


        /// <summary>
        /// The Tap event is delayed until the click animation has finished, and touches stay
        /// guarded under WarFieldCellTouchGuardKey in the meantime.
        /// </summary>
        public void OnCellClick() {
            TouchGuardManager.Guard(WarFieldCellTouchGuardKey);

            StartCoroutine(WaitToTapAnimation(() => {
                Tap(gameObject);
            }));
        }

        /// <summary>
        /// Resets every UIButton's colour to Normal instantly before returning the GameObject, so a
        /// copy made from it does not carry a pressed or hover tint.
        /// </summary>
        public GameObject GetCell() {
            UIButton[] btns = gameObject.GetComponents<UIButton>();
            foreach (UIButton btn in btns) {
                btn.GetComponent<UIButtonColor>().SetState(UIButtonColor.State.Normal, true);
            }
            return gameObject;
        }

        public void DisplaySubItem(System.Action callback = null) {
            if (!gameObject.activeInHierarchy) {
                if (callback != null) {
                    callback();
                }

                return;
            }

            StartCoroutine(GetDislpaySubItemIEnumerator(callback));

        }
        /// <summary>
        /// Jumps the ShowSubItem animation state to its end and shows the grade base at full alpha
        /// without a tween. It does nothing for an inactive or unevaluated cell.
        /// </summary>
        public void DisplaySubItemImmediately() {
            if (!gameObject.activeInHierarchy) {
                return;
            }

            if (viewModel.GetCurrentEvaluation() == WarFieldEvaluation.NotEvaluated) {
                return;
            }

            var clip = anim.GetClip("ShowSubItem");

            anim["ShowSubItem"].time = clip.length;

            TweenAlpha.Begin(gradeBase, 0.0f, 1.0f);
        }

        /// <summary>
        /// Compares model IDs only, so two view model objects for the same war field match.
        /// </summary>
        public bool IsEqual(AbstractWarFieldViewModel viewModel) {
            return (ViewModel.Model.ID == viewModel.Model.ID);
        }

        void SetResourceText() {
            var title = string.Empty;
            var resource = string.Empty;

            // Captured before UpdateLackResourceViews runs below, so the first call records the
            // label's own colour for later restoring.
            defaultResourceCololr = staminaLabel.color;

            // Fields entered with a ticket show the ticket count instead of the stamina cost; any
            // other value falls back to the stamina display.
            switch (viewModel.Model.WarFieldEntranceResource) {
            case WarFieldEntranceResource.Stamina:
                title = Text.Get("war_field_selection.stamina");
                resource = CityUITools.NumericStringHalfToFull(viewModel.Model.NeedStamina.ToString());
                break;
            case WarFieldEntranceResource.WarFieldTicket:
                title = Text.Get("war_field_selection.war_field_ticket");
                resource = CityUITools.NumericStringHalfToFull(viewModel.Model.WarFieldTicketNum.ToString());
                break;
            default:
                resource = CityUITools.NumericStringHalfToFull(viewModel.Model.NeedStamina.ToString());
                //例外時はスタミナを指定しておく
                title = Text.Get("war_field_selection.stamina");
                break;
            }

            UpdateLackResourceViews();
            resourceTitleLabel.text = title;
            staminaLabel.text = resource;
        }

        /// <summary>
        /// If the clip exists, this waits frame by frame until the WarFieldClicked state time
        /// reaches the clip length. Without the clip, the callback runs at once.
        /// </summary>
        IEnumerator WaitToTapAnimation(System.Action callback) {
            var clip = GetComponent<Animation>().GetClip("WarFieldClicked");

            if (clip != null) {
                while (clip.length > GetComponent<Animation>()["WarFieldClicked"].time) {
                    yield return null;
                }
            }

            if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// NotEvaluated and any unlisted grade hide the grade base, while S to C show it with the
        /// matching sprite name.
        /// </summary>
        void SetEvaluationSprite() {
            switch (viewModel.GetCurrentEvaluation()) {
            case WarFieldEvaluation.NotEvaluated:
                gradeBase.SetActive(false);
                break;
            case WarFieldEvaluation.S:
                gradeBase.SetActive(true);
                evaluationSprite.spriteName = "rank_s";
                break;
            case WarFieldEvaluation.A:
                gradeBase.SetActive(true);
                evaluationSprite.spriteName = "rank_a";
                break;
            case WarFieldEvaluation.B:
                gradeBase.SetActive(true);
                evaluationSprite.spriteName = "rank_b";
                break;
            case WarFieldEvaluation.C:
                gradeBase.SetActive(true);
                evaluationSprite.spriteName = "rank_c";
                break;
            default:
                gradeBase.SetActive(false);
                break;
            }
        }

        /// <summary>
        /// With no grade nothing is shown, and when another animation is playing the grade is
        /// shown immediately; the callback is invoked in either case.
        /// </summary>
        IEnumerator GetDislpaySubItemIEnumerator(System.Action callback) {
            if (viewModel.GetCurrentEvaluation() == WarFieldEvaluation.NotEvaluated) {
                if (callback != null) {
                    callback();
                }
                yield break;
            }

            // The body always ends in yield break, so this loop never repeats and works as a
            // single test.
            while (anim.isPlaying) {
                DisplaySubItemImmediately();
                if (callback != null) {
                    callback();
                }
                yield break;
            }

            // The grade base fades in over 0.25 seconds while ShowSubItem plays, and the loop
            // below waits until no animation on the component is playing.
            anim.Play("ShowSubItem");

            TweenAlpha.Begin(gradeBase, 0.25f, 1.0f);

            while (anim.isPlaying) {
                yield return null;
            }

            // Forces the evaluation sprite visible at the end, whatever state the animation left
            // it in.
            evaluationSprite.alpha = 1;
            evaluationSprite.gameObject.SetActive(true);

            if (callback != null) {
                callback();
            }

            yield return null;
        }

        /// <summary>
        /// Same shape as Display, but it fades to 0 over 0.5 seconds and the cell stays active.
        /// </summary>
        public void Hide(System.Action callback) {
            if (!gameObject.activeInHierarchy) {
                if (callback != null) {
                    callback();
                }

                return;
            }

            var tweenAlpha = TweenAlpha.Begin(gameObject, 0.5f, 0);

            tweenAlpha.AddOnFinished(() => {
                callback();
            });
        }

        public void HideImmediately() {
            if (!gameObject.activeInHierarchy) {
                return;
            }

            TweenAlpha.Begin(gameObject, 0, 0);
        }

        /// <summary> スタミナ・戦場チケット不足時に呼び出される</summary>
        void UpdateLackResourceViews() {
            // Covers Update calls made before Initialize has bound a view model.
            if (viewModel == null) {
                return;
            }

            // 前提条件:
            // WarFieldCellController.UpdateLackResouceViewsとWarFieldController.UpdateHeaderのロジックが連動しているため、
            // 変更時は連動させて変更する.
            //
            // この前提が守られていない場合、不整合が生じる可能性がある.
            if (viewModel.Model.HasEnoughResource(userModel, inventoryItemWarFieldTicket)) {
                staminaLabel.color = defaultResourceCololr;
                resourceTitleLabel.color = defaultResourceCololr;
                lackSprite.gameObject.SetActive(false);
            }
            else {
                staminaLabel.color = lackResourceColor;
                resourceTitleLabel.color = lackResourceColor;
                lackSprite.gameObject.SetActive(true);
            }
        }

        void Start () {
        }

        void Update () {
            // Re-evaluated every frame so the cost colours and lack sprite follow changes to the
            // UserModel and ticket objects given to Initialize, without reinitializing.
            UpdateLackResourceViews();
        }
    }
}
