/*
 * Runs the rank-match ranking screen, which has a position tab and two reward tabs. Initialize
 * caches the widgets once. After that, one of three Setup methods (normal list, ranking change
 * after a match, or position hidden) resets the screen and leaves the object inactive, and the
 * matching Show method runs a coroutine to display it. Each Show coroutine blocks touches, fades
 * in the base widgets, builds ranking cells into rankingListCellCtrls, draws grade bars and
 * titles, centres the view on userCell, slides the list in and finally shows the footer. Hide
 * reverses this and destroys the cells. The setupAsNormal flag set by the Setup methods decides
 * how Hide and Back behave.
 */
using Landetix.Model.RankMatch;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common.UI;
using TeldaRel.Scene;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using TeldaRel;
using TeldaRel.DeAL;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.RankMatch
{
    public class RmcUIRankingController : RmcResourceUIBase, IBackKeyAcceptable
    {
        public enum TabState
        {
            Position,
            MidTermReward,
            DailyReward
        }

        /// <summary>
        /// Name given to the container of grade bars and titles, so DestoyDiffGradeBarAndTitle can
        /// find it again under the scroll view and destroy it.
        /// </summary>
        const string GradeDiffParentGOName = "GradeDiffBarAndTitleParent";

        [SerializeField]
        AnimatedAlpha baseAnimatedAlpha;

        [SerializeField]
        GameObject rankingListCellPrefab;

        [SerializeField]
        GameObject diffGradeBarPrefab;

        [SerializeField]
        GameObject diffGradeTitlePrefab;

        [SerializeField]
        UIGrid grid;

        [SerializeField]
        GameObject gridMaskGO;

        [SerializeField]
        UIScrollView scrollView;

        [SerializeField]
        Transform bottomFrameTransform;

        [SerializeField]
        Transform bgWoodTransform;

        [SerializeField]
        RmcRankingNavCharaController navCharaCtrl;

        [SerializeField]
        RmcRankingHeaderController headerCtrl;

        [SerializeField]
        RmcRankingFooterController footerCtrl;

        [SerializeField]
        AnimatedAlpha mainAnimatedAlpha;

        [SerializeField]
        GameObject tabParentGO;

        [SerializeField]
        GameObject bgBlurGO;

        /// <summary>
        /// Cached in Initialize and used by every Setup, Show and Hide call, so Initialize must run
        /// before any of them.
        /// </summary>
        GameObject cachedGO;
        /// <summary>
        /// Stored by each Setup method and invoked by HideRoutine after the caller's own onFinish.
        /// </summary>
        System.Action onCloseRankingUI;

        GameObject gridGO;
        /// <summary>
        /// Cells in display order, dummy cells included. Index i holds position i + 1 in the
        /// ranking-change maths. The list is rebuilt on each Show and emptied by
        /// ClearAllRankingCells.
        /// </summary>
        List<RmcRankingListCellController> rankingListCellCtrls;
        /// <summary>
        /// Cell of the local player. It is picked by IsMyself in the Show routines, or created
        /// directly in SetupPositionHidden, and every centring and point calculation relies on it.
        /// </summary>
        RmcRankingListCellController userCell;
        UIPanel scrollViewPanel;
        /// <summary>
        /// Points the player gained in the last match. Set only by SetupRankingChange and used to
        /// rebuild the player's previous position.
        /// </summary>
        uint acquiredPoint;

        /// <summary>
        /// Keeps CreateDiffGradeBarAndTitle from adding a second set of bars. It is cleared
        /// whenever the container is destroyed.
        /// </summary>
        bool hasCreatedGradeDiffBarAndTitle = false;

        /// <summary>
        /// Source of positions and user models. The Show routines poll HasFinishedRetrieving before
        /// reading it, and RefreshRankingRoutine replaces it with a new instance.
        /// </summary>
        RmcRankingDataRetriever rankingDataRetriever;

        #region RankingTabControllers

        public TabState CurrentTabState { get; private set; }

        RmcRankingMidTermRewardTabController __midTermRewardTabCtrl;
        RmcRankingMidTermRewardTabController midTermRewardTabCtrl
        {
            get
            {
                // Loads the prefab and instantiates it under tabParentGO on first access only.
                // Unity's overloaded null check also treats a destroyed controller as missing, so
                // the tab is created again in that case.
                if (__midTermRewardTabCtrl == null)
                {
                    GameObject tabPrefab = Resources.Load<GameObject>(
                        "Prefabs/RankMatch/UI/RankingMidTermRewardTab");
                    var tabGO = NGUITools.AddChild(tabParentGO, tabPrefab);
                    var midTermTabController = tabGO.GetComponent<RmcRankingMidTermRewardTabController>();
                    __midTermRewardTabCtrl = midTermTabController;
                    __midTermRewardTabCtrl.Initialize();
                }
                return __midTermRewardTabCtrl;
            }
        }

        RmcRankingDailyRewardTabController __dailyRewardTabCtrl;
        RmcRankingDailyRewardTabController dailyRewardTabCtrl
        {
            get
            {
                // Built lazily in the same way as the mid-term tab. SetupTabState reads this
                // property, so both reward tabs exist after any Setup call.
                if (__dailyRewardTabCtrl == null)
                {
                    GameObject tabPrefab = Resources.Load<GameObject>(
                        "Prefabs/RankMatch/UI/RankingDailyRewardTab");
                    var tabGO = NGUITools.AddChild(tabParentGO, tabPrefab);
                    var dailyTabController = tabGO.GetComponent<RmcRankingDailyRewardTabController>();
                    __dailyRewardTabCtrl = dailyTabController;
                    __dailyRewardTabCtrl.Initialize();
                }
                return __dailyRewardTabCtrl;
            }
        }

        [SerializeField]
        RmcRankingPositionTabController positionTabCtrl;

        #endregion

        /// <summary>
        /// True only after SetupNormal. HideRoutine uses it to decide whether to hide the header's
        /// required-point display, and Back uses it to choose between closing the screen and asking
        /// to quit.
        /// </summary>
        bool setupAsNormal = false;

        #region Initialize
        /// <summary>
        /// Static, so its value is shared by every instance. Initialize clears it and each Setup
        /// method sets it.
        /// </summary>
        public static bool IsSetupDone { get; set; }

        public bool IsVisible { get; private set; }

        public void Initialize(IResourceCache resourceCache)
        {
            // Caches the grid object, the scroll view's panel and the three child controllers,
            // then leaves the screen on the position tab with the object inactive until a Setup
            // call.
            this.InitializeAnchors();

            this.gridGO = this.grid.gameObject;
            this.scrollViewPanel = this.scrollView.GetComponent<UIPanel>();

            this.headerCtrl.Initialize();
            this.navCharaCtrl.Initialize();
            this.footerCtrl.Initialize();

            this.CurrentTabState = TabState.Position;

            IsSetupDone = false;
            IsVisible = false;

            this.cachedGO = this.gameObject;
            this.cachedGO.SetActive(false);
        }


        // For RankingListView
        public void SetupNormal(
            RmcRankingDataRetriever rankingDataRetriever,
            System.Action onCloseRankingUI = null)
        {
            this.rankingDataRetriever = rankingDataRetriever;
            this.onCloseRankingUI = onCloseRankingUI;

            // The object is active only while the setup runs and is turned off again at the end.
            // It stays hidden until ShowNormal activates it.
            this.cachedGO.SetActive(true);

            this.SetupTabState();

            // Passes RefreshRanking as the header's callback, so the header's refresh button can
            // reload and redraw the list through RefreshRankingRoutine.
            this.headerCtrl.SetupNormal(RefreshRanking);
            this.footerCtrl.SetupNormal();
            this.navCharaCtrl.HideImmediately();

            this.baseAnimatedAlpha.alpha = 0f;
            this.mainAnimatedAlpha.alpha = 0f;

            // Removes any bars left from an earlier display, so the next Show draws them fresh for
            // the new cell layout.
            this.DestoyDiffGradeBarAndTitle();

            // The blurred background is enabled only in the normal setup. The ranking-change and
            // position-hidden setups turn it off.
            this.bgBlurGO.SetActive(true);

            this.ResetAnimation();

            IsSetupDone = true;
            IsVisible = false;

            setupAsNormal = true;

            this.cachedGO.SetActive(false);
        }

        public void SetupRankingChange
            (RmcRankingDataRetriever rankingDataRetriever, uint acquiredPoint,
                                        System.Action onCloseRankingUI = null)
        {
            // Stores the retriever and the gained points that ShowRankingChangeRoutine uses later
            // to work out the old position and animate the move.
            this.rankingDataRetriever = rankingDataRetriever;
            this.acquiredPoint = acquiredPoint;
            this.onCloseRankingUI = onCloseRankingUI;

            this.cachedGO.SetActive(true);

            this.SetupTabState();

            this.headerCtrl.SetupRankingChange();
            // After a match only a close button is offered. Back also opens the quit dialog in
            // this mode, because setupAsNormal ends up false.
            this.footerCtrl.SetupOnlyCloseButton();
            this.navCharaCtrl.HideImmediately();

            this.baseAnimatedAlpha.alpha = 0f;
            this.mainAnimatedAlpha.alpha = 0f;

            this.DestoyDiffGradeBarAndTitle();

            this.bgBlurGO.SetActive(false);

            this.ResetAnimation();

            IsSetupDone = true;
            IsVisible = false;

            setupAsNormal = false;

            this.cachedGO.SetActive(false);
        }

        // For finalPeriod
        public void SetupPositionHidden(RmcRankingUserModel myRankingUserModel,
                                        long finalPeriodRemainingTime,
                                        System.Action onCloseRankingUI = null)
        {
            // No retriever is stored in this mode. The cells are built here and
            // ShowPositionHiddenRoutine does not wait for data.
            this.onCloseRankingUI = onCloseRankingUI;

            this.cachedGO.SetActive(true);

            this.SetupTabState();

            this.headerCtrl.SetupPositionHidden();
            this.footerCtrl.SetupOnlyCloseButton();

            var currentTime = RmcTime.Now;

            // Puts the player's own cell between two runs of dummy cells, so the list can be
            // scrolled to place it in the middle even though no other entries are shown.
            this.rankingListCellCtrls = new List<RmcRankingListCellController>();
            this.CreateDummyCells();

            // The third argument marks the cell as position hidden, so Setup receives that mode
            // for this cell.
            this.userCell = this.CreateCell(myRankingUserModel, currentTime, true);
            this.rankingListCellCtrls.Add(userCell);

            this.CreateDummyCells();

            // The remaining time of the final period is handed to the navigator character, which
            // is set up for the period before the end.
            this.navCharaCtrl.SetupBeforeEndType(finalPeriodRemainingTime);

            this.baseAnimatedAlpha.alpha = 0f;
            this.mainAnimatedAlpha.alpha = 0f;

            this.DestoyDiffGradeBarAndTitle();

            this.bgBlurGO.SetActive(false);

            this.ResetAnimation();

            IsSetupDone = true;
            IsVisible = false;

            setupAsNormal = false;

            this.cachedGO.SetActive(false);
        }

        void SetupTabState()
        {
            // Every Setup path returns to the position tab. The reward tabs are hidden immediately
            // and, through the lazy properties, created if they are missing.
            this.CurrentTabState = TabState.Position;

            this.positionTabCtrl.ShowImmediately();
            this.midTermRewardTabCtrl.HideImmediately();
            this.dailyRewardTabCtrl.HideImmediately();
        }
        #endregion

        void ResetAnimation()
        {
        }

        RmcRankingListCellController CreateCell
            (RmcRankingUserModel rankingUserModel, long currentTime, bool isPositionHidden = false)
        {
            // Adds a new cell under the grid as its last child. The grid's order therefore follows
            // the order of CreateCell calls once Reposition runs.
            var cardGO = NGUITools.AddChild(this.gridGO, this.rankingListCellPrefab);
            var cardCtrl = cardGO.GetComponent<RmcRankingListCellController>();
            cardCtrl.Initialize();
            cardCtrl.Setup(rankingUserModel, currentTime, isPositionHidden);
            return cardCtrl;
        }

        void CreateDummyCells()
        {
            // Height of one card slot in the grid. The same value appears as 61 (half a slot) in
            // the bar margins and the scroll threshold, and as 122f * 2.5f in
            // GetShowUpperNavChara.
            const float rademPerCardHeight = 122f;

            float viewHeight = this.scrollViewPanel.GetViewSize().y;
            // Fills half the visible height. For example, a 700-unit view gives 350 / 122 = 2.87,
            // which is rounded up to 3 dummy cells.
            var dummyNum = Mathf.CeilToInt(viewHeight * 0.5f / rademPerCardHeight);

            for (int i = 0; i < dummyNum; i++)
            {
                var cardGO = NGUITools.AddChild(this.gridGO, this.rankingListCellPrefab);
                var cardCtrl = cardGO.GetComponent<RmcRankingListCellController>();
                cardCtrl.Initialize();
                // Dummy cells are placeholders. Their colliders are disabled so they cannot be
                // tapped.
                cardCtrl.SetupAsDummy();
                cardCtrl.DisableCollider();
                this.rankingListCellCtrls.Add(cardCtrl);
            }
        }

        void CreateDiffGradeBarAndTitle()
        {
            // Runs once per display. An empty list draws nothing and leaves the flag unset.
            if (hasCreatedGradeDiffBarAndTitle)
            {
                return;
            }

            var listCount = this.rankingListCellCtrls.Count;

            if (listCount == 0)
            {
                return;
            }

            const float barMarginFromCardCenter = 61f;

            // All bars and titles share one new parent named with the constant, so one Destroy
            // removes them all. They must be created after grid.Reposition, because they read the
            // cells' final local positions.
            var parent = NGUITools.AddChild(this.scrollView.gameObject);
            parent.name = GradeDiffParentGOName;

            var previousGradeBarPosY = 0f;

            var firstRankingListCell = this.rankingListCellCtrls[0];
            previousGradeBarPosY = firstRankingListCell.transform.localPosition.y;
            // The top bar sits half a slot above the first cell's centre.
            this.CreateDiffGradeBar(parent, previousGradeBarPosY + barMarginFromCardCenter);

            // A bar goes midway between neighbouring cells whose DiffGrade differs. Its title is
            // centred between the first and last cell of the group that ends there, which
            // previousGradeBarPosY tracks as the first cell of the current group.
            for (int i = 0; i < listCount - 1; ++i)
            {
                RmcRankingListCellController curCell = this.rankingListCellCtrls[i];
                RmcRankingListCellController nextCell = rankingListCellCtrls[i + 1];

                if (curCell.DiffGrade != nextCell.DiffGrade)
                {
                    float curCellPosY = curCell.transform.localPosition.y;
                    float nextCellPosY = nextCell.transform.localPosition.y;
                    var gradeBarPosY = (curCellPosY + nextCellPosY) / 2;
                    this.CreateDiffGradeBar(parent, gradeBarPosY);

                    // Example with cells at y 0, -122, -244 and grades 1, 1, 0: the top bar is at
                    // 61. At i = 1 a bar is drawn at -183 and a grade-1 title at -61. The tail
                    // then adds a bar at -305 and a grade-0 title at -244.
                    var gradeTitlePosY = (previousGradeBarPosY + curCellPosY) / 2;
                    this.CreateDiffGradeTitle(parent, gradeTitlePosY, curCell.DiffGrade);

                    previousGradeBarPosY = nextCellPosY;
                }
            }

            // The last group always gets a closing bar half a slot below the last cell, plus a
            // title for that cell's grade.
            var lastRankingListCell = this.rankingListCellCtrls[listCount - 1];
            var lastCellPosY = lastRankingListCell.transform.localPosition.y;
            var lastGradeBarPosY = lastCellPosY - barMarginFromCardCenter;
            this.CreateDiffGradeBar(parent, lastGradeBarPosY);
            var lastGradeTitlePosY = (previousGradeBarPosY + lastCellPosY) / 2;
            this.CreateDiffGradeTitle(parent, lastGradeTitlePosY, lastRankingListCell.DiffGrade);

            hasCreatedGradeDiffBarAndTitle = true;
        }

        void CreateDiffGradeBar(GameObject parent, float localPosY)
        {
            var golider = NGUITools.AddChild(parent, this.diffGradeBarPrefab);
            golider.transform.localPosition = new Vector3(0, localPosY, 0);
        }

        void CreateDiffGradeTitle(GameObject parent, float localPosY, int diffGrade)
        {
            // Titles are offset to the left of the card column. Bars use x = 0.
            float diffGradeTitlePosX = -282f;
            var golider = NGUITools.AddChild(parent, this.diffGradeTitlePrefab);
            golider.transform.localPosition = new Vector3(diffGradeTitlePosX, localPosY, 0);

            var sp = golider.GetComponent<UISprite>();
            // Grade changes from -1 to 3 each have a sprite. Any other value keeps the prefab's
            // sprite and only logs a warning.
            switch (diffGrade)
            {
                case -1:
                    sp.spriteName = "RMrankingRangeTitleDown";
                    break;
                case 0:
                    sp.spriteName = "RMrankingRangeTitleMid";
                    break;
                case 1:
                    sp.spriteName = "RMrankingRangeTitleUp";
                    break;
                case 2:
                    sp.spriteName = "RMrankingRangeTitle2Up";
                    break;
                case 3:
                    sp.spriteName = "RMrankingRangeTitle3Up";
                    break;
                default:
                    Debug.LogWarning(string.Format("Invalid diffGrade:{0}!", diffGrade));
                    break;
            }
        }

        void DestoyDiffGradeBarAndTitle()
        {
            // Looks up the container by name under the scroll view. Unity destroys it at the end
            // of the frame, while the flag is cleared at once so the next
            // CreateDiffGradeBarAndTitle draws a new set.
            var t = this.scrollView.transform.FindChild(GradeDiffParentGOName);
            if (t != null)
            {
                UnityEngine.GameObject.Destroy(t.gameObject);
            }
            hasCreatedGradeDiffBarAndTitle = false;
        }

        #region ShowHide
        public void ShowNormal(bool refresh = false, System.Action onFinish = null)
        {
            // IsVisible is set before the coroutine starts, so it reads true during the whole
            // fade-in.
            this.IsVisible = true;
            this.cachedGO.SetActive(true);
            base.StartCoroutine(ShowNormalRoutine(refresh, onFinish));
        }

        IEnumerator ShowNormalRoutine(bool refresh, System.Action onFinish)
        {
            // The touch guard added here is removed only by the closure appended to onFinish
            // below, so touches stay blocked until the last step of the routine calls onFinish.
            TouchGuardManager.Guard("RmcUIRankingController.ShowNormal");
            HistoryManager.PushBackableElem(this);

            if (onFinish == null)
            {
                onFinish = () => { };
            }
            onFinish +=
                () =>
                {
                    TouchGuardManager.Unguard("RmcUIRankingController.ShowNormal");
                };

            // A refresh keeps the base widgets and the refresh button as they are, because they
            // are already on screen.
            if (!refresh)
            {
                bool hasShownBaseWidgets = false;
                ShowBaseWidgets(() => { hasShownBaseWidgets = true; });
                while (!hasShownBaseWidgets)
                {
                    yield return null;
                }

                this.headerCtrl.ShowRefreshRankingButton();
            }

            // The loading dialog opens only after more than one second of waiting, so quick
            // responses never show it.
            float showLoadingIndicatorTime = Time.time + 1f;
            LoadingIndicator loadingIndicator = null;

            while (!this.rankingDataRetriever.HasFinishedRetrieving)
            {
                if (Time.time > showLoadingIndicatorTime && loadingIndicator == null)
                {
                    loadingIndicator = LoadingIndicator.OpenCenterCommunicatingDialog(
                                                transform, false, this.scrollView.gameObject);
                }

                yield return null;
            }

            if (loadingIndicator != null)
            {
                loadingIndicator.Close();
            }

            var rankingUserModelByPlayerID = this.rankingDataRetriever.RankingUserModelByPlayerID;
            var positionInfoList = this.rankingDataRetriever.PositionInfoList;

            long currentTime = RmcTime.Now;
            this.rankingListCellCtrls = new List<RmcRankingListCellController>();

            foreach (var positionInfo in positionInfoList)
            {
                // Every position entry must have a matching user model. A missing one throws and
                // stops the coroutine.
                if (!rankingUserModelByPlayerID.ContainsKey((uint) positionInfo.PlayerID))
                {
                    throw new System.Exception(
                        string.Format("Could not find RankingUserModel! PlayerID:{0}.",
                                        positionInfo.PlayerID));
                }

                var rankingUserModel = rankingUserModelByPlayerID[(uint) positionInfo.PlayerID];
                var cellCtrl = CreateCell(rankingUserModel, currentTime);
                this.rankingListCellCtrls.Add(cellCtrl);

                if (rankingUserModel.IsMyself)
                {
                    this.userCell = cellCtrl;
                }
            }

            // Waits one frame after Reposition so the cells have their final positions before the
            // scroll view resets and the bars read them.
            this.grid.Reposition();
            yield return null;

            this.scrollView.ResetPosition();
            this.scrollView.UpdatePosition();

            this.CreateDiffGradeBarAndTitle();

            // 自身のカードが真ん中になるように位置を調整
            var target = -this.GetScrollViewBasedPosition(this.userCell.CardPos);
            // The panel is moved to the negative of the card's position in panel space, which puts
            // the card at the panel origin. RestrictWithinBounds then pulls the view back if that
            // would scroll past either end of the list.
            this.CenterScrollView(target);
            this.scrollView.RestrictWithinBounds(true);

            yield return null;

            yield return StartCoroutine(ShowScroll());

            // The header sits on the shared RmcUIController and may not exist yet. Its position,
            // grade change and required points are updated only when it does.
            if (RmcUIController.Instance.IsHeaderCtrlInstantiated)
            {
                uint position = this.userCell.Position;
                int gradeChange = this.userCell.DiffGrade;
                RmcUIController.Instance.HeaderCtrl.SetRankingPositionAndGradeChange(
                                                                    position, gradeChange, true);

                int gradeChangeToShow;
                uint requiredPoint = this.GetRequiredPointForNextDiffGrade(out gradeChangeToShow);
                RmcUIController.Instance.HeaderCtrl.ShowRequiredPointDisplay(
                                                                    gradeChangeToShow, requiredPoint);
            }

            if (!refresh)
            {
                // On the first display the header also shows the reward for the player's grade
                // change, and the footer slides in before onFinish runs.
                this.headerCtrl.ShowReward(this.userCell.DiffGrade);

                bool hasShownFooter = false;
                this.footerCtrl.Show(() => { hasShownFooter = true; });
                while (!hasShownFooter)
                {
                    yield return null;
                }

                int gradeChangeToShow;
                uint requiredPoint = this.GetRequiredPointForNextDiffGrade(out gradeChangeToShow);
                RmcUIController.Instance.HeaderCtrl.ShowRequiredPointDisplay(
                                                                    gradeChangeToShow, requiredPoint);
            }

            onFinish();
        }


        public void ShowRankingChange(System.Action onFinish = null)
        {
            this.IsVisible = true;
            this.cachedGO.SetActive(true);
            base.StartCoroutine(ShowRankingChangeRoutine(onFinish));
        }

        /// <summary>
        /// Same sequence as the normal display, with extra steps that rebuild the list's previous
        /// order and animate the player's card to its new slot.
        /// </summary>
        IEnumerator ShowRankingChangeRoutine(System.Action onFinish)
        {
            TouchGuardManager.Guard("RmcUIRankingController.ShowRankingChange");
            HistoryManager.PushBackableElem(this);

            if (onFinish == null)
            {
                onFinish = () => { };
            }
            onFinish +=
                () =>
                {
                    TouchGuardManager.Unguard("RmcUIRankingController.ShowRankingChange");
                };

            // Collects the cells moved away from their slots, so they can be animated back after
            // the player's card starts moving.
            var movedCellCtrls = new List<RmcRankingListCellController>();
            uint oldPosition = 0;

            // Show components
            bool hasShownBaseWidgets = false;
            ShowBaseWidgets(() => { hasShownBaseWidgets = true; });
            while (!hasShownBaseWidgets)
            {
                yield return null;
            }

            float showLoadingIndicatorTime = Time.time + 1f;
            LoadingIndicator loadingIndicator = null;

            while (!this.rankingDataRetriever.HasFinishedRetrieving)
            {
                if (Time.time > showLoadingIndicatorTime && loadingIndicator == null)
                {
                    loadingIndicator = LoadingIndicator.OpenCenterCommunicatingDialog(
                                                    transform, false, this.scrollView.gameObject);
                }

                yield return null;
            }

            if (loadingIndicator != null)
            {
                loadingIndicator.Close();
            }

            var rankingUserModelByPlayerID = this.rankingDataRetriever.RankingUserModelByPlayerID;
            var positionInfoList = this.rankingDataRetriever.PositionInfoList;

            // Index of the player's entry in positionInfoList. It also locates the player's entry
            // in the cloned list below.
            int userPositionInfoIndex = 0;
            long currentTime = RmcTime.Now;
            this.rankingListCellCtrls = new List<RmcRankingListCellController>();
            for (int index = 0; index < positionInfoList.Count; ++index)
            {
                var positionInfo = positionInfoList[index];

                if (!rankingUserModelByPlayerID.ContainsKey((uint) positionInfo.PlayerID))
                {
                    throw new System.Exception(
                            string.Format("Could not find RankingUserModel! PlayerID:{0}.",
                                            positionInfo.PlayerID));
                }

                var rankingUserModel = rankingUserModelByPlayerID[(uint) positionInfo.PlayerID];
                var cellCtrl = CreateCell(rankingUserModel, currentTime);
                this.rankingListCellCtrls.Add(cellCtrl);

                if (rankingUserModel.IsMyself)
                {
                    this.userCell = cellCtrl;
                    userPositionInfoIndex = index;
                }
            }

            // With no points gained the position did not change, so the old position equals the
            // current one.
            if (acquiredPoint == 0)
            {
                oldPosition = this.userCell.Position;
            }
            else
            {
                // Works on copies so that changing the player's points and sorting cannot disturb
                // the retriever's list.
                var clonedPositionInfoList =
                    positionInfoList.ConvertAll(
                        (Converter<RmcLeagueAPI.PositionInfo, RmcLeagueAPI.PositionInfo>)
                        ((RmcLeagueAPI.PositionInfo positionInfo) =>
                            {
                                var clonedPositionInfo = new RmcLeagueAPI.PositionInfo();
                                clonedPositionInfo.Copy(positionInfo);
                                return clonedPositionInfo;
                            }
                        )
                    );

                // Subtracts the gained points and clamps at zero. For example, 100 points minus
                // 150 gained wraps as uint and becomes -50 as int, so the result is 0. With 1200
                // and 300 the result is 900.
                var supposedOldPointInt = (int) (this.userCell.Point - acquiredPoint);
                uint supposedOldPoint = (uint) Mathf.Max(supposedOldPointInt, 0);

                var clonedUserPositionInfo = clonedPositionInfoList[userPositionInfoIndex];
                clonedUserPositionInfo.Point = supposedOldPoint;

                // After re-sorting with the ranking order and the lowered points, the player's new
                // index plus one is the position before the match. For example, index 4 gives old
                // position 5.
                clonedPositionInfoList.Sort(RmcLeagueAPI.PositionSort);
                var oldPositionInfoIndex = clonedPositionInfoList.IndexOf(clonedUserPositionInfo);
                oldPosition = (uint) oldPositionInfoIndex + 1;
            }

            this.DisableRankingCellsCollider();

            this.PrepareRankingChangeNavChara(oldPosition);

            uint newPosition = this.userCell.Position;
            // A positive difference means the player dropped to a larger position number, and a
            // negative one means the player climbed.
            var diffPosition = (int) (newPosition - oldPosition);

            // A new position of zero, or one not below the cell count, is logged, and no card
            // movement is animated.
            if (newPosition == 0 || newPosition >= this.rankingListCellCtrls.Count)
            {
                Debug.LogWarning(string.Format(
                                "newPosition is invalid! newPosition:{0}. rankingListCellCtrls.Count:{1}",
                                newPosition, this.rankingListCellCtrls.Count));

                diffPosition = 0;
            }

            this.grid.Reposition();
            yield return null;

            this.scrollView.ResetPosition();
            this.scrollView.UpdatePosition();

            this.CreateDiffGradeBarAndTitle();

            if (diffPosition > 0)
            {
                // Example with old 3 and new 5 (diff 2): the player's card is offset by -2 slots,
                // and the cells at indices 2 and 3 (now positions 3 and 4) are offset by +1, so
                // the list first shows the old order.
                this.userCell.MoveCardImmediately(-diffPosition);

                for (int i = ((int) oldPosition - 1); i < (newPosition - 1); i++)
                {
                    var cellCtrl = this.rankingListCellCtrls[i];
                    cellCtrl.MoveCardImmediately(1);
                    movedCellCtrls.Add(cellCtrl);
                }
            }
            else if (diffPosition < 0)
            {
                // Example with old 5 and new 3 (diff -2): the player's card is offset by +2, and
                // the cells at indices 3 and 4 (now positions 4 and 5) are offset by -1.
                this.userCell.MoveCardImmediately(-diffPosition);

                for (int i = (int) newPosition; i < oldPosition; i++)
                {
                    var cellCtrl = this.rankingListCellCtrls[i];
                    cellCtrl.MoveCardImmediately(-1);
                    movedCellCtrls.Add(cellCtrl);
                }
            }

            // 自身のカードが真ん中になるように位置を調整
            var target = -this.GetScrollViewBasedPosition(this.userCell.CardPos);
            this.CenterScrollView(target);
            this.scrollView.RestrictWithinBounds(true);

            yield return null;

            yield return StartCoroutine(ShowScroll());

            if (diffPosition != 0)
            {
                // A short pause follows the slide-in. A climb then plays the city level-up sound
                // and a drop plays the war-field area sound.
                yield return new WaitForSeconds(0.5f);
                if (diffPosition < 0)
                {
                    DeALAudio.Instance.Play("CityUISE", "CastleLevelUp");
                }
                else if (diffPosition > 0)
                {
                    DeALAudio.Instance.Play("WarField3DSE", "GetArea");
                }

                var absPositionDiff = Mathf.Abs(diffPosition);
                // The animation lengthens with the distance moved. Four places gives 0.3 + 0.4 =
                // 0.7 s.
                var totalDuration = 0.3f + 0.1f * absPositionDiff;

                this.StartCoroutine(
                    this.MoveScrollViewWithConstrain(
                        -this.userCell.transform.localPosition,
                        totalDuration));

                // The player's card moves for the whole duration. The other cells start 0.3 s
                // before the end and take 0.3 s, so all cards land together, for example at 0.4 s
                // plus 0.3 s for a 0.7 s move.
                this.userCell.MoveCardBack(totalDuration, true);
                yield return new WaitForSeconds(totalDuration - 0.3f);

                foreach (var cellCtrl in movedCellCtrls)
                {
                    cellCtrl.MoveCardBack(0.3f, false);
                }

                yield return new WaitForSeconds(0.3f);
            }

            if (RmcUIController.Instance.IsHeaderCtrlInstantiated)
            {
                uint position = this.userCell.Position;
                int gradeChange = this.userCell.DiffGrade;
                RmcUIController.Instance.HeaderCtrl.SetRankingPositionAndGradeChange(
                                                                    position, gradeChange, true);
            }

            // The navigator character's side depends on where the player's card ended up, and the
            // position-up text appears only after a climb.
            var showUpperNavChara = this.GetShowUpperNavChara();
            this.navCharaCtrl.Show(showUpperNavChara, null);

            if (diffPosition < 0)
            {
                this.headerCtrl.ShowPositionUpText();
            }

            yield return new WaitForSeconds(0.2f);

            bool hasShownFooter = false;
            this.footerCtrl.Show(() => { hasShownFooter = true; });
            while (!hasShownFooter)
            {
                yield return null;
            }

            onFinish();
        }

        void PrepareRankingChangeNavChara(uint oldPosition)
        {
            // Needs userCell from the cell-building loop. If it is null, the navigator is left
            // unconfigured.
            if (this.userCell == null)
            {
                Debug.LogError("userCell is not yet set!");
                return;
            }

            // A changed position combined with a positive point requirement shows how many points
            // reach the next grade. Every other case shows the keep-up message.
            var diffPosition = (int) (this.userCell.Position - oldPosition);
            if (diffPosition != 0)
            {
                int diffGrade = 0;
                var requiredPoint = this.GetRequiredPointForNextDiffGrade(out diffGrade);

                if (requiredPoint > 0)
                {
                    this.navCharaCtrl.SetupRequiredPointType(requiredPoint, diffGrade);
                    return;
                }
            }

            this.navCharaCtrl.SetupKeepUpType();
        }

        /// <summary>
        /// 次の現在レートより一つ上のレートの値を計算する.
        /// </summary>
        uint GetRequiredPointForNextDiffGrade(out int outDiffGrade)
        {
            // The player's current grade is MyGrade plus the cell's grade change, computed in
            // uint. A change of -1 therefore wraps back to MyGrade - 1.
            int diffGrade = this.userCell.DiffGrade;
            var currCellIndex = this.rankingListCellCtrls.IndexOf(this.userCell);

            var myGrade = RmcUserAPI.MyGrade;
            uint currGrade = myGrade + (uint) diffGrade;

            // Counts, for each grade, how many players ranked above the player's cell are moving
            // into it.
            Dictionary<uint, int> gradeToMemberCountMapping = new Dictionary<uint, int>();
            for (int i = currCellIndex - 1; i >= 0; i--)
            {
                var cellCtrl = this.rankingListCellCtrls[i];
                int otherDiffGrade = cellCtrl.DiffGrade;
                uint upperGrade = myGrade + (uint) otherDiffGrade;
                if (!gradeToMemberCountMapping.ContainsKey(upperGrade))
                {
                    gradeToMemberCountMapping.Add(upperGrade, 0);
                }
                gradeToMemberCountMapping[upperGrade]++;
            }

            var dayOfTerm = RmcEventPeriodAPI.GetDayOfTermID(RmcSessionAPI.TermID);
            var leagueMemberNum = RmcLeagueAPI.GetLeagueMembers(dayOfTerm).Count;
            // Capacity for each grade the league can move into, looked up for the league's member
            // count on today's day of the term.
            Dictionary<uint, int> gradeToCapacityMapping
                = RmcLeagueAPI.GetNextGradeToCapacityMapping(myGrade, leagueMemberNum);

            // gradeToMemberCountMapping の値を補正
            var gradeToCapacityMappingKeys = new HashSet<uint>(gradeToCapacityMapping.Keys);

            // Walks upward from the cell just above the player and returns at the first cell whose
            // grade change differs. If every cell above has the same change, the loop ends and the
            // final lines run.
            for (int i = currCellIndex - 1; i >= 0; i--)
            {
                var cellCtrl = this.rankingListCellCtrls[i];
                int otherDiffGrade = cellCtrl.DiffGrade;

                if (otherDiffGrade == diffGrade)
                {
                    continue;
                }

                int correction = 0;
                int newDiffGrade = otherDiffGrade - diffGrade;
                uint upperGrade = myGrade + (uint) otherDiffGrade;

                uint? leastLowerSpareGradeAp = null;
                // Searches grades from that cell's target down to just above the player's grade,
                // looking for one whose members above the player do not yet fill its capacity.
                for (
                    uint checkGrade = (uint) (myGrade + otherDiffGrade);
                    checkGrade > currGrade;
                    checkGrade--
                )
                {
                    int capacity = gradeToCapacityMapping.ContainsKey(checkGrade) ?
                                        gradeToCapacityMapping[checkGrade] : 0;

                    int memberCount = gradeToMemberCountMapping.ContainsKey(checkGrade) ?
                                        gradeToMemberCountMapping[checkGrade] : 0;

                    if (gradeToCapacityMappingKeys.Contains(checkGrade) &&
                            (memberCount < capacity))
                    {
                        leastLowerSpareGradeAp = checkGrade;
                        break;
                    }
                }

                // If such a grade has room, one more point is enough to enter it. For example,
                // with capacity 3 and 2 members counted, the method returns 1 and the grade offset
                // of that grade.
                if (leastLowerSpareGradeAp.HasValue && leastLowerSpareGradeAp.Value > currGrade)
                {
                    correction = 1;
                    outDiffGrade = (int) leastLowerSpareGradeAp.Value - (int) myGrade;
                }
                else
                {
                    // Otherwise the player must pass that cell's points. For example, 520 + 1 -
                    // 500 gives 21, and the out grade becomes that cell's grade change. The result
                    // is clamped to zero or more.
                    correction = (int) cellCtrl.Point + 1 - (int) this.userCell.Point;
                    outDiffGrade = diffGrade + newDiffGrade;
                }

                return (uint) Mathf.Max(correction, 0);
            }

            // With nobody above in a different grade, the grade change is unchanged and 0 means no
            // requirement.
            outDiffGrade = diffGrade;
            return 0;
        }

        public void ShowPositionHidden(System.Action onFinish = null)
        {
            this.IsVisible = true;
            this.cachedGO.SetActive(true);
            base.StartCoroutine(ShowPositionHiddenRoutine(onFinish));
        }

        /// <summary>
        /// Shows the cells built in SetupPositionHidden. It neither waits for data nor draws grade
        /// bars.
        /// </summary>
        IEnumerator ShowPositionHiddenRoutine(System.Action onFinish)
        {
            TouchGuardManager.Guard("RmcUIRankingController.ShowPositionHidden");
            HistoryManager.PushBackableElem(this);

            if (onFinish == null)
            {
                onFinish = () => { };
            }
            onFinish +=
                () =>
                {
                    TouchGuardManager.Unguard("RmcUIRankingController.ShowPositionHidden");
                };

            // Show components
            bool hasShownBaseWidgets = false;
            ShowBaseWidgets(() => { hasShownBaseWidgets = true; });
            while (!hasShownBaseWidgets)
            {
                yield return null;
            }

            // Waits one frame after Reposition so the scroll view resets against the final cell
            // positions.
            this.grid.Reposition();
            yield return null;

            this.scrollView.ResetPosition();
            this.scrollView.UpdatePosition();

            // Every cell, the player's own included, ignores taps in this mode.
            this.DisableRankingCellsCollider();

            // 自身のカードが真ん中になるように位置を調整
            var target = -this.GetScrollViewBasedPosition(this.userCell.CardPos);
            this.CenterScrollView(target);
            this.scrollView.RestrictWithinBounds(true);

            yield return null;

            yield return StartCoroutine(ShowScroll());

            var showUpperNavChara = GetShowUpperNavChara();
            this.navCharaCtrl.Show(showUpperNavChara, null);

            bool hasShownFooter = false;
            this.footerCtrl.Show(() => { hasShownFooter = true; });
            while (!hasShownFooter)
            {
                yield return null;
            }

            onFinish();
        }

        void DisableRankingCellsCollider()
        {
            // Returns quietly when no cells have been built yet.
            if (this.rankingListCellCtrls == null)
            {
                return;
            }

            foreach (var cellCtrl in this.rankingListCellCtrls)
            {
                cellCtrl.DisableCollider();
            }
        }

        Vector3 GetScrollViewBasedPosition(Vector3 targetWorldPosition)
        {
            // Converts a world position into the scroll panel's local space, which is the space
            // CenterScrollView expects.
            return this.scrollViewPanel.transform.InverseTransformPoint(targetWorldPosition);
        }

        void CenterScrollView(Vector3 target)
        {
            // NGUI scrolling moves the panel's transform and shifts the clip offset the opposite
            // way, so the clipped window stays on screen while the content moves.
            var offsetY = this.scrollViewPanel.clipOffset;
            var diff = (target - this.scrollViewPanel.cachedTransform.localPosition);
            offsetY.y -= diff.y;
            this.scrollViewPanel.clipOffset = offsetY;

            // Move panel
            this.scrollViewPanel.cachedTransform.localPosition = target;
        }

        IEnumerator MoveScrollViewWithConstrain(Vector3 target, float duration)
        {
            var initialPos = this.scrollViewPanel.cachedTransform.localPosition;
            // Skips any move shorter than half a card slot (61 units).
            if (Mathf.Abs(target.y - initialPos.y) < 61f)
            {
                yield break;
            }

            var t = 0f;
            // Steps t by the frame time over the duration, re-centres on each frame and keeps the
            // view in bounds, then snaps exactly to the target.
            while (t < 1f)
            {
                Vector3 current = Vector3.Lerp(initialPos, target, t);
                this.CenterScrollView(current);
                this.scrollView.RestrictWithinBounds(true);

                t += Time.deltaTime / duration;
                yield return null;
            }

            this.CenterScrollView(target);
            this.scrollView.RestrictWithinBounds(true);
        }

        bool GetShowUpperNavChara()
        {
            var posInScrollView = this.userCell.transform.localPosition;
            var cellPosY = posInScrollView.y;
            // Compares the card's local y with the panel's first local corner raised by two and a
            // half slots (305). The result is true when the card lies below that line.
            var scrollViewTopWorld = this.scrollViewPanel.localCorners[0];
            var topOfCell = scrollViewTopWorld.y + (122f * 2.5f);

            return cellPosY < topOfCell;
        }

        IEnumerator ShowScroll()
        {
            const float duration = 0.4f;

            // The list becomes visible at once, and gridMaskGO stays active for the whole slide.
            this.mainAnimatedAlpha.alpha = 1f;

            var scrollViewTransform = this.scrollView.transform;

            var height = this.scrollViewPanel.GetViewSize().y;
            this.gridMaskGO.SetActive(true);

            var defaultViewPos = scrollViewTransform.localPosition;
            var targetViewPosY = defaultViewPos.y;
            // The scroll view, bottom frame and wood background each start one view height above
            // their resting place. For example, with a 700-unit view each starts 700 higher and
            // slides down over 0.4 s.
            var initialViewPosY = targetViewPosY + height;

            var defaultFramePos = this.bottomFrameTransform.localPosition;
            var targetFramePosY = defaultFramePos.y;
            var initialFramePosY = targetFramePosY + height;

            var defaultBGPos = this.bgWoodTransform.localPosition;
            var targetBGPosY = defaultBGPos.y;
            var initialBGPosY = targetBGPosY + height;

            var t = 0f;
            while (t < 1f)
            {
                scrollViewTransform.localPosition = new Vector3(
                                defaultViewPos.x, Mathf.Lerp(initialViewPosY, targetViewPosY, t),
                                defaultViewPos.z);

                this.bottomFrameTransform.localPosition =
                    new Vector3(defaultFramePos.x, Mathf.Lerp(initialFramePosY, targetFramePosY, t),
                                defaultFramePos.z);

                this.bgWoodTransform.localPosition = new Vector3(
                                defaultBGPos.x, Mathf.Lerp(initialBGPosY, targetBGPosY, t),
                                defaultBGPos.z);

                t += Time.deltaTime / duration;

                yield return null;
            }

            // Snaps to the exact resting positions, because the last lerp step can end before t
            // reaches 1.
            scrollViewTransform.localPosition = new Vector3(
                            defaultViewPos.x, targetViewPosY, defaultViewPos.z);
            this.bottomFrameTransform.localPosition =
                new Vector3(defaultFramePos.x, targetFramePosY, defaultFramePos.z);
            this.bgWoodTransform.localPosition = new Vector3(
                            defaultBGPos.x, targetBGPosY, defaultBGPos.z);

            this.gridMaskGO.SetActive(false);
        }

        public void Hide(System.Action onFinish = null)
        {
            // IsVisible stays true until HideRoutine's last step.
            base.StartCoroutine(HideRoutine(onFinish));
        }

        IEnumerator HideRoutine(System.Action onFinish)
        {
            TouchGuardManager.Guard("RmcUIRankingController.Hide");
            var ui = RmcUIController.Instance;

            var waitCount = 0;

            // Header
            if (this.setupAsNormal)
            {
                // The header's required-point display is hidden only after SetupNormal.
                ui.HeaderCtrl.HideRequiredPointDisplay();
            }
            // Counts two pending completions, the footer hide and the base-widget fade. Each
            // callback decrements the count, and the loop below waits for both.
            waitCount++;

            this.footerCtrl.Hide(() => { --waitCount; });
            waitCount++;

            this.HideBaseWidgets(() => { --waitCount; });

            while (waitCount > 0)
            {
                yield return null;
            }

            if (onFinish != null)
            {
                onFinish();
            }

            // The caller's onFinish runs first, then the callback stored at setup, and only then
            // are the cells destroyed.
            if (this.onCloseRankingUI != null)
            {
                this.onCloseRankingUI();
            }

            // Also clears the reward cells of both reward tabs, which the lazy properties create
            // first if they do not exist yet.
            this.ClearAllCells();

            // Update Ui
            HistoryManager.RemoveBackableElem(this);
            TouchGuardManager.Unguard("RmcUIRankingController.Hide");

            this.IsVisible = false;
            this.cachedGO.SetActive(false);
        }

        void ShowBaseWidgets(System.Action onFinish = null)
        {
            this.ChangeBaseAlpha(1.0f, onFinish);
        }

        void HideBaseWidgets(System.Action onFinish = null)
        {
            this.ChangeBaseAlpha(0.0f, onFinish);
        }

        void ChangeBaseAlpha(float targetAlpha, System.Action onFinish)
        {
            // iTween animates from the current alpha, so a fade that starts mid-way continues from
            // where it is. It calls onFinish when the 0.133 s linear tween completes.
            System.Action<float> onUpdateValue = (float val) =>
            {
                this.baseAnimatedAlpha.alpha = val;
            };

            iTween.ValueTo(this.baseAnimatedAlpha.gameObject,
                           iTween.Hash("from", this.baseAnimatedAlpha.alpha,
                                       "to", targetAlpha,
                                       "easetype", iTween.EaseType.linear,
                                       "time", 0.13333334f,
                                       "onupdate", onUpdateValue,
                                       "oncomplete", onFinish));
        }

        void RefreshRanking()
        {
            this.StartCoroutine(this.RefreshRankingRoutine());
        }

        IEnumerator RefreshRankingRoutine()
        {
            // The guard is released only by the onFinish passed to ShowNormal below.
            TouchGuardManager.Guard("RmcUIRankingController.RefreshRanking");

            // Retrieve data
            this.rankingDataRetriever = new RmcRankingDataRetriever();
            this.rankingDataRetriever.StartRetrieveRankingData();

            var loadingIndicator = LoadingIndicator.OpenCenterCommunicatingDialog(
                                                transform, false, this.scrollView.gameObject);

            while (!this.rankingDataRetriever.HasFinishedRetrieving)
            {
                yield return null;
            }
            loadingIndicator.Close();

            // Show!
            this.mainAnimatedAlpha.alpha = 0f;
            this.ClearAllRankingCells();
            this.DestoyDiffGradeBarAndTitle();

            ShowNormal(true, () =>
            {
                TouchGuardManager.Unguard("RmcUIRankingController.RefreshRanking");
            });
        }

        #endregion

        #region TapEvents

        public void OnTapMidTermRewardButton()
        {
            this.StartCoroutine(this.ShowMidTermRewardTabRoutine());
        }

        public void OnTapDailyRewardButton()
        {
            this.StartCoroutine(this.ShowDailyRewardTabRoutine());
        }

        public void OnTapPositionButton()
        {
            this.StartCoroutine(this.ShowPositionTabRoutine());
        }

        IEnumerator ShowMidTermRewardTabRoutine()
        {
            // A tap on the tab already shown does nothing. Otherwise the current tab is hidden,
            // the new one is set up and shown a frame later, and the header and footer are told
            // the new state.
            if (this.CurrentTabState == TabState.MidTermReward)
            {
                yield break;
            }
            yield return StartCoroutine(this.HideCurrentTabRoutine());
            this.midTermRewardTabCtrl.Setup();

            yield return null;
            this.midTermRewardTabCtrl.ShowImmediately();
            this.CurrentTabState = TabState.MidTermReward;
            this.headerCtrl.ChangeTabState(this.CurrentTabState);
            this.footerCtrl.ChangeTabState(this.CurrentTabState);
        }

        IEnumerator HideMidTermRewardTabRoutine()
        {
            this.midTermRewardTabCtrl.HideImmediately();
            yield break;
        }

        IEnumerator ShowDailyRewardTabRoutine()
        {
            if (this.CurrentTabState == TabState.DailyReward)
            {
                yield break;
            }
            yield return StartCoroutine(this.HideCurrentTabRoutine());
            this.dailyRewardTabCtrl.Setup();

            yield return null;
            this.dailyRewardTabCtrl.ShowImmediately();
            this.CurrentTabState = TabState.DailyReward;
            this.headerCtrl.ChangeTabState(this.CurrentTabState);
            this.footerCtrl.ChangeTabState(this.CurrentTabState);
        }

        IEnumerator HideDailyRewardTabRoutine()
        {
            this.dailyRewardTabCtrl.HideImmediately();
            yield break;
        }

        IEnumerator ShowPositionTabRoutine()
        {
            if (this.CurrentTabState == TabState.Position)
            {
                yield break;
            }
            yield return StartCoroutine(this.HideCurrentTabRoutine());
            this.positionTabCtrl.Setup();

            yield return null;
            this.positionTabCtrl.ShowImmediately();
            this.CurrentTabState = TabState.Position;
            this.headerCtrl.ChangeTabState(this.CurrentTabState);
            this.footerCtrl.ChangeTabState(this.CurrentTabState);
        }

        IEnumerator HidePositionTabRoutine()
        {
            this.positionTabCtrl.HideImmediately();
            yield break;
        }

        IEnumerator HideCurrentTabRoutine()
        {
            // Hides whichever tab CurrentTabState names. A value outside the three states throws.
            switch (this.CurrentTabState)
            {
                case TabState.Position:
                    yield return this.StartCoroutine(this.HidePositionTabRoutine());
                    break;
                case TabState.MidTermReward:
                    yield return this.StartCoroutine(this.HideMidTermRewardTabRoutine());
                    break;
                case TabState.DailyReward:
                    yield return this.StartCoroutine(this.HideDailyRewardTabRoutine());
                    break;
                default:
                    throw new ArgumentException(
                                string.Format("Unhandled TabState:{0}!", this.CurrentTabState));
            }
        }

        void ClearAllCells()
        {
            this.ClearAllRankingCells();

            this.midTermRewardTabCtrl.ClearAllRewardCellCtrls();
            this.dailyRewardTabCtrl.ClearAllRewardCellCtrls();
        }

        void ClearAllRankingCells()
        {
            // Destroys every child of the grid, dummy cells included. Unity defers the destruction
            // to the end of the frame, so enumerating the children stays valid while the loop
            // runs.
            foreach (Transform cell in this.gridGO.transform)
            {
                UnityEngine.GameObject.Destroy(cell.gameObject);
            }
            this.rankingListCellCtrls.Clear();
        }

        public void OnTapCloseButton()
        {
            this.Hide();
        }

        #endregion

        #region IBackKeyAcceptable
        public void Back()
        {
            // Only the normal list closes on the back key. The other two modes open the
            // quit-application dialog instead.
            if (this.setupAsNormal)
            {
                Hide();
            }
            else
            {
                AlertDialog.OpenQuitApplicationDialog();
            }
        }
        #endregion
    }
}
