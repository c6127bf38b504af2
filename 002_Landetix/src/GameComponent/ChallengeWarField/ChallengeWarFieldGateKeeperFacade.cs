/*
 * Checks whether the player may enter the challenge war field and shows the dialog that matches
 * the first blocking status. Initialize stores the model, the dialog parent and the deck-organize
 * action, and it must run before CheckIfEnterable. CheckIfEnterable asks the model for a status
 * list and handles one status from a fixed priority order. Each dialog path hides the header and
 * footer first. When the dialog closes, it either reloads the challenge war scene or runs
 * CloseOverlaidDialog, which shows the HUD again and then calls onCancel. Dialogs are built from
 * prefabs, and the built instance is kept in a field so the close handler can destroy it.
 */
#region using

using Landetix.Model.ChallengeWarField;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#endregion

namespace Landetix.GameComponent.ChallengeWarField
{
    /// <summary>
    /// チャレンジウォーへの入場可否を確認し、必要なダイアログを表示します。
    /// </summary>
    public class ChallengeWarFieldGateKeeperFacade : GameBehaviour
    {
        #region Serialize Field

        /// <summary>
        /// Each prefab is instantiated on demand under parent by its Build method, which stores the
        /// new instance in the matching GameObject field below.
        /// </summary>
        [SerializeField]
        private GameObject simpleCloseDialogPrefab;     //!< 閉じるだけのダイアログ

        [SerializeField]
        private GameObject toDeckOrganizeDialogPrefab;  //!< デッキ編成へ誘導するダイアログ

        [SerializeField]
        private GameObject deckCostOverDialogPrefab;  //!< デッキコストオーバーのダイアログ

        #endregion

        #region Private Field

        /// <summary>
        /// Each of these fields holds only the most recently built instance of its prefab. Building
        /// the same dialog again before the first one closes replaces the reference, and the close
        /// handler destroys whatever the field holds at that moment.
        /// </summary>
        private GameObject simpleCloseDialogGO;     //!< 閉じるだけのダイアログ

        private GameObject toDeckOrganizeDialogGO;  //!< デッキ編成へ誘導するダイアログ

        private GameObject deckCostOverDialogGO;  //!< デッキコストオーバーのダイアログ

        /// <summary>
        /// Parent for every built dialog and for the yes/no alert; it is null until Initialize
        /// assigns it.
        /// </summary>
        private GameObject parent;                      //!<  動的生成なので親のありかを格納しておく

        private ChallengeWarFieldGateKeeperModel gateKeeperModel;  //!< ChallengeWarFieldGateKeeperModel

        #endregion

        #region Public Method

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="gateKeeperModel">入場可否を判定するモデル。</param>
        /// <param name="parent">ダイアログの親。</param>
        /// <param name="OnDeckOrganize">デッキ編成へ進む際のコールバック。</param>
        public void Initialize(ChallengeWarFieldGateKeeperModel gateKeeperModel, GameObject parent, Action OnDeckOrganize)
        {
            this.gateKeeperModel = gateKeeperModel;

            this.parent = parent;

            // The action is stored here rather than passed directly to dialogs. Dialogs receive
            // OnDeckOrganize, which reads this field at the time the button is pressed.
            this.DeckOrganize = OnDeckOrganize;
        }

