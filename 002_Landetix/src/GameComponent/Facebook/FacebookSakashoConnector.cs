/*
 * Links the current player to a Facebook account in three chained coroutines: Facebook login, a
 * link transaction with the access token, and a fetch of that player's UserData when the link
 * reports an existing player ID. Outcomes are raised as events with no-op defaults, so raising
 * never needs a subscriber. StartRequestProcess and EndRequestProcess count requests in flight, so
 * the touch guard and the StartRequest and EndRequest events wrap overlapping steps only once.
 */
namespace Landetix.GameComponent.Facebook
{
    using TeldaRel.Transaction;
    using Landetix.Dao.PlayerData;
    using Landetix.GameComponent.Common;
    using Landetix.Library;
    using Landetix.TransactionObject;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class FacebookSakashoConnector : GameBehaviour
    {
        private const string touchGuardKey = "FacebookSakashoConnector.touchGuardKey";
        /// <summary>
        /// Measured in seconds of Time.time and used only on iOS; other platforms wait for the
        /// login callback however long it takes.
        /// </summary>
        private const float TimeoutDurationForFacebookiLogin = 10f;
        private uint requestCount;
        public event Action FacebookAuthenticationFailed = delegate () {
        };

        public event Action FacebookLoginCallbackCancelled = delegate () {
        };

        public event Action<UserDataEntry> AlreadyConnected = delegate (UserDataEntry a) {
        };

        public event Action Linked = delegate () {
        };

        public event Action Cancel = delegate () {
        };

        public event Action GetPlayerDataFailed = delegate () {
        };

        public event Action StartRequest = delegate () {
        };

        public event Action EndRequest = delegate () {
        };

        private void Start()
        {
            this.FacebookAuthenticationFailed += () => global::Debug.Log("FacebookAuthenticationFailed");
            this.AlreadyConnected += (UserDataEntry userDataEntry) => global::Debug.Log("AlreadyConnected: playerID: " + userDataEntry);
            this.Linked += () => global::Debug.Log("Linked");
        }

        private void Update()
        {
        }

        public void Link()
        {
            base.StartCoroutine(this.ConnectEnumerator());
        }

        public void OnCancel()
        {
            this.Cancel();
        }

        /// <summary>
        /// The login callback sets flags captured by the loop below. A non-success state raises
        /// FacebookAuthenticationFailed at once, but the loop ends only when the callback flag is
        /// set or the iOS timeout passes.
        /// </summary>
        private IEnumerator ConnectEnumerator()
        {
            this.StartRequestProcess();
            bool receivedFacebookLoginCallback = false;
            bool facebookLoginSucceeded = false;
            float startLoginTime = Time.time;
            FacebookSDKFacade.Login("public_profile", (FacebookSDKFacade.FacebookResponseState state, string userId) => {
                if (state != FacebookSDKFacade.FacebookResponseState.Succeeded) {
                    this.FacebookAuthenticationFailed();
                }
                else {
                    facebookLoginSucceeded = true;
                }
                receivedFacebookLoginCallback = true;
            });
            while (!this.IsFacebookLoginRequestDone(receivedFacebookLoginCallback, startLoginTime)) {
                yield return null;
            }
            // Reachable only through the iOS timeout. Example: login starts at Time.time 3.0 and
            // no callback arrives, so the check at 13.0 finds 10.0 ≥ 10 and
            // FacebookLoginCallbackCancelled is raised.
            if (!receivedFacebookLoginCallback) {
                this.FacebookLoginCallbackCancelled();
            }
            // The count drops to zero here, so EndRequest fires and the guard lifts before the
            // link step starts its own request and raises StartRequest again.
            this.EndRequestProcess();
            if (facebookLoginSucceeded) {
                base.StartCoroutine(this.LinkWithFacebookEnumerator());
            }
        }

        /// <summary>
        /// Off iOS this returns true only once the callback has arrived. On iOS it also returns
        /// true after the timeout.
        /// </summary>
        private bool IsFacebookLoginRequestDone(bool receivedFacebookLoginCallback, float startLoginTime)
        {
            if (DeviceInformation.IsPlatform(DeviceInformation.Platform.IOS)) {
                return receivedFacebookLoginCallback || this.IsTimeOut(startLoginTime);
            }
            return receivedFacebookLoginCallback;
        }

        private bool IsTimeOut(float startLoginTime)
        {
            return Time.time - startLoginTime >= TimeoutDurationForFacebookiLogin;
        }

        private IEnumerator LinkWithFacebookEnumerator()
        {
            this.StartRequestProcess();
            // On success Linked is raised. The second callback receives a player ID and starts the
            // data fetch. If that callback runs before this coroutine ends its request, the count
            // goes from 1 to 2 and EndRequest waits until both requests finish.
            ITransactionRequest request = TransactionManager.EnqueueAndExec(new SakashoLinkWithFacebook(FacebookSDKFacade.AccessToken(), false, () => {
                this.Linked();
            }, (uint playerID) => {
                base.StartCoroutine(this.GetAnyPlayerDataEnumerator(playerID));
            }));
            while (!request.IsDone) {
                yield return null;
            }
            this.EndRequestProcess();
        }

        private IEnumerator GetAnyPlayerDataEnumerator(uint playerID)
        {
            this.StartRequestProcess();
            int[] playerIDs = new int[] { (int)playerID };
            // Only the UserData record is requested for the single player.
            string[] names = new string[] { "UserData" };
            ITransactionRequest request = TransactionManager.EnqueueAndExec(new SakashoGetAnyPlayerData(playerIDs, names, (IList resultList) => {
                UserDataEntry userDataEntry = this.ParseResult(resultList);
                // A null parse result has already raised GetPlayerDataFailed, so AlreadyConnected
                // is raised only for a parsed entry.
                if (userDataEntry != null) {
                    this.AlreadyConnected(userDataEntry);
                }
            }, () => {
                this.GetPlayerDataFailed();
            }));
            while (!request.IsDone) {
                yield return null;
            }
            this.EndRequestProcess();
        }

        /// <summary>
        /// Returns null and raises GetPlayerDataFailed for an empty list, missing player_data, or
        /// no UserData key. Only the first result is read. If UserData holds several entries, the
        /// last one wins; if it holds none, the result is the initial user data as placeholder.
        /// </summary>
        private UserDataEntry ParseResult(IList resultList)
        {
            if (resultList.Count == 0) {
                this.GetPlayerDataFailed();
                return null;
            }
            IDictionary result = resultList[0] as IDictionary;
            IDictionary playerData = (IDictionary)result["player_data"];
            if (playerData == null) {
                this.GetPlayerDataFailed();
                return null;
            }
            if (!playerData.Contains("UserData")) {
                this.GetPlayerDataFailed();
                return null;
            }
            UserData userData = new UserData((IDictionary)playerData["UserData"]);
            UserDataEntry userDataEntry = null;
            userData.ForEachEntry<UserDataEntry>((UserDataEntry entry) => {
                userDataEntry = entry;
            });
            return userDataEntry ?? Landetix.Model.UserModel.InitialUserDataEntry;
        }

        /// <summary>
        /// Works as a nesting counter. With two overlapping requests, the guard and StartRequest
        /// happen once on the change from 0 to 1, and EndRequest and the unguard once on the change
        /// from 1 to 0.
        /// </summary>
        private void StartRequestProcess()
        {
            this.requestCount++;
            if (this.requestCount == 1) {
                TouchGuardManager.Guard(touchGuardKey);
                this.StartRequest();
            }
        }

        private void EndRequestProcess()
        {
            this.requestCount--;
            if (this.requestCount == 0) {
                this.EndRequest();
                TouchGuardManager.Unguard(touchGuardKey);
            }
        }
    }
}
