/*
 * Backs a dialog that shows a player's name and rank and creates the player from the current
 * Facebook access token. SetPlayerInfo fills the label. Load checks the Facebook login and runs
 * the create-player transaction in a coroutine. Public Action fields report the outcome, and the
 * start and end of the request, to whoever subscribes.
 */
namespace Landetix.GameComponent.Facebook
{
    using TeldaRel.Localize;
    using TeldaRel.Transaction;
    using Landetix.Dao.PlayerData;
    using Landetix.GameComponent.Common;
    using Landetix.TransactionObject;
    using System;
    using System.Collections;
    using UnityEngine;

    public class FacebookPlayerLoader : GameBehaviour
    {
        private const string TouchGuardKey = "FacebookPlayerLoader.touchGuardKey";
        [SerializeField]
        private UILabel loadPlayerInfoLabel;

        /// <summary>
        /// Each callback field starts as an empty delegate so it can be invoked without a null
        /// check.
        /// </summary>
        public Action LoadCanceled = delegate () {
        };

        public Action LoadCompleted = delegate () {
        };

        public Action FacebookNotLoggedIn = delegate () {
        };
        /// <summary>
        /// Counts requests in flight. The guard and StartRequest fire only on the change from 0 to
        /// 1, and EndRequest and the unguard only on the change from 1 to 0.
        /// </summary>
        private uint requestCount;
        public Action StartRequest = delegate () {
        };

        public Action EndRequest = delegate () {
        };

        public void SetPlayerInfo(UserDataEntry userDataEntry)
        {
            this.loadPlayerInfoLabel.text = Text.Get("facebook.player_information", userDataEntry.Name, userDataEntry.Rank);
        }

        public void Load()
        {
            // When Facebook is not logged in, FacebookNotLoggedIn is raised and no request starts.
            if (!FacebookSDKFacade.IsLoggedIn()) {
                this.FacebookNotLoggedIn();
                return;
            }
            base.StartCoroutine(this.CreatePlayerEnumerator());
        }

        public void OnCancel()
        {
            this.LoadCanceled();
        }

        private IEnumerator CreatePlayerEnumerator()
        {
            this.StartRequestProcess();
            ITransactionRequest request = TransactionManager.EnqueueAndExec(new SakashoCreatePlayerFromFacebookToken(FacebookSDKFacade.AccessToken(), () => {
                this.LoadCompleted();
            }));
            // Polled once per frame. LoadCompleted comes from the transaction's callback, not from
            // this loop.
            while (!request.IsDone) {
                yield return null;
            }
            this.EndRequestProcess();
        }

        private void Start()
        {
            this.FacebookNotLoggedIn += () => global::Debug.Log("FacebookNotLoggedIn");
            this.LoadCanceled += () => global::Debug.Log("LoadCanceled");
            this.LoadCompleted += () => global::Debug.Log("LoadCompleted");
        }

        private void Update()
        {
        }

        private void StartRequestProcess()
        {
            this.requestCount++;
            if (this.requestCount == 1) {
                TouchGuardManager.Guard(TouchGuardKey);
                this.StartRequest();
            }
        }

        private void EndRequestProcess()
        {
            this.requestCount--;
            if (this.requestCount == 0) {
                this.EndRequest();
                TouchGuardManager.Unguard(TouchGuardKey);
            }
        }
    }
}
