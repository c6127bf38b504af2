/*
 * Lets the player choose a trait book to inherit from, as the inner scene after slot selection.
 * GetInitializer builds the trait book candidate view models once, wraps them in a
 * TraitBookCandidatesViewModel and fills the scrollable grid with ListedTraitBook entries for the
 * current filter, rebuilding them when the filter changes. Each selection change writes the chosen
 * TraitBookID into the shared TraitInheritanceFacade, and the select button follows
 * facade.IsAbleToInherit. Select raises a confirmation dialog request whose yes action runs
 * Transmit, which executes the facade and raises TraitInherited. Opening and closing play takes
 * chosen by the neighbouring scene, with flags and a Func coordinating the handover.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TeldaRel.Scene;
using MateAnimatorExt;
using Landetix.GameComponent.CharacterReinforce.InnerScene;
using Landetix.GameComponent.CharacterTraitInheritance.Controller;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character.Trait;
using Landetix.Model.Character.TraitInheritance;
using UnityEngine;

namespace Landetix.GameComponent.CharacterTraitInheritance.InnerScene
{
    public class CharacterTraitInheritanceTraitBookSelectScene : InnerSceneBase, IBackKeyAcceptable
    {
        /// <summary>
        /// Member names are passed through ToString() as take names to PlayAtTime, so each name
        /// must match a take in transitionAnimation.
        /// </summary>
        private enum TransitionAnimationTake
        {
            OpeningForInheritedTraitSlotSelectScene,
            ClosingForInheritedTraitSlotSelectScene,
            ClosingForEffectScene,
        }

        [SerializeField]
        private AnimatorData transitionAnimation;

        [SerializeField]
        private UISprite noCandidateSprite;

        [SerializeField]
        private UIScrollableGrid traitBooksGrid;
        [SerializeField]
        private UIPanel traitBooksGridPanel;

        [SerializeField]
        private UIButton filterButton;
        [SerializeField]
        private UIButton selectButton;

        [SerializeField]
        private GameObject traitBookCandidatePrefab;

        [SerializeField]
        private float listBeingDisplayedAnimationDelay = 0.05f;

        /// <summary>
        /// Concrete candidate view models built once in GetInitializer; RemoveEmptyTraitBooks
        /// removes zero-count entries from it.
        /// </summary>
        private IList<TraitBookCandidateViewModel> traitBookCandidates;
        private TraitBookCandidatesViewModel traitBookCandidatesViewModel;

        private TraitInheritanceFacade traitInheritanceFacade;

        /// <summary>
        /// The same list instance is handed to traitBooksGrid.Contents, so it is changed in place
        /// and never replaced.
        /// </summary>
        private List<IScrollableGridContent> listedTraitBooks;
        
        /// <summary>
        /// Index of the listed entries by TraitBookID, rebuilt together with listedTraitBooks and
        /// used to refresh and prune the entries.
        /// </summary>
        private IDictionary<uint,ListedTraitBook> listedTraitBookMap;

        //  演出フラグ
        private bool transitionAnimationFinished;
        /// <summary>
        /// Each flag is cleared when GetCloser starts the matching closing take and set again only
        /// by its OnAbleTo... method; the IsAbleTo... methods expose it.
        /// </summary>
        private bool isAbleToTransitToEffectScene;
        private bool isAbleToTransitToInheritedTraitSlotSelectScene;

        /// <summary>
        /// The dialog receives the actions to run on the player's answer; a null before-trait name
        /// means no trait is being overridden.
        /// </summary>
        public delegate void InheritanceConfirmationDialogDelegate(string traitBookName, string beforeTraitName, string afterTraitName, Action yesAction, Action noAction);

        /// <summary>
        /// Events start with empty handlers, so raising them needs no null check.
        /// </summary>
        public event Action BackButtonTapped = () => {return;};
        public event Action<TraitInheritanceResult> TraitInherited = t => {return;};
        public event Action<Landetix.Model.Character.IUserCharacter> ShowingCharacterDetail = (t) => {return;};
        public event InheritanceConfirmationDialogDelegate InheritanceConfirmationDialogRequested = (a,b,c,e,g) => {return;};
        public event Action<TraitBookCandidatesViewModel.FilterType, Action<TraitBookCandidatesViewModel.FilterType>, Action> FilterDialogRequested = (a,b,c) => {return;};
        public Landetix.Model.Character.IUserCharacter UserCharacter
        {
            get;
            private set;
        }

        /// <summary>
        /// Polled once per frame by GetOpener before the opening take plays; it must be assigned
        /// before a transition from the slot select scene, or invoking it throws.
        /// </summary>
        public Func<bool> isAbleToTransitFromInheritedTraitSlotSelectScene;

        public IEnumerator GetInitializer(TraitInheritanceFacade traitInheritanceFacade)
        {
            this.traitInheritanceFacade = traitInheritanceFacade;

            transitionAnimation.takeCompleteCallback += OnTransitionAnimationFinished;

            //  事前に取得した特性書リスト・インスタンスから生成されるViewModelを保持
            traitBookCandidates = new TraitBookCandidateViewBuilder().BuildAll(traitInheritanceFacade.IsTraitInheritable);

            //  ViewModelのリストを生成
            IList<ITraitBookCandidateViewModel> tmpViewModels = new List<ITraitBookCandidateViewModel>();
            // IList<T> is not covariant, so the concrete view models are copied into an
            // interface-typed list for the collection view model; traitBookCandidates keeps the
            // concrete ones for RemoveEmptyTraitBooks.
            foreach (var viewModel in traitBookCandidates) {
                tmpViewModels.Add(viewModel);
            }

            //  ViewModelを生成
            traitBookCandidatesViewModel = new TraitBookCandidatesViewModel(tmpViewModels);

            //  ViewModelに変更を察知するデリゲートを登録
            traitBookCandidatesViewModel.SelectedCandidateUpdated += SelectedCandidteUpdated;
            // Both handlers are attached before the first grid fill and before any selection, so
            // later selection and filter changes reach this scene.
            traitBookCandidatesViewModel.FilteredByUpdated += UpdateTraitBooksGridContent;

            listedTraitBookMap = new Dictionary<uint, ListedTraitBook>();
            listedTraitBooks = new List<IScrollableGridContent>();
            
            // The grid keeps this list instance, which is why UpdateTraitBooksGridContent and
            // RemoveEmptyTraitBooks change it in place.
            traitBooksGrid.Contents = listedTraitBooks;
            // Anchors are recomputed once against the current layout and then detached by
            // SetAnchor(null), so the panel and the grid keep that placement without further
            // anchor updates.
            traitBooksGridPanel.ResetAnchors();
            traitBooksGridPanel.UpdateAnchors();
            traitBooksGridPanel.SetAnchor( (GameObject)null );
            traitBooksGrid.gameObject.GetComponent<UIWidget>().ResetAnchors();
            traitBooksGrid.gameObject.GetComponent<UIWidget>().UpdateAnchors();
            traitBooksGrid.gameObject.GetComponent<UIWidget>().SetAnchor( (GameObject)null );
            // Builds the initial entries for the current filter.
            UpdateTraitBooksGridContent();

            yield break;
        }

        public override IEnumerator GetOpener(IInnerScene formerScene)
        {
            bool waitTransitionAnimationToEnd = false;
            // With no former scene, the opening take plays at once without waiting on a neighbour;
            // from any scene other than the slot select scene nothing plays and nothing is
            // awaited.
            if (formerScene == null) {
                //  直前のシーンがない時の遷移
                //  使用されることはほとんどない
                waitTransitionAnimationToEnd = true;
                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.OpeningForInheritedTraitSlotSelectScene.ToString(), 0f, false);
            }
            else if (formerScene is CharacterTraitInheritanceInheritedSlotSelectScene) {
                //  CharacterTraitInheritanceInheritedSlotSelectSceneからの遷移の場合
                while (!isAbleToTransitFromInheritedTraitSlotSelectScene())
                {
                    // Waits one frame at a time until the slot select scene reports that it may
                    // hand over.
                    yield return null;
                }

                waitTransitionAnimationToEnd = true;
                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.OpeningForInheritedTraitSlotSelectScene.ToString(), 0f, false);
            }

            //  リストが表示されていく演出の開始
            float delay = 0f;
            foreach (IScrollableGridContent content in listedTraitBooks)
            {
                ListedTraitBook listedTraitBook = content as ListedTraitBook;
                // Only attached entries get a delay, so skipped entries don't widen the stagger:
                // if only the first and third entries are attached, they get 0 and 0.05 seconds
                // with the default step.
                if (listedTraitBook != null && listedTraitBook.IsAttached)
                {
                    listedTraitBook.BeingDisplayedAnimationDelay = delay;
                    listedTraitBook.OnBeingDisplayed();
                    delay += listBeingDisplayedAnimationDelay;
                }
            }

            if (waitTransitionAnimationToEnd == true) {
                //  演出の終了を待つ
                transitionAnimationFinished = false;
                // The flag was just reset; OnTransitionAnimationFinished sets it when the take
                // completes.
                while (transitionAnimationFinished == false)
                {
                    yield return null;
                }
            }
        }

        public override IEnumerator GetCloser(IInnerScene nextScene)
        {
            bool waitTransitionAnimationToEnd = false;
            // Clearing the matching flag before the closing take marks that the next scene may not
            // take over until the OnAbleTo... method is called.
            if (nextScene is CharacterTraitInheritanceInheritedSlotSelectScene) {
                //  CharacterTraitInheritanceInheritedSlotSelectSceneへの遷移の場合
                isAbleToTransitToInheritedTraitSlotSelectScene = false;

                waitTransitionAnimationToEnd = true;
                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.ClosingForInheritedTraitSlotSelectScene.ToString(), 0f, false);
            }
            else if (nextScene is CharacterTraitInheritanceEffectScene) {
                //  CharacterTraitInheritanceEffectSceneへの遷移の場合
                isAbleToTransitToEffectScene = false;

                waitTransitionAnimationToEnd = true;
                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.ClosingForEffectScene.ToString(), 0f, false);
            }

            if (waitTransitionAnimationToEnd == true) {
                //  演出の終了を待つ
                transitionAnimationFinished = false;
                while (transitionAnimationFinished == false)
                {
                    yield return null;
                }
            }
        }

        public override void EnteringScene()
        {
            ShowInnerSceneRoot();
            SetPanelsEnabled(true);
            SetAlpha(0.01f); // 演出でAlphaを調整するのでいきなり100％は見せない

            // Refreshes each listed entry from its view model before the selection is recomputed,
            // so every entry reflects its current state on each entry into the scene.
            UpdateTraitBookCandidates();
            // Selection restarts from the first selectable candidate on every entry, and the
            // scroll position is reset.
            traitBookCandidatesViewModel.SelectFirstSelectable();
            traitBooksGrid.ResetPosition();

            // Registers the scene for back-key handling; ExittedScene removes it again.
            HistoryManager.PushBackableElem(this);
        }

        public override void EnteredScene()
        {
            base.EnteredScene();
        }

        public override void ExittedScene()
        {
            // Pops only when this scene is on top, so an element pushed later stays, and the count
            // check keeps Peek off an empty stack.
            if (1 <= HistoryManager.BackableElemStack.Count && HistoryManager.PeekBackableElem() == this) {
                HistoryManager.PopBackableElem();
            }

            // The back-key entry is removed before this block, so it is popped even if hiding
            // throws.
            try {
                HideInnerSceneRoot();
                SetPanelsEnabled(false);
            } catch (NullReferenceException) {
                //  シーン終了直後に割り込ませている処理は
                //  終了しているかもしれないので
                //  NullReferenceExceptionが発生しても
                //  気にしない
            }
        }

        /// <summary>
        /// Only stores the character; BaseCharacterLongTapped reports it through
        /// ShowingCharacterDetail.
        /// </summary>
        public void SetSceneParams(Landetix.Model.Character.IUserCharacter userCharacter)
        {
            UserCharacter = userCharacter;
        }

        public void OnBackButtonTapped()
        {
            BackButtonTapped();
        }

        /// <summary>
        /// The select button is enabled only while facade.IsAbleToInherit holds, so the facade
        /// already has the selection these names come from.
        /// </summary>
        public void OnSelectButtonTapped()
        {
            ITrait traitGoingToBeOverridden = traitInheritanceFacade.TraitGoingToBeOverridden;
            string traitBookName = traitInheritanceFacade.TraitInheritanceModel.TraitBookName;
            string beforeTraitName = traitGoingToBeOverridden == null ? null : traitGoingToBeOverridden.Name;
            string afterTraitName = traitInheritanceFacade.TraitInheritanceModel.TraitBookTraitName;

            // Yes runs Transmit and no is null, so declining leaves the facade and scene
            // unchanged.
            InheritanceConfirmationDialogRequested(
                traitBookName,
                beforeTraitName,
                afterTraitName,
                Transmit,
                null
            );
        }

        public void OnFilterButtonTapped()
        {
            // Passes the current filter and SetFilter as the callback that applies the player's
            // choice; the cancel action is null.
            FilterDialogRequested(traitBookCandidatesViewModel.FilteredBy, SetFilter, null);
        }

        public void Back()
        {
            OnBackButtonTapped();
        }

        public void UpdateTraitBookAvailability()
        {
            // The two checks use different sources: the button follows the view model's
            // HasCandidate, while the sprite follows the count of listed (filtered) entries.
            filterButton.isEnabled = traitBookCandidatesViewModel.HasCandidate;

            //  Enumerable.IsEmpty()しか提供していないのでこんな書き方に...
            if (listedTraitBooks.Count == 0)
            {
                NGUITools.SetActive(noCandidateSprite.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(noCandidateSprite.gameObject, false);
            }
        }

        /// <summary>
        /// Drops every candidate with TraitBookNum 0 from the master list and the view model, then
        /// drops listed entries whose view model count is 0 from the map and the grid list, and
        /// redraws the grid.
        /// </summary>
        public void RemoveEmptyTraitBooks()
        {
            IList<TraitBookCandidateViewModel> removeTargets = new List<TraitBookCandidateViewModel>();
            for(int i=traitBookCandidates.Count-1; 0<=i; i--)
            {
                if(traitBookCandidates[i].TraitBookNum == 0)
                {
                    //  TraitBookNumが0
                    removeTargets.Add(traitBookCandidates[i]);
                }
            }

            // Removal runs after the scan, so the list is not changed while it is being walked.
            foreach (TraitBookCandidateViewModel traitBookCandidateViewModel in removeTargets)
            {
                traitBookCandidates.Remove(traitBookCandidateViewModel);
                //  ViewModelから削除
                traitBookCandidatesViewModel.RemoveCandidate(traitBookCandidateViewModel);
            }

            IList<ListedTraitBook> removeMatchedItems = new List<ListedTraitBook>();
            foreach (ListedTraitBook listedTraitBook in listedTraitBookMap.Values)
            {
                if (listedTraitBook.ViewModel.TraitBookNum == 0)
                {
                    //  TraitBookNumが0
                    removeMatchedItems.Add(listedTraitBook);
                }
            }

            // Removal is a second pass because changing a Dictionary while enumerating its Values
            // throws InvalidOperationException.
            foreach (ListedTraitBook listedTraitBook in removeMatchedItems)
            {
                // The map and the list must both lose the entry to stay in step.
                listedTraitBookMap.Remove(listedTraitBook.ViewModel.TraitBookID);
                listedTraitBooks.Remove(listedTraitBook);
            }

            traitBooksGrid.UpdateContentsImmediately();
        }

        public bool IsAbleToTransitToInheritedTraitSlotSelectScene()
        {
            return isAbleToTransitToInheritedTraitSlotSelectScene;
        }

        public void OnAbleToTransitToInheritedTraitSlotSelectScene()
        {
            isAbleToTransitToInheritedTraitSlotSelectScene = true;
        }

        public bool IsAbleToTransitToEffectScene()
        {
            return isAbleToTransitToEffectScene;
        }

        public void OnAbleToTransitToEffectScene()
        {
            isAbleToTransitToEffectScene = true;
        }

        /// <summary>
        /// Runs only as the confirmation dialog's yes action.
        /// </summary>
        private void Transmit()
        {

            // If the facade no longer allows inheritance, it throws instead of calling Exec.
            if (traitInheritanceFacade.IsAbleToInherit)
            {
                //  Inherit
                Debug.Log(string.Format("Inherit"));
                // Exec performs the inheritance, and its result goes to the TraitInherited
                // handlers.
                TraitInheritanceResult traitInheritanceResult = traitInheritanceFacade.Exec();
                Debug.Log(string.Format("inheritance result: {0}", traitInheritanceResult.ToString()));

                TraitInherited(traitInheritanceResult);
            }
            else
            {
                throw new Exception("Impossible!");
            }
        }

        private void SelectedCandidteUpdated(ITraitBookCandidateViewModel traitBookCandidateViewModel)
        {
            if (traitBookCandidateViewModel != null)
            {
                // The ID is read from the view model's SelectedCandidate; the argument only
                // decides between setting and clearing it.
                traitInheritanceFacade.TraitBookID = traitBookCandidatesViewModel.SelectedCandidate.TraitBookID;
            }
            else
            {
                //  null
                traitInheritanceFacade.TraitBookID = null;
            }

            // TraitBookID is set first because UpdateSelectButton reads IsAbleToInherit from the
            // facade.
            UpdateTraitBookAvailability();
            UpdateSelectButton();
        }

        private void UpdateTraitBookCandidates()
        {
            // Refreshes only the entries listed under the current filter.
            foreach (ListedTraitBook lt in listedTraitBookMap.Values) {
                lt.UpdateView();
            }
        }

        private void SetFilter(TraitBookCandidatesViewModel.FilterType filterType)
        {
            // UpdateTraitBooksGridContent listens on FilteredByUpdated, so any rebuild of the
            // listed entries for the new filter comes from that event.
            traitBookCandidatesViewModel.FilteredBy = filterType;
            traitBookCandidatesViewModel.SelectFirstSelectable();
            traitBooksGrid.ResetPosition();

            //  TraitBookたちのビューを更新
            traitBooksGrid.UpdateContentsImmediately();
        }

        private void UpdateSelectButton()
        {
            selectButton.isEnabled = traitInheritanceFacade.IsAbleToInherit;
        }

        /// <summary>
        /// Rebuilds both collections from scratch for the current filter; the map is keyed by
        /// TraitBookID, so if two candidates shared an ID the map would keep the later one while
        /// the list held both.
        /// </summary>
        private void UpdateTraitBooksGridContent()
        {
            // Cleared in place because the grid holds this list instance.
            listedTraitBooks.Clear();
            listedTraitBookMap.Clear();

            foreach (TraitBookCandidateViewModel candidate in traitBookCandidatesViewModel.GetFilteredCandidateList())
            {
                ListedTraitBook listedTraitBook = new ListedTraitBook(candidate);
                listedTraitBookMap[candidate.TraitBookID] = listedTraitBook;
                listedTraitBooks.Add(listedTraitBook);
            }

            // Redraws the grid from the rebuilt list.
            traitBooksGrid.UpdateContentsImmediately();
        }

        /// <summary>
        /// Hooked to takeCompleteCallback in GetInitializer; it ends the waits in GetOpener and
        /// GetCloser.
        /// </summary>
        private void OnTransitionAnimationFinished(AnimatorData anim, AMTakeData take)
        {
            transitionAnimationFinished = true;
        }

        /// <summary>
        /// Reports the character stored by SetSceneParams.
        /// </summary>
        private void BaseCharacterLongTapped(Landetix.GameComponent.Character.Controller.BaseCharacterController baseCharacterController)
        {
            //  キャラクター登録ダイアログを保持するLoginControllerでこのイベントをハンドルするときの
            //  書き方を思いつかなかったので、ここで上げる
            ShowingCharacterDetail(UserCharacter);
        }
    }
}
