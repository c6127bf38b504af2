/*
 * Runs the friend feature as a state machine in which each state owns one screen. Open adds a
 * close callback and calls Initialize. Initialize registers eleven states, pushes the window onto
 * the back history, starts fetching the friend list and sent-request count, and enters Top one
 * frame later. Entering a state creates its view and opens it once the previous view's close has
 * ended; leaving a state closes the current view. GoTo methods check the current state, push it
 * onto the history, store any model the next view needs, then change state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BridaFen;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Friend;
using Landetix.Model.Friend;
using UnityEngine;

namespace Landetix.GameComponent.Friend
{
    /// <summary>
    /// フレンド機能の画面本体
    /// </summary>
    public class FriendWindow : FriendWindowStatefulObject<FriendWindow>, IBackKeyAcceptable
    {
        [SerializeField] private FriendTopView        topViewPrefab;                  // フレンド機能のトップ画面
        [SerializeField] private FriendDeleteView     deleteViewPrefab;               // フレンド解除画面
        [SerializeField] private FriendReceivedRequestsView       receivedRequestsViewPrefab;     // リクエストされた申請画面
        [SerializeField] private FriendRequestApprovalView        requestApprovalViewPrefab;      // 申請の承認画面
        [SerializeField] private FriendSentRequestsView           sentRequestsViewPrefab;         // 送った申請画面
        [SerializeField] private FriendDeleteRequestView          deleteRequestViewPrefab;        // リクエスト解除画面
        [SerializeField] private FriendSearchByIDView             searchByIDViewPrefab;           // IDを使って検索する画面
        [SerializeField] private FriendSearchAutoView             searchAutoViewPrefab;           // 自動検索画面
        [SerializeField] private FriendSendRequestView            sendRequestViewPrefab;          // リクエスト送信画面
        [SerializeField] private FriendInviteCodePortalView       friendInviteCodePortalViewPrefab;     // フレンドの招待コードポータル
        [SerializeField] private FriendInviteCodePostView         friendInviteCodePostViewPrefab;       // フレンドの招待コード送信

        private Transform cachedTransform;
        /// <summary>
        /// These four are set by the matching GoTo method just before ChangeState and read when
        /// that state opens its view, so each must be assigned before the state change it serves.
        /// </summary>
        private IFriendCellModel friendModelOnDeleteView;
        private IFriendCellModel friendRequestModelOnRequestApprovalView;
        private IFriendCellModel friendRequestModelOnDeleteRequestView;
        private IFriendCellModel friendSearchedPlayerModelOnSendRequestView;
		/// <summary>
		/// Starts with an empty handler so Close can invoke it even when no callback was added.
		/// </summary>
		private event Action OnFriendUIClosed = () => {};	// FriendUI が閉じられた時の callback

        public FriendAgent FriendAgent { get; private set; }
        /// <summary>
        /// True from CloseCurrentView until that view raises OnDialogClosed. WaitAndOpenView polls
        /// it before opening the next view.
        /// </summary>
        public bool IsClosingPreviousView { get; private set; }
        public FriendViewBase CurrentView { get; private set; }


        #region Public

        /// <summary>
        /// Each call adds its callback, and every added callback runs once when Close finishes its
        /// fade.
        /// </summary>
        public void Open(Action onClose) {
            OnFriendUIClosed += onClose;
            Initialize();
        }

        public override void Initialize() {
            base.Initialize();
            this.cachedTransform = transform;
            // FriendAgent is created here, so it is null until Initialize runs.
            this.FriendAgent = new FriendAgent(CachedResourceManager.Instance.ResourceCache);

            // 各状態で扱うクラス登録
            stateList.Add(new StateTop(this));
            stateList.Add(new StateDelete(this));
            stateList.Add(new StateReceivedRequests(this));
            stateList.Add(new StateRequestApproval(this));
            stateList.Add(new StateSentRequests(this));
            stateList.Add(new StateDeleteRequest(this));
            stateList.Add(new StateSearchByID(this));
            stateList.Add(new StateSearchAuto(this));
            stateList.Add(new StateSendRequest(this));
            stateList.Add(new StateInviteCodePortal(this));
            stateList.Add(new StateInviteCodePost(this));
            stateMachine = new FriendStateMachine<FriendWindow>();

            // The window itself is the first history entry. Its Back pops that entry and closes
            // the whole window.
            HistoryManager.PushBackableElem(this);
            // Both requests are started here without waiting, ahead of the first view.
            FriendAgent.GetFriendList();          // friend 情報を予め取っておく
            FriendAgent.GetSentRequestsCount();   // 送ったfriend申請数を予め取っておく
            StartCoroutine(InitializeInternal());
        }

        private IEnumerator InitializeInternal() {
            // Touches are blocked for one frame before the Top state is entered.
            TouchGuardManager.Guard("FriendWindow.Initialize");
            yield return null;
            TouchGuardManager.Unguard("FriendWindow.Initialize");
            ChangeState(FriendWindowState.Top);
        }
        #endregion


        #region WindowStateBase


        private void Close() {
            // Pending DAO changes are flushed before the window closes.
            if (HeapManager.IsDirtyDaoExists) {
                HeapManager.UpdateDirtyDao();
            }

            if(this.CurrentView != null) {
                CurrentView.Close();
            }

            // The window fades from alpha 1 to 0 over 0.3 seconds. Callbacks run and the
            // GameObject is destroyed only when the fade ends.
            UIMisc.BeginTweenAlpha(gameObject, 1f, 0f, 0.3f, () => {
				OnFriendUIClosed();
                Destroy(gameObject);
            });
        }

        public void GoBack() {
            // The back action goes through HistoryManager, which holds the window and the pushed
            // states.
            HistoryManager.ProcessBackKey(SceneSwitchManagerSetting.BackkeyTransitionParameters);
        }

        public void Back() {
            HistoryManager.PopBackableElem();
            Close();
        }

        #endregion



        #region FriendState

        /// <summary>
        /// Shared opener for views that need no model. It creates the prefab under the window,
        /// overrides the open animation only when a name is given, initializes the view with this
        /// window, and leaves opening to WaitAndOpenView.
        /// </summary>
        private void OpenView(FriendViewBase viewPrefab, string openAnimationName)
        {
            FriendViewBase viewInstance = FriendUtil.InstantiateChildUI(cachedTransform, viewPrefab);
            if(!String.IsNullOrEmpty(openAnimationName)) viewInstance.OpenAnimationName = openAnimationName;
            viewInstance.Initialize(this);
            StartCoroutine(WaitAndOpenView(viewInstance));
        }

        /// <summary>
        /// Holds a touch guard while waiting up to two seconds for the previous view to finish
        /// closing, then makes the new view current and opens it. Example: a close that takes 0.5 s
        /// makes the loop yield for about 0.5 s. A close still running after 2 s logs an error, and
        /// the new view opens anyway.
        /// </summary>
        private IEnumerator WaitAndOpenView(FriendViewBase viewInstance)
        {
            TouchGuardManager.Guard("FriendWindow.WaitAndOpenView");

            float startTime = Time.time;
            while(IsClosingPreviousView && Time.time < startTime + 2f) {   // FriendView.CloseAnimation 終了待ち。
                yield return null;
            }
            if (IsClosingPreviousView) {
                Debug.LogError("FriendView transition was too slow!");
            }
            // CurrentView changes only here, after the wait, so until then it still refers to the
            // view being closed.
            CurrentView = viewInstance;
            CurrentView.Open();

            TouchGuardManager.Unguard("FriendWindow.WaitAndOpenView");
        }

        private void OpenTopView(string openAnimationName = "")
        {
            OpenView(topViewPrefab, openAnimationName);
        }

        /// <summary>
        /// Works like OpenView but passes the friend stored by GoToDelete to Initialize. The
        /// request approval, delete request and send request openers below follow the same pattern
        /// with their own stored models.
        /// </summary>
        private void OpenDeleteView(string openAnimationName = "")
        {
            FriendDeleteView viewInstance = FriendUtil.InstantiateChildUI(cachedTransform, deleteViewPrefab);
            if(!String.IsNullOrEmpty(openAnimationName)) viewInstance.OpenAnimationName = openAnimationName;
            viewInstance.Initialize(this, friendModelOnDeleteView);
            StartCoroutine(WaitAndOpenView(viewInstance));
        }

        private void OpenReceivedRequestsView(string openAnimationName = "")
        {
            OpenView(receivedRequestsViewPrefab, openAnimationName);
        }

        private void OpenFriendRequestApprovalView(string openAnimationName = "")
        {
            FriendRequestApprovalView viewInstance = FriendUtil.InstantiateChildUI(cachedTransform, requestApprovalViewPrefab);
            if(!String.IsNullOrEmpty(openAnimationName)) viewInstance.OpenAnimationName = openAnimationName;
            viewInstance.Initialize(this, friendRequestModelOnRequestApprovalView);
            StartCoroutine(WaitAndOpenView(viewInstance));
        }

        private void OpenSentRequestsView(string openAnimationName = "")
        {
            OpenView(sentRequestsViewPrefab, openAnimationName);
        }

        private void OpenDeleteRequestView(string openAnimationName = "")
        {
            FriendDeleteRequestView viewInstance = FriendUtil.InstantiateChildUI(cachedTransform, deleteRequestViewPrefab);
            if(!String.IsNullOrEmpty(openAnimationName)) viewInstance.OpenAnimationName = openAnimationName;
            viewInstance.Initialize(this, friendRequestModelOnDeleteRequestView);
            StartCoroutine(WaitAndOpenView(viewInstance));
        }

        private void OpenSearchByIDView(string openAnimationName = "")
        {
            OpenView(searchByIDViewPrefab, openAnimationName);
        }

        private void OpenSearchAutoView(string openAnimationName = "")
        {
            OpenView(searchAutoViewPrefab, openAnimationName);
        }

        private void OpenSendRequestView(string openAnimationName = "")
        {
            FriendSendRequestView viewInstance = FriendUtil.InstantiateChildUI(cachedTransform, sendRequestViewPrefab);
            if(!String.IsNullOrEmpty(openAnimationName)) viewInstance.OpenAnimationName = openAnimationName;
            viewInstance.Initialize(this, friendSearchedPlayerModelOnSendRequestView);
            StartCoroutine(WaitAndOpenView(viewInstance));
        }

        private void OpenInviteCodePortalView(string openAnimationName = "")
        {
            OpenView(friendInviteCodePortalViewPrefab, openAnimationName);
        }

        private void OpenInviteCodePostView(string openAnimationName = "")
        {
            OpenView(friendInviteCodePostViewPrefab, openAnimationName);
        }

        /// <summary>
        /// With no current view it logs and returns without setting IsClosingPreviousView, so the
        /// next WaitAndOpenView opens without waiting. The close animation is overridden only when
        /// a name is given; state Exit passes none.
        /// </summary>
        private void CloseCurrentView(string closeAnimationName = "")
        {
            if (this.CurrentView == null) {
                Debug.LogError("FriendWindow's currentView is null.");
                return;
            }
            if(!String.IsNullOrEmpty(closeAnimationName)) this.CurrentView.CloseAnimationName = closeAnimationName;
            this.IsClosingPreviousView = true;
            // Each call adds one more handler to that view, and the handler clears the flag when
            // the view reports it has closed.
            CurrentView.OnDialogClosed += delegate { IsClosingPreviousView = false; };
            CurrentView.Close();
        }

        #endregion



        #region Public

        /// <summary>
        /// Valid only from Top; from any other state it logs an error and nothing changes. Top is
        /// pushed onto the history, and the friend is stored before the state change that opens the
        /// delete view.
        /// </summary>
        public void GoToDelete(IFriendCellModel friendModel)
        {
            if (!this.IsCurrentState(FriendWindowState.Top)) {
                Debug.LogError("Cannot goto Delete from a state other than Top! CurrentState: " + stateMachine.CurrentStateName);
                return;
            }

            HistoryManager.PushBackableElem(stateMachine.CurrentState);

            friendModelOnDeleteView = friendModel;
            ChangeState(FriendWindowState.Delete);
        }

        /// <summary>
        /// Pushes history only when leaving Top. Reached from another state, such as SentRequests,
        /// it swaps screens without adding an entry, so switching back and forth doesn't grow the
        /// history.
        /// </summary>
        public void GoToReceivedRequests()
        {
            if (this.IsCurrentState(FriendWindowState.Top)) {
                HistoryManager.PushBackableElem(stateMachine.CurrentState);
            }
            ChangeState(FriendWindowState.ReceivedRequests);
        }

        /// <summary>
        /// Valid only from ReceivedRequests, which is pushed before the request is stored and the
        /// state changes.
        /// </summary>
        public void GoToRequestApproval(IFriendCellModel friendRequestModel)
        {
            if (!this.IsCurrentState(FriendWindowState.ReceivedRequests)) {
                Debug.LogError("Cannot goto RequestApproval from a state other than ReceivedRequests! " + stateMachine.CurrentStateName);
                return;
            }

            HistoryManager.PushBackableElem(stateMachine.CurrentState);

            friendRequestModelOnRequestApprovalView = friendRequestModel;
            ChangeState(FriendWindowState.RequestApproval);
        }

        /// <summary>
        /// No history entry is pushed, so SentRequests takes the place of ReceivedRequests, and the
        /// history keeps only the entry pushed before ReceivedRequests.
        /// </summary>
        public void GoToSentRequests()
        {
            if (!this.IsCurrentState(FriendWindowState.ReceivedRequests)) {
                Debug.LogError("Cannot goto SentRequests from a state other than ReceivedRequests! " + stateMachine.CurrentStateName);
                return;
            }

            ChangeState(FriendWindowState.SentRequests);
        }

        /// <summary>
        /// Valid only from SentRequests. That state is pushed, so returning from DeleteRequest goes
        /// back to SentRequests.
        /// </summary>
        public void GoToDeleteRequest(IFriendCellModel friendRequestModel)
        {
            if (!this.IsCurrentState(FriendWindowState.SentRequests)) {
                Debug.LogError("Cannot goto DeleteRequest from a state other than SentRequests! " + stateMachine.CurrentStateName);
                return;
            }

            HistoryManager.PushBackableElem(stateMachine.CurrentState);

            friendRequestModelOnDeleteRequestView = friendRequestModel;
            ChangeState(FriendWindowState.DeleteRequest);
        }

        /// <summary>
        /// Like GoToReceivedRequests, it pushes history only when leaving Top; coming from
        /// SearchAuto adds no entry.
        /// </summary>
        public void GoToSearchByID()
        {
            if (this.IsCurrentState(FriendWindowState.Top)) {
                HistoryManager.PushBackableElem(stateMachine.CurrentState);
            }
            ChangeState(FriendWindowState.SearchByID);
        }

        /// <summary>
        /// As with SentRequests, SearchAuto replaces SearchByID without a history entry.
        /// </summary>
        public void GoToSearchAuto()
        {
            if (!this.IsCurrentState(FriendWindowState.SearchByID)) {
                Debug.LogError("Cannot goto SearchAuto from a state other than SearchByID! " + stateMachine.CurrentStateName);
                return;
            }
            ChangeState(FriendWindowState.SearchAuto);
        }

        /// <summary>
        /// Accepted from SearchByID or SearchAuto, and whichever of the two is current is pushed.
        /// </summary>
        public void GoToSendRequest(IFriendCellModel friendSearchedPlayerModel)
        {
            if (!this.IsCurrentState(FriendWindowState.SearchByID) && !this.IsCurrentState(FriendWindowState.SearchAuto)) {
                Debug.LogError("Cannot goto SearchAuto from a state other than SearchByID or SearchAuto! " + stateMachine.CurrentStateName);
                return;
            }

            HistoryManager.PushBackableElem(stateMachine.CurrentState);

            friendSearchedPlayerModelOnSendRequestView = friendSearchedPlayerModel;
            ChangeState(FriendWindowState.SendRequest);
        }

        /// <summary>
        /// The invite-code path pushes the state it leaves at each step: Top here, then
        /// InviteCodePortal in GoToInviteCodePost.
        /// </summary>
        public void GoToInviteCodePortal()
        {
            if (!this.IsCurrentState(FriendWindowState.Top)) {
                Debug.LogError("Cannot goto InviteCodePortal from a state other than Top! CurrentState: " + this.stateMachine.CurrentStateName);
                return;
            }

            HistoryManager.PushBackableElem(this.stateMachine.CurrentState);

            ChangeState(FriendWindowState.InviteCodePortal);
        }

        public void GoToInviteCodePost()
        {
            if (!this.IsCurrentState(FriendWindowState.InviteCodePortal)) {
                Debug.LogError("Cannot goto InviteCodePost from a state other than InviteCodePortal! CurrentState: " + this.stateMachine.CurrentStateName);
                return;
            }

            HistoryManager.PushBackableElem(this.stateMachine.CurrentState);

            ChangeState(FriendWindowState.InviteCodePost);
        }

        #endregion



        #region StateClass

        /// <summary>
        /// Shared state behaviour: Enter does nothing, Exit closes whatever view is current, and
        /// Back pops the top history entry. Subclasses open their own view in Enter after calling
        /// the base.
        /// </summary>
        private class StateBase : FriendState<FriendWindow>
        {
            public StateBase(FriendWindow owner) : base(owner) { }

            public override void Enter() { }

            public override void Exit()
            {
                owner.CloseCurrentView();
            }

            public override void Back()
            {
                HistoryManager.PopBackableElem();
            }
        }

        private class StateTop : StateBase
        {
            public StateTop(FriendWindow owner) : base(owner) { }

            public override void Enter()
            {
                base.Enter();
                owner.OpenTopView();
            }

            /// <summary>
            /// Pops the entry this state was pushed as, then changes to this same state, which
            /// reopens its view. Every other state's Back works the same way with its own state
            /// value.
            /// </summary>
            public override void Back()
            {
                base.Back();
                owner.ChangeState(FriendWindowState.Top);
            }
        }

        private class StateDelete : StateBase
        {
            public StateDelete(FriendWindow owner) : base(owner) { }

            public override void Enter()
            {
                base.Enter();
                owner.OpenDeleteView();
            }

            public override void Back()
            {
                base.Back();
                owner.ChangeState(FriendWindowState.Delete);
            }
        }

        private class StateReceivedRequests : StateBase
        {
            public StateReceivedRequests(FriendWindow owner) : base(owner) { }

            public override void Enter()
            {
                base.Enter();
                owner.OpenReceivedRequestsView();
            }

            public override void Back()
            {
                base.Back();
                owner.ChangeState(FriendWindowState.ReceivedRequests);
            }
        }

        private class StateRequestApproval : StateBase
        {
            public StateRequestApproval(FriendWindow owner) : base(owner) { }

            public override void Enter()
            {
                base.Enter();
                owner.OpenFriendRequestApprovalView();
            }

            public override void Back()
            {
                base.Back();
                owner.ChangeState(FriendWindowState.RequestApproval);
            }
        }

        private class StateSentRequests : StateBase
        {
            public StateSentRequests(FriendWindow owner) : base(owner) { }

            public override void Enter()
            {
                base.Enter();
                owner.OpenSentRequestsView();
            }

            public override void Back()
            {
                base.Back();
                owner.ChangeState(FriendWindowState.SentRequests);
            }
        }

        private class StateDeleteRequest : StateBase
        {
            public StateDeleteRequest(FriendWindow owner) : base(owner) { }

            public override void Enter()
            {
                base.Enter();
                owner.OpenDeleteRequestView();
            }

            public override void Back()
            {
                base.Back();
                owner.ChangeState(FriendWindowState.DeleteRequest);
            }
        }

        private class StateSearchByID : StateBase
        {
            public StateSearchByID(FriendWindow owner) : base(owner) { }

            public override void Enter()
            {
                base.Enter();
                owner.OpenSearchByIDView();
            }

            public override void Back()
            {
                base.Back();
                owner.ChangeState(FriendWindowState.SearchByID);
            }
        }

        private class StateSearchAuto : StateBase
        {
            public StateSearchAuto(FriendWindow owner) : base(owner) { }

            public override void Enter()
            {
                base.Enter();
                owner.OpenSearchAutoView();
            }

            public override void Back()
            {
                base.Back();
                owner.ChangeState(FriendWindowState.SearchAuto);
            }
        }

        private class StateSendRequest : StateBase
        {
            public StateSendRequest(FriendWindow owner) : base(owner) { }

            public override void Enter()
            {
                base.Enter();
                owner.OpenSendRequestView();
            }

            public override void Back()
            {
                base.Back();
                owner.ChangeState(FriendWindowState.SendRequest);
            }
        }

        private class StateInviteCodePortal : StateBase
        {
            public StateInviteCodePortal(FriendWindow owner) : base(owner) { }

            public override void Enter()
            {
                base.Enter();
                this.owner.OpenInviteCodePortalView();
            }

            public override void Back()
            {
                base.Back();
                this.owner.ChangeState(FriendWindowState.InviteCodePortal);
            }
        }

        private class StateInviteCodePost : StateBase
        {
            public StateInviteCodePost(FriendWindow owner) : base(owner) { }

            public override void Enter()
            {
                base.Enter();
                this.owner.OpenInviteCodePostView();
            }

            public override void Back()
            {
                base.Back();
                this.owner.ChangeState(FriendWindowState.InviteCodePost);
            }
        }

        #endregion
    }
}
