/*
 * Shows the helper selection dialog. It waits for the retriever held by HelperListViewCondition to
 * finish, fills the scrollable grid with one HelperListGridContent per helper, restores the saved
 * scroll position and fades the cells in from the top. Show and Hide run the dialog's effects
 * directly, while PrepareOpen and PrepareClose do the same state work when the dialog base class
 * opens or closes it. Both close paths save the scroll position back into the condition. Touch
 * input is guarded during the open effect, the close effect and the whole list refresh, each under
 * its own key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Friend;
using Landetix.GameComponent.Common.Sound;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.Friend
{
    public class HelperListView : GameDialogBase
    {
        const string ShowTouchGuardKey = "HelperListView.Show";
        const string HideTouchGuardKey = "HelperListView.Hide";

        [SerializeField]
        UIScrollableGrid
            uiScrollableGrid;
        
        [SerializeField]
        UIScrollView
            scrollView;
        
        [SerializeField]
        AnimatedAlpha
            mainAnimatedAlpha;

        IDictionary<uint, HelperListGridContent> listedContentMap;
        UIPanel scrollViewPanel;
        IResourceCache resourceCache;
        UIPanel panel;
        LoadingIndicator loadingIndicator;
        HelperListViewCondition helperListViewCondition;
        HelperListRetriever helperListRetriever {
            get {
                return helperListViewCondition.HelperListRetriever;
            }
        }

        public bool IsVisible { get; private set; }

        public void Initialize(IResourceCache resourceCache, HelperListViewCondition helperListViewCondition)
        {
            this.resourceCache = resourceCache;
            this.helperListViewCondition = helperListViewCondition;
            scrollViewPanel = scrollView.GetComponent<UIPanel>();
            gameObject.SetActive(false);
        }

        public void Show()
        {
            // A Show call while the dialog is already visible does nothing; the main alpha is set
            // to zero before the open effect starts.
            if (IsVisible)return;
            mainAnimatedAlpha.alpha = 0;
            IsVisible = true;
            gameObject.SetActive(true);
            TouchGuardManager.Guard(ShowTouchGuardKey);
            OpenEffect(() =>
            {
                TouchGuardManager.Unguard(ShowTouchGuardKey);
            });
            StartCoroutine(RefreshHelperList());
        }

        public void Hide()
        {
            if (!IsVisible)return;
            IsVisible = false;
            // Saved before the close effect starts, while the panel still holds the current clip
            // region.
            SaveScrollPosition();
            TouchGuardManager.Guard(HideTouchGuardKey);
            CloseEffect(() =>
            {
                // A loading indicator left over from a refresh that was still waiting on the
                // retriever is destroyed together with the dialog.
                if (loadingIndicator != null) {
                    Destroy(loadingIndicator.gameObject);
                }
                gameObject.SetActive(false);
                TouchGuardManager.Unguard(HideTouchGuardKey);
            });
        }

        protected override void PrepareOpen()
        {
            IsVisible = true;
            base.PrepareOpen();
            gameObject.SetActive(true);
            StartCoroutine(RefreshHelperList());
        }

        protected override void PrepareClose()
        {
            IsVisible = false;
            base.PrepareClose();
            SaveScrollPosition();
        }

        IEnumerator RefreshHelperList()
        {
            const string key = "HelperListView.RefreshHelperList";
            TouchGuardManager.Guard(key);

            // While waiting, a loading indicator is opened at most once, and only if retrieval has
            // not already finished.
            while (!helperListRetriever.HasFinishedRetrieving) {
                if (loadingIndicator == null) {
                    loadingIndicator = LoadingIndicator.Open();
                }
                yield return null;
            }

            var helpers = helperListRetriever.HelperModels;

            if (loadingIndicator != null) {
                loadingIndicator.Close();
            }

            // One frame passes after the indicator closes and before the grid is rebuilt.
            yield return null;

            listedContentMap = new Dictionary<uint, HelperListGridContent>();
            var contents = new List<IScrollableGridContent>();
            foreach (var helper in helpers) {
                var content = new HelperListGridContent(resourceCache, helper, helperListViewCondition,
                    helperOfThisCell =>
                    {
                        // A click records the cell's helper as the chosen one and clears every
                        // indicator; the clicked cell then plays its own indicator animation after
                        // this callback returns.
                        helperListViewCondition.ChosenFriendCharacterModel = helperOfThisCell;
                        HideAllSelectIndicators();
                    }
                );
                // Keyed by owner player ID, so a second helper from the same owner replaces the
                // first in the map, while both stay in contents.
                listedContentMap[helper.OwnerPlayerID] = content;
                contents.Add(content);
            }
            
            uiScrollableGrid.Contents = contents;
            uiScrollableGrid.UpdateContentsImmediately();

            // InvalidScrollPosition means nothing has been saved yet, so the first open keeps the
            // grid's default scroll; RestrictWithinBounds then pulls a restored position back
            // inside the content.
            if (helperListViewCondition.ScrollPosition != HelperListViewCondition.InvalidScrollPosition) {
                UIMisc.MoveVerticalScrollView(scrollView, helperListViewCondition.ScrollPosition);
            }
            scrollView.RestrictWithinBounds(true);

            var cells = uiScrollableGrid.GetComponentsInChildren<HelperListCell>();
            foreach (var cell in cells) {
                // Cells start almost fully transparent so that the show animation can fade them
                // in.
                cell.MainSprite.alpha = 0.01f;
            }

            // Waiting one frame lets the grid settle before each cell first reads YPos.
            yield return null;

            // Sorts by descending Y, top row first. Cells a at 1.2 and b at 0.5 give (0.5 - 1.2) *
            // 1000 = -700, so a comes first; gaps under 0.001 truncate to 0 and count as equal.
            System.Array.Sort(cells, (a, b) => { return (int)((b.YPos - a.YPos) * 1000); });

            foreach (var cell in cells) {
                cell.PlayAnimation("HelperCellShowInList");
                // Each cell starts 0.02 s after the one before, so with 8 cells the touch guard
                // lifts about 0.16 s after the first cell starts.
                yield return new WaitForSeconds(0.02f);
            }

            TouchGuardManager.Unguard(key);
        }

        void HideAllSelectIndicators()
        {
            var cells = uiScrollableGrid.GetComponentsInChildren<HelperListCell>();
            foreach (var cell in cells) {
                cell.HideSelectIndicator();
            }
        }

        void SaveScrollPosition()
        {
            // Stores the panel's clip-region Y, the value RefreshHelperList later passes to
            // MoveVerticalScrollView.
            helperListViewCondition.ScrollPosition = scrollViewPanel.finalClipRegion.y;
        }
    }
}
