/*
 * Drives an automatic banishment dialog with a table-driven state machine that advances once per
 * frame in Update. Initialize starts the banishment on the supplied AutoBanishment, hides the
 * title and message labels, buttons and group headers, and starts the machine. The initial state
 * waits for candidates; the dialog then opens and shows them for confirmation, and after OK it
 * shows the earned money with a sound. The close button either refreshes the candidates or ends,
 * and cancel or Back ends; ending plays the close transition, calls onClosed, unloads a sound bank
 * it loaded itself and destroys the dialog and the AutoBanishment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel.DeAL;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.StateMachine.WithTransitionTable;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.CharacterBanishment.AutoBanishment
{

    public class AutoBanishmentDialog : GameBehaviour, IBackKeyAcceptable
    {
        /// <summary>Dialog state machine event type.</summary>
        public enum EventType
        {
            BanishmentInitialized,
            Opened,
            Confirm,
            Cancel,
            Continue,
            Refreshed,
            Finished,
            Closed,
        }
            
        [SerializeField]
        private UILabel confirmationTitleLabel;

        [SerializeField]
        private UILabel resultTitleLabel;

        [SerializeField]
        private UILabel confirmationMessageLabel;

        [SerializeField]
        private UILabel resultMessageLabel;

        [SerializeField]
        private string resultMessageFormat;

        [SerializeField]
        private UITable characterTable;

        /// <summary>
        /// Passed to BeginBanishment, and its count sets how many boundary indices UpdateCharacters
        /// walks; with the default two entries it looks up map keys 0 and 1, one header each.
        /// </summary>
        [SerializeField]
        private List<uint> rarityBoundaries = new List<uint>() { 3, 1 }; // Contains target rarity.

        /// <summary>
        /// Indexed by group number minus one, so group 1 of the candidate map fills element 0.
        /// </summary>
        [SerializeField]
        private List<AutoBanishmentCharacterGroupUI> characterGroupUIList;

        [SerializeField]
        private List<GameObject> characterGroupHeaderGOList;

        [SerializeField]
        private UIWidget confirmationButtonsWidget;

        [SerializeField]
        private UIWidget resultButtonsWidget;

        [SerializeField]
        private UIWidget okButtonWidget;

        [SerializeField]
        private UIWidget cancelButtonWidget;

        [SerializeField]
        private UIWidget closeButtonWidget;

        [SerializeField]
        private int targetCountPerGroup = 5; // Target group size.

        /// <summary>
        /// Passed with targetCountPerGroup to BeginBanishment; the dialog itself reads only the
        /// resulting candidate map.
        /// </summary>
        [SerializeField]
        private int targetGroupMax = 4; // Banishment candidate group max size.

        [SerializeField]
        private AutoBanishmentDialogTransition dialogTransition;

        [SerializeField]
        private Landetix.GameComponent.Common.UI.BackgroundColorFilter backgroundColorFilter;

        private AutoBanishment autoBanishment;

        private Action onClosed;

        private string seBankName = "CityUISE";

        public Landetix.GameComponent.Common.UI.BackgroundColorFilter BackgroundColorFilter
        {
            get { return this.backgroundColorFilter; }
        }

        private Fsm<AutoBanishmentDialog, AutoBanishmentDialog.EventType> fsm;

        /// <summary>
        /// Null until Initialize has built the state machine.
        /// </summary>
        public FsmState<AutoBanishmentDialog, AutoBanishmentDialog.EventType> CurrentState
        {
            get { return (this.fsm == null) ? null : this.fsm.CurrentState; }
        }

        /// <summary>
        /// True only when this dialog loaded the bank itself, so FinalizeFsm unloads it only then
        /// and leaves a bank loaded elsewhere in place.
        /// </summary>
        private bool isSEBankLoaded;

        /// <summary>MonoBehaviour methods</summary>
        private void Update()
        {
            // Update can run before Initialize, so the machine is advanced only once it exists;
            // each frame lets the current state poll, as InitialState does.
            if (this.fsm != null)
            {
                this.fsm.Update();
            }
        }

        /// <summary>Initialize this dialog with settings of individual config.</summary>
        public void Initialize(AutoBanishment autoBanishment, Action onClosed)
        {
            this.autoBanishment = autoBanishment;
            this.onClosed = onClosed;

            this.fsm = new Fsm<AutoBanishmentDialog, EventType>(this);
            var initialState = new InitialState();
            var openingState = new OpeningState();
            var confirmationState = new ConfirmationState();
            var resultState = new ResultState();
            var refreshState = new RefreshState();
            var finishState = new FinishState();
            var closingState = new ClosingState();
            var finalState = new FinalState();

            this.fsm.AddState(initialState);
            this.fsm.AddState(openingState);
            this.fsm.AddState(confirmationState);
            this.fsm.AddState(resultState);
            this.fsm.AddState(refreshState);
            this.fsm.AddState(finishState);
            this.fsm.AddState(closingState);
            this.fsm.AddState(finalState);

            // Cancel from confirmation or result passes through FinishState and ClosingState so
            // the close transition plays, while Cancel from the initial state jumps straight to
            // FinalState because the dialog was never opened.
            initialState.AddTransition(EventType.BanishmentInitialized, openingState);
            initialState.AddTransition(EventType.Cancel, finalState);
            openingState.AddTransition(EventType.Opened, confirmationState);
            confirmationState.AddTransition(EventType.Confirm, resultState);
            confirmationState.AddTransition(EventType.Cancel, finishState);
            resultState.AddTransition(EventType.Continue, refreshState);
            resultState.AddTransition(EventType.Cancel, finishState);
            refreshState.AddTransition(EventType.Refreshed, confirmationState);
            finishState.AddTransition(EventType.Finished, closingState);
            closingState.AddTransition(EventType.Closed, finalState);

            // Start banishment.
            this.autoBanishment.Initialize();
            // Candidates are not read here; InitialState.Update polls
            // CurrentBanishmentUserCharacters each frame until it is set.
            this.autoBanishment.BeginBanishment(this.rarityBoundaries, this.targetCountPerGroup, this.targetGroupMax);

            var parent = this.GetComponentInParent<UIRect>(); // Force initialize position.
            var rect = this.GetComponent<UIRect>();
            rect.SetAnchor(parent.gameObject);
            parent.UpdateAnchors();

            // Initialize UI.
            if (this.characterGroupUIList == null)
            {
                this.characterGroupUIList = new List<AutoBanishmentCharacterGroupUI>();
            }

            this.characterGroupUIList.ForEach((AutoBanishmentCharacterGroupUI characterGroupUI) =>
                {
                    characterGroupUI.Initialize();
                });

            if (this.characterGroupHeaderGOList == null)
            {
                this.characterGroupHeaderGOList = new List<GameObject>();
            }

            // Headers stay hidden until UpdateCharacters shows those whose boundary has
            // candidates.
            this.characterGroupHeaderGOList.ForEach((GameObject go) =>
                {
                    go.SetActive(false);
                });

            // Hide button area is has.
            this.confirmationTitleLabel.gameObject.SetActive(false);
            this.resultTitleLabel.gameObject.SetActive(false);
            this.confirmationMessageLabel.gameObject.SetActive(false);
            this.resultMessageLabel.gameObject.SetActive(false);
            this.okButtonWidget.gameObject.SetActive(false);
            this.cancelButtonWidget.gameObject.SetActive(false);
            this.closeButtonWidget.gameObject.SetActive(false);

            // Acquire SE bank.
            this.isSEBankLoaded = false;
            if (!DeALAudio.Instance.IsBankLoaded(this.seBankName))
            {
                DeALAudio.Instance.LoadBank(this.seBankName);
                this.isSEBankLoaded = true;
            }

            this.dialogTransition.Initialize();
            // Started after all setup so the states that run from here find the UI hidden and the
            // transition initialized.
            fsm.Start(initialState);
        }

        private void Trigger(EventType eventType)
        {
            this.fsm.Trigger(eventType);
        }

        // In each state.

        private void Open()
        {
            StartCoroutine(this.OpenRoutine());
        }

        private IEnumerator OpenRoutine()
        {
            string touchGuardKey = "AutoBanishmentDialog.Open";
            // Blocks touches for the whole open transition; released below with the same key.
            TouchGuardManager.Guard(touchGuardKey);

            int waitCount = 0;
            waitCount++;
            dialogTransition.Open(() => waitCount--);

            while (waitCount > 0)
            {
                yield return null;
            }

            // Registered as the Back target only after the open transition ends; FinalizeFsm
            // removes it.
            HistoryManager.PushBackableElem(this);

            TouchGuardManager.Unguard(touchGuardKey);
            this.Trigger(EventType.Opened);
        }

        private void Finish()
        {
            // Called straight from FinishState.Enter, so FinishState only passes through to
            // ClosingState.
            this.Trigger(EventType.Finished);
        }

        private void Close()
        {
            StartCoroutine(this.CloseRoutine());
        }

        private IEnumerator CloseRoutine()
        {
            string touchGuardKey = "AutoBanishmentDialog.Close";
            TouchGuardManager.Guard(touchGuardKey);

            int waitCount = 0;
            waitCount++;
            this.dialogTransition.Close(() => waitCount--);

            while (waitCount > 0)
            {
                yield return null;
            }

            TouchGuardManager.Unguard(touchGuardKey);
            // Closed moves to FinalState, whose Enter destroys this dialog, so this is the
            // routine's last step.
            this.Trigger(EventType.Closed);
        }

        /// <summary>
        /// Rebuilds the candidate layout from a map keyed first by boundary index and then by
        /// 1-based group number. Headers and filled group UIs are stacked by lowering position.y by
        /// one per visible element, and unused group UIs are emptied and all placed at the final
        /// position. Example: boundary 0 holding groups 1 and 2 with boundary 1 empty puts header 0
        /// at y 0, UI 0 at -1 and UI 1 at -2, hides header 1, and empties UIs 2 onward at -3.
        /// </summary>
        private void UpdateCharacters()
        {
            // Assuming that current banishment candidates.
            var characterMap = this.autoBanishment.CurrentBanishmentUserCharactersMap;
            // A null map is treated as empty, which hides the headers and empties every group UI.
            if (characterMap == null)
                characterMap = new Dictionary<int, Dictionary<int, List<UserCharacterModel>>>();

            // Arrange group UIs position vertical order.
            var position = Vector3.zero;
            var activeGroupIndexSet = new HashSet<int>();
            for (int i = 0; i < this.rarityBoundaries.Count; i++)
            {
                bool hasCountData = false;
                Dictionary<int, List<UserCharacterModel>> boundaryMap = null;

                if (characterMap.ContainsKey(i))
                {
                    boundaryMap = characterMap[i];
                    hasCountData = boundaryMap.Count > 0;
                }

                // Headers past the end of the header list are skipped, but their boundary's groups
                // are still laid out.
                if (this.characterGroupHeaderGOList.Count > i)
                {
                    this.characterGroupHeaderGOList[i].SetActive(hasCountData);
                    if (hasCountData)
                    {
                        this.characterGroupHeaderGOList[i].transform.localPosition = position;
                        position.y--;
                    }
                }

                if (!hasCountData) continue;

                // UI has the order with already sorted model in map.
                var enumerator = boundaryMap.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var pair = enumerator.Current;
                    int groupIndex = pair.Key;
                    int uiIndex = groupIndex - 1; // Equals array index.
                    // Recorded even when no UI exists for the group; such indices are out of range
                    // and never match in the clearing loop below.
                    activeGroupIndexSet.Add(uiIndex);

                    var userCharacterList = pair.Value;
                    var items = new List<IItem>();
                    userCharacterList.ForEach((UserCharacterModel userCharacter) =>
                        {
                            CharacterItemData itemData = InventoryDataModel.GetItemData<CharacterItemData>(InventoryItemType.Character, userCharacter.CharacterID);
                            items.Add(itemData);
                        });

                    // Count >= groupIndex keeps uiIndex in range; groups numbered past the UI list
                    // are left out.
                    if (this.characterGroupUIList.Count >= groupIndex)
                    {
                        AutoBanishmentCharacterGroupUI characterGroupUI = this.characterGroupUIList[uiIndex];
                        characterGroupUI.ChangeCharacters(items);
                        characterGroupUI.transform.localPosition = position;
                        position.y--;
                    }
                }
            }

            // Every UI not filled above is cleared; they share one position because position is
            // not lowered here.
            for (int i = 0; i < this.characterGroupUIList.Count; i++)
            {
                if (activeGroupIndexSet.Contains(i)) continue;
                var characterGroupUI = this.characterGroupUIList[i];
                characterGroupUI.ChangeCharacters(new List<IItem>());
                characterGroupUI.transform.localPosition = position;
            }

            this.characterTable.Reposition();
        }

        private void ShowResult()
        {
            StartCoroutine(this.ShowResultRoutine());
        }

        private IEnumerator ShowResultRoutine()
        {
            string touchGuardKey = "AutoBanishmentDialog.ShowResult";
            TouchGuardManager.Guard(touchGuardKey);

            int waitCount = 0;

            // Two completions are awaited, the sound coroutine and the result transition. No event
            // follows, so ResultState stays until the close button or Back.
            waitCount += 2;
            StartCoroutine(this.PlayBanishmentSERoutine(() => waitCount--)); // Set SE.
            // The format receives LastEarnMoney as argument 0.
            dialogTransition.ShowResult(string.Format(this.resultMessageFormat, this.autoBanishment.LastEarnMoney), () => waitCount--);

            while (waitCount > 0)
            {
                yield return null;
            }

            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// Waits up to about three seconds of frame time for the bank, since the one loaded in
        /// Initialize may not be ready yet. The sound plays only if the bank is loaded, and the
        /// callback runs either way so ShowResultRoutine is never left waiting.
        /// </summary>
        private IEnumerator PlayBanishmentSERoutine(Action callback)
        {
            // Wait audio resource is loaded.
            float elapsedTime = 0.0f;
            float expiration = 3.0f;
            while (!DeALAudio.Instance.IsBankLoaded(this.seBankName) && elapsedTime <= expiration)
            {
                yield return null;
                elapsedTime += Time.deltaTime;
            }

            if (DeALAudio.Instance.IsBankLoaded(this.seBankName))
            {
                DeALAudio.Instance.Play(this.seBankName, "RetrieveMoney", (Action<PlayCompletedAudioNotice>)null);
            }

            callback();
        }

        private void ShowConfirmation()
        {
            StartCoroutine(this.ShowConfirmationRoutine());
        }

        private IEnumerator ShowConfirmationRoutine()
        {
            string touchGuardKey = "AutoBanishmentDialog.ShowConfirmation";
            TouchGuardManager.Guard(touchGuardKey);

            int waitCount = 0;
            waitCount++;
            // UpdateCharacters is handed to the transition as a callback so the new candidates are
            // filled in at the point the transition chooses; the second callback ends the wait.
            dialogTransition.ShowConfirmation(() => this.UpdateCharacters(), () => waitCount--);

            while (waitCount > 0)
            {
                yield return null;
            }

            TouchGuardManager.Unguard(touchGuardKey);
            // Refreshed returns to ConfirmationState, which does nothing on entry and waits for a
            // button.
            this.Trigger(EventType.Refreshed);
        }

        /// <summary>
        /// Runs from FinalState.Enter as the last step; onClosed is called before the bank is
        /// unloaded and both objects are destroyed.
        /// </summary>
        private void FinalizeFsm()
        {
            HistoryManager.RemoveBackableElem(this);

            if (this.onClosed != null) this.onClosed(); // Inform where called.

            if (this.isSEBankLoaded)
                DeALAudio.Instance.UnloadBank(this.seBankName);

            // Destroy this dialog.
            Destroy(this.autoBanishment);
            Destroy(this.gameObject);
        }

        /// <summary>Trigger from UI.</summary>
        public void Back()
        {
            // Cancels the banishment before moving the dialog; from confirmation or result, Cancel
            // leads through FinishState to the close transition.
            this.autoBanishment.Trigger(AutoBanishment.EventType.CancelBanishment);
            this.Trigger(EventType.Cancel);
        }

        public void OnClickOkButton()
        {
            // Executes the banishment first, then Confirm enters ResultState, which shows
            // LastEarnMoney.
            this.autoBanishment.Trigger(AutoBanishment.EventType.ExecuteBanishment);
            this.Trigger(EventType.Confirm);
        }

        public void OnClickCancelButton()
        {
            this.autoBanishment.Trigger(AutoBanishment.EventType.CancelBanishment);
            this.Trigger(EventType.Cancel);
        }

        public void OnClickCloseButton()
        {
            // With no candidates the dialog ends as a cancel; otherwise Continue refreshes the
            // confirmation with the current candidates.
            if (this.autoBanishment.CurrentBanishmentUserCharacters == null ||
                this.autoBanishment.CurrentBanishmentUserCharacters.Count == 0)
            {
                this.autoBanishment.Trigger(AutoBanishment.EventType.CancelBanishment);
                this.Trigger(EventType.Cancel);
            }
            else
            {
                this.Trigger(EventType.Continue);
            }
        }


        /// <summary>State machine's states.</summary>
        private class InitialState : FsmState<AutoBanishmentDialog, EventType>
        {
            /// <summary>
            /// Polls each frame until AutoBanishment has produced its candidate list. An empty list
            /// cancels straight to FinalState without opening; otherwise the groups are filled
            /// before the open transition starts.
            /// </summary>
            public override void Update(AutoBanishmentDialog dialog)
            {
                if (dialog.autoBanishment.CurrentBanishmentUserCharacters != null)
                {
                    if (dialog.autoBanishment.CurrentBanishmentUserCharacters.Count == 0)
                    {
                        dialog.Trigger(EventType.Cancel);
                    }
                    else
                    {
                        dialog.UpdateCharacters();
                        dialog.Trigger(EventType.BanishmentInitialized);
                    }
                }
            }

            public override void Enter(AutoBanishmentDialog dialog)
            {
                // With auto banishment disabled, Cancel moves straight to FinalState, which
                // finalizes and destroys the dialog.
                if (!dialog.autoBanishment.Config.EnableAutoBanishment)
                {
                    dialog.Trigger(EventType.Cancel);
                }
            }
        }

        private class OpeningState : FsmState<AutoBanishmentDialog, EventType>
        {
            public override void Enter(AutoBanishmentDialog dialog)
            {
                dialog.Open();
            }
        }

        /// <summary>
        /// Has no actions; the dialog leaves it only through OK, the cancel button or Back.
        /// </summary>
        private class ConfirmationState : FsmState<AutoBanishmentDialog, EventType>
        {
        }

        private class ResultState : FsmState<AutoBanishmentDialog, EventType>
        {
            public override void Enter(AutoBanishmentDialog dialog)
            {
                dialog.ShowResult();
            }
        }

        private class RefreshState : FsmState<AutoBanishmentDialog, EventType>
        {
            public override void Enter(AutoBanishmentDialog dialog)
            {
                dialog.ShowConfirmation();
            }
        }

        private class FinishState : FsmState<AutoBanishmentDialog, EventType>
        {

            public override void Enter(AutoBanishmentDialog dialog)
            {
                dialog.Finish();
            }
        }

        private class ClosingState : FsmState<AutoBanishmentDialog, EventType>
        {

            public override void Enter(AutoBanishmentDialog dialog)
            {
                dialog.Close();
            }
        }

        private class FinalState : FsmState<AutoBanishmentDialog, EventType>
        {

            public override void Enter(AutoBanishmentDialog dialog)
            {
                dialog.FinalizeFsm();
            }
        }
    }
}