        /// <summary>
        /// Only the first status found is handled, in this order: OutOfTime, DeckCostOver,
        /// EnterConditionDeckCostOver, NoCharacterInDeck, CharacterCapacityOver, NonQualified,
        /// DuringCounting, LackOfCurrentPower, Success. A list holding both DeckCostOver and
        /// Success therefore shows only the cost dialog. If the list contains none of these
        /// statuses, nothing is shown and neither callback runs.
        /// </summary>
        public void CheckIfEnterable(Action<int> onSuccess, Action onCancel)
        {
            var statusList = this.gateKeeperModel.CheckIfEnterable();

            if (statusList.Contains(ChallengeWarFieldGateKeeperModel.Status.OutOfTime))
            {
                // The HUD is hidden while a dialog is open. Paths that go through
                // CloseOverlaidDialog show it again; paths that reload the scene do not.
                Hud.HudManager.Footer.HideImmediately();
                Hud.HudManager.Header.Hide();

                var controller = this.BuildSimpleCloseDialog();
                controller.Initialize(TeldaRel.Localize.Text.Get("challenge_war_field.gate_keeper.out_of_time"),
                                      TeldaRel.Localize.Text.Get("challenge_war_field.gate_keeper.out_of_time_title"));

                // Closing this dialog does not call onCancel. It destroys the dialog and reloads
                // the challenge war scene.
                controller.OnDialogClosed += () =>
                {
                    UnityEngine.Object.Destroy(simpleCloseDialogGO);
                    GameComponent.Common.SceneSwitcher.SwitchScene(GameComponent.Common.Scenes.ChallengeWarField);
                };

                controller.Open();
            }
            else if (statusList.Contains(ChallengeWarFieldGateKeeperModel.Status.DeckCostOver))
            {
                Hud.HudManager.Footer.HideImmediately();
                Hud.HudManager.Header.Hide();

                var controller = this.BuildDeckCostOverDialog();
                // This dialog offers two exits: deck organization through the stored action, or a
                // switch to the City scene.
                controller.Initialize(this.OnDeckOrganize, this.OnGotoCity, true);

                controller.OnDialogClosed += () =>
                {
                    // The coroutine runs on this component, not on the dialog. Destroying the
                    // dialog on the next line therefore does not stop the half-second wait before
                    // onCancel.
                    this.StartCoroutine(this.CloseOverlaidDialog(onCancel));
                    UnityEngine.Object.Destroy(this.deckCostOverDialogGO);
                };

                controller.Open();
            }
            else if (statusList.Contains(ChallengeWarFieldGateKeeperModel.Status.EnterConditionDeckCostOver))
            {
                Hud.HudManager.Footer.HideImmediately();
                Hud.HudManager.Header.Hide();

                var controller = this.BuildSimpleCloseDialog();
                controller.Initialize(TeldaRel.Localize.Text.Get("challenge_war_field.gate_keeper.deck_cost_over"),
                                      TeldaRel.Localize.Text.Get("challenge_war_field.gate_keeper.deck_cost_over_title"));

                controller.OnDialogClosed += () =>
                {
                    this.StartCoroutine(this.CloseOverlaidDialog(onCancel));
                    UnityEngine.Object.Destroy(this.simpleCloseDialogGO);
                };

                controller.Open();
            }
            else if (statusList.Contains(ChallengeWarFieldGateKeeperModel.Status.NoCharacterInDeck))
            {
                Hud.HudManager.Footer.HideImmediately();
                Hud.HudManager.Header.Hide();

                // Unlike the simple dialog, this one also receives OnDeckOrganize so the player
                // can jump to deck organization.
                var controller = this.BuildToDeckOrganizeDialog();
                controller.Initialize(TeldaRel.Localize.Text.Get("war_field.deck_selection.no_unit_available"),
                                      TeldaRel.Localize.Text.Get("war_field.deck_selection.no_unit_available_title"),
                                      this.OnDeckOrganize);

                controller.OnDialogClosed += () =>
                {
                    this.StartCoroutine(this.CloseOverlaidDialog(onCancel));
                    UnityEngine.Object.Destroy(this.toDeckOrganizeDialogGO);
                };

                controller.Open();
            }
            else if (statusList.Contains(ChallengeWarFieldGateKeeperModel.Status.CharacterCapacityOver))
            {
                Hud.HudManager.Footer.HideImmediately();
                Hud.HudManager.Header.Hide();

                var controller = this.BuildSimpleCloseDialog();
                controller.Initialize(TeldaRel.Localize.Text.Get("challenge_war_field.gate_keeper.character_capacity_over"),
                                      TeldaRel.Localize.Text.Get("challenge_war_field.gate_keeper.character_capacity_over_title"));

                controller.OnDialogClosed += () =>
                {
                    this.StartCoroutine(this.CloseOverlaidDialog(onCancel));
                    UnityEngine.Object.Destroy(this.simpleCloseDialogGO);
                };

                controller.Open();
            }
            else if (statusList.Contains(ChallengeWarFieldGateKeeperModel.Status.NonQualified))
            {
                Hud.HudManager.Footer.HideImmediately();
                Hud.HudManager.Header.Hide();

                var controller = this.BuildToDeckOrganizeDialog();
                controller.Initialize(TeldaRel.Localize.Text.Get("challenge_war_field.gate_keeper.non_qualified"),
                                      TeldaRel.Localize.Text.Get("challenge_war_field.gate_keeper.non_qualified_title"),
                                      this.OnDeckOrganize);

                controller.OnDialogClosed += () =>
                {
                    this.StartCoroutine(this.CloseOverlaidDialog(onCancel));
                    UnityEngine.Object.Destroy(this.toDeckOrganizeDialogGO);
                };

                controller.Open();
            }
            else if (statusList.Contains(ChallengeWarFieldGateKeeperModel.Status.DuringCounting))
            {
                Hud.HudManager.Footer.HideImmediately();
                Hud.HudManager.Header.Hide();

                var controller = this.BuildSimpleCloseDialog();
                controller.Initialize(TeldaRel.Localize.Text.Get("challenge_war_field.gate_keeper.during_counting"),
                                      TeldaRel.Localize.Text.Get("challenge_war_field.gate_keeper.during_counting_title"));

                // As with OutOfTime, closing reloads the scene instead of returning through
                // onCancel.
                controller.OnDialogClosed += () =>
                {
                    UnityEngine.Object.Destroy(this.simpleCloseDialogGO);
                    GameComponent.Common.SceneSwitcher.SwitchScene(GameComponent.Common.Scenes.ChallengeWarField);
                };

                controller.Open();
            }
            else if (statusList.Contains(ChallengeWarFieldGateKeeperModel.Status.LackOfCurrentPower))
            {
                // Without enough challenge power, entry goes through the header's gem flow, which
                // receives onSuccess and decides the value passed to it.
                if (this.gateKeeperModel.IsNearClosedTime() == true)
                {
                    Hud.HudManager.Footer.HideImmediately();
                    Hud.HudManager.Header.Hide();

                    // Near closing time the player confirms first. Yes restores the HUD, runs
                    // onCancel after the delay and starts the gem flow; no only restores the HUD
                    // and cancels.
                    Common.UI.AlertDialog.OpenYesNo(this.parent.transform,
                                                    TeldaRel.Localize.Text.Get("challenge_war_field.enter_confirmation.near_closed_title"),
                                                    TeldaRel.Localize.Text.Get("challenge_war_field.enter_confirmation.near_closed_msg"),
                                                    () =>
                                                    {
                                                        this.StartCoroutine(this.CloseOverlaidDialog(onCancel));
                                                        Hud.HudManager.Header.EnterChallengeWarFieldUsingGem(onSuccess);
                                                    },
                                                    () => { this.StartCoroutine(this.CloseOverlaidDialog(onCancel)); },
                                                    true);
                }
                else
                {
                    // onCancel runs immediately here, because the HUD was never hidden on this
                    // path, and then the gem flow takes over.
                    onCancel();
                    Hud.HudManager.Header.EnterChallengeWarFieldUsingGem(onSuccess);
                }
            }
            else if (statusList.Contains(ChallengeWarFieldGateKeeperModel.Status.Success))
            {
                // Entry is allowed. This path always passes 0 to onSuccess.
                if (this.gateKeeperModel.IsNearClosedTime() == true)
                {
                    Hud.HudManager.Footer.HideImmediately();
                    Hud.HudManager.Header.Hide();

                    // Yes calls onSuccess without showing the HUD that was hidden above; only the
                    // no button restores it.
                    Common.UI.AlertDialog.OpenYesNo(this.parent.transform,
                                                    TeldaRel.Localize.Text.Get("challenge_war_field.enter_confirmation.near_closed_title"),
                                                    TeldaRel.Localize.Text.Get("challenge_war_field.enter_confirmation.near_closed_msg"),
                                                    () => { onSuccess(0); },
                                                    () => { this.StartCoroutine(this.CloseOverlaidDialog(onCancel)); },
                                                    true);
                }
                else
                {
                    onSuccess(0);
                }
            }
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Starts as a no-op so that OnDeckOrganize can be called before Initialize replaces it.
        /// </summary>
        private System.Action DeckOrganize = () => { };

        private void OnDeckOrganize()
        {
            this.DeckOrganize();
        }

        private void OnGotoCity()
        {
            GameComponent.Common.SceneSwitcher.SwitchScene(GameComponent.Common.Scenes.City);
        }

        /// <summary>
        /// シンプルかつクローズのダイアログを作る
        /// </summary>
        /// <returns>作ったダイアログのコントローラ</returns>
        private Common.SimpleCloseDialogController BuildSimpleCloseDialog()
        {
            // The dialog is instantiated under parent but anchored to this component's own parent
            // object, so the two may be different objects. The other Build methods follow the same
            // pattern.
            this.simpleCloseDialogGO = NGUITools.AddChild(this.parent, this.simpleCloseDialogPrefab);
            this.simpleCloseDialogGO.GetComponent<UIWidget>().SetAnchor(this.gameObject.transform.parent.gameObject);

            return this.simpleCloseDialogGO.GetComponentInChildren<Common.SimpleCloseDialogController>();
        }

        private GameComponent.WorldMap.Dialog.ToDeckOrganizeDialogController BuildToDeckOrganizeDialog()
        {
            this.toDeckOrganizeDialogGO = NGUITools.AddChild(this.parent, this.toDeckOrganizeDialogPrefab);
            this.toDeckOrganizeDialogGO.GetComponent<UIWidget>().SetAnchor(this.gameObject.transform.parent.gameObject);

            return this.toDeckOrganizeDialogGO.GetComponentInChildren<GameComponent.WorldMap.Dialog.ToDeckOrganizeDialogController>();
        }

        private GameComponent.WorldMap.Dialog.DeckCostOverDialogController BuildDeckCostOverDialog()
        {
            this.deckCostOverDialogGO = NGUITools.AddChild(this.parent, this.deckCostOverDialogPrefab);
            this.deckCostOverDialogGO.GetComponent<UIWidget>().SetAnchor(this.gameObject.transform.parent.gameObject);

            return this.deckCostOverDialogGO.GetComponentInChildren<GameComponent.WorldMap.Dialog.DeckCostOverDialogController>();
        }

        /// <summary>
        /// Shows the footer and header in confirmation mode, waits half a second of scaled time,
        /// then runs the callback if one is given. The coroutine belongs to this component, so it
        /// stops without calling back if this object is destroyed during the wait.
        /// </summary>
        private IEnumerator CloseOverlaidDialog(System.Action callback)
        {
            Hud.HudManager.Footer.Show(Hud.HudMode.ChallengeWarFieldConfirmation, false);
            Hud.HudManager.Header.Show(Hud.HudMode.ChallengeWarFieldConfirmation);

            yield return new WaitForSeconds(0.5f);

            if (callback != null)
            {
                callback();
            }
        }

        #endregion
    }
}
