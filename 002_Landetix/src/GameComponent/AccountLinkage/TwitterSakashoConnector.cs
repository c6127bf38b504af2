/*
 * Links the current account to Twitter through transactions and reports the outcome as events.
 * Link runs the link transaction: success raises Linked, while the failure callback's player id
 * starts GetAnyPlayerDataEnumerator. That coroutine fetches the "UserData" of that player and
 * raises AlreadyConnected with the parsed entry or GetPlayerDataFailed. Each coroutine wraps its
 * work in StartRequestProcess and EndRequestProcess, which share one counter, so the touch guard
 * and the StartRequest and EndRequest events fire only when the count leaves or returns to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.Model;
using Landetix.TransactionObject;
using UnityEngine;

namespace Landetix.GameComponent.AccountLinkage
{
	public class TwitterSakashoConnector : GameBehaviour
	{
		/// <summary>
		/// A player id equal to this leads straight to GetPlayerDataFailed without a request.
		/// </summary>
		const int INVALID_PLAYER_ID = 0;
		
		private const string touchGuardKey = "TwitterSakashoConnector.touchGuardKey";
		/// <summary>
		/// Shared by every coroutine here, so a player data fetch started while the link request is
		/// still counted does not raise StartRequest a second time.
		/// </summary>
		uint requestCount = 0;
		
		/// <summary>
		/// Every event starts with an empty handler, so raising it never hits null.
		/// </summary>
		public event Action<UserDataEntry> AlreadyConnected = (UserDataEntry a) => {};
		public event Action Linked = () => {};
		public event Action Cancel = () => {};
		public event Action GetPlayerDataFailed = () => {};

		public event Action StartRequest = () => {};
		public event Action EndRequest = () => {};

		void Start () {
			AlreadyConnected += (UserDataEntry userDataEntry) => {
				Debug.Log("AlreadyConnected: playerID: " + userDataEntry);
			};
			
			Linked += () => {
				Debug.Log("Linked");
			};
		}
		
		// Update is called once per frame
		void Update () {
		}
		
		
		// Sakasho APIを使ったソーシャル連携
		public void Link() {
			StartCoroutine(LinkWithTwitterEnumerator());
	    }
	    
	    // Sakasho APIを使ったソーシャル連携解除
	    public void Unlink() {
			StartCoroutine(UnlinkTwitterEnumerator());
	    }

		public void OnCancel()
		{
			Cancel();
		}

		IEnumerator LinkWithTwitterEnumerator() {
			StartRequestProcess();
			
			var request = TransactionManager.EnqueueAndExec(
				new SakashoLinkWithTwitter(false, () => {
					Linked();
				}, playerID => {
					// Runs as its own coroutine with its own counter increment, so the indicator
					// can stay up after the link request finishes.
					StartCoroutine(GetAnyPlayerDataEnumerator(playerID));
				}));

			while (!request.IsDone) {
				yield return null;
			}

			EndRequestProcess();
		}
		
		/// <summary>
		/// Success and failure are only logged; no event is raised.
		/// </summary>
		IEnumerator UnlinkTwitterEnumerator() {
			StartRequestProcess();
			
			var request = TransactionManager.EnqueueAndExec(
				new SakashoUnlinkTwitter(() => {
					Debug.Log((object) "TwitterSakashoConnector.UnlinkTwitterEnumerator : success!");
				}, (uint playerID) => {
					Debug.Log((object) "TwitterSakashoConnector.UnlinkTwitterEnumerator : failure!");
				}));

			while (!request.IsDone) {
				yield return null;
			}

			EndRequestProcess();
		}

		IEnumerator GetAnyPlayerDataEnumerator(uint playerID)
		{
			StartRequestProcess();
			
			if (playerID != INVALID_PLAYER_ID)
			{
				// The single uint id is cast to int, and only the "UserData" entry is requested.
				int[] playerIDs = new int[]{ (int)playerID };
				string[] names = new string[]{ "UserData" };
				var request = TransactionManager.EnqueueAndExec(
					new SakashoGetAnyPlayerData(
						playerIDs,
						names,
						resultList => {
							UserDataEntry userDataEntry = ParseResult(resultList);
							// A null entry means ParseResult has already raised GetPlayerDataFailed.
							if (userDataEntry != null)
							{
								AlreadyConnected(userDataEntry);
							}
						}, () => {
							GetPlayerDataFailed();
						}));
				while (!request.IsDone) {
					yield return null;
				}				
			}
			else
			{
				// A zero id raises GetPlayerDataFailed at once; the EndRequestProcess below still
				// balances the counter.
				GetPlayerDataFailed();
			}

			EndRequestProcess();
		}
		
		UserDataEntry ParseResult(System.Collections.IList resultList)
		{
			// Every null return raises GetPlayerDataFailed here; the caller therefore never adds
			// a second failure.
			if (resultList.Count == 0)
			{
				GetPlayerDataFailed();
				return null;
			}
			
			// Only the first result is used, and its "player_data" value must be a dictionary that
			// holds "UserData".
			IDictionary result = resultList[0] as IDictionary;
			IDictionary playerData = (IDictionary)result["player_data"];
			if (playerData == null)
			{
				GetPlayerDataFailed();
				return null;
			}
			
			if(!playerData.Contains("UserData"))
			{
				GetPlayerDataFailed();
				return null;
			}
			
			UserData userData = new UserData((IDictionary)playerData["UserData"]);
			UserDataEntry userDataEntry = null;
			
			// If several entries are visited, the last one wins.
			userData.ForEachEntry<UserDataEntry>((UserDataEntry entry) => {
				userDataEntry = entry;
			});
			
			// Player data that parses without an entry yields the model's initial entry as placeholder.
			return userDataEntry ?? UserModel.InitialUserDataEntry;
		}

		void StartRequestProcess()
		{
			// The first caller raises StartRequest and guards touch; nested callers only add to
			// the count.
			requestCount++;
			if (requestCount == 1)
			{
				TouchGuardManager.Guard(touchGuardKey);
				StartRequest();
			}
		}
		
		void EndRequestProcess()
		{
			// EndRequest is raised before the guard is released, and only when the last request
			// finishes.
			requestCount--;
			if (requestCount == 0)
			{
				EndRequest();
				TouchGuardManager.Unguard(touchGuardKey);
			}
		}
	}
}
