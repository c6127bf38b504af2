/*
 * Backs a dialog that loads an existing player from a linked Twitter account. SetPlayerInfo shows
 * the player's name and rank. Load runs one create-player transaction in a coroutine, with a
 * request counter around it that controls the touch guard and the StartRequest and EndRequest
 * callbacks. LoadCompleted fires from the transaction's success callback, which comes before the
 * coroutine sees IsDone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Localize;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.TransactionObject;
using UnityEngine;

namespace Landetix.GameComponent.AccountLinkage
{
	public class TwitterPlayerLoader : GameBehaviour
	{
		private const string TouchGuardKey = "TwitterPlayerLoader.touchGuardKey";

		[SerializeField]
		UILabel loadPlayerInfoLabel;
		/// <summary>
		/// Only the 0 to 1 and 1 to 0 transitions guard or unguard, so overlapping loads raise
		/// StartRequest and EndRequest once.
		/// </summary>
		uint requestCount = 0;

		/// <summary>
		/// The public delegate fields start as no-ops, so invoking them never hits null, and
		/// subscribers append with +=.
		/// </summary>
		public Action LoadCanceled = () => { };
		public Action LoadCompleted = () => { };
		public Action StartRequest = () => { };
		public Action EndRequest = () => { };

		public void SetPlayerInfo(UserDataEntry userDataEntry)
		{
			// Fills the label from a localized format with the player's name and rank.
			loadPlayerInfoLabel.text = Text.Get("facebook.player_information",
				userDataEntry.Name, userDataEntry.Rank);
		}

		public void Load()
		{
			StartCoroutine(CreatePlayerEnumerator());
		}
		
		public void OnCancel()
		{
			LoadCanceled();
		}

		IEnumerator CreatePlayerEnumerator() {
			StartRequestProcess();

			var request = TransactionManager.EnqueueAndExec(
				new SakashoCreatePlayerFromTwitter(() => {
					LoadCompleted();
				}));

			// Polls once per frame until the transaction reports done, then balances the counter.
			while (!request.IsDone) {
				yield return null;
			}

			EndRequestProcess();
		}

		// Use this for initialization
		void Start () {
			LoadCanceled += () => {
				Debug.Log("LoadCanceled");
			};

			LoadCompleted += () => {
				Debug.Log("LoadCompleted");
			};
		}
		
		// Update is called once per frame
		void Update () {
		}

		void StartRequestProcess()
		{
			requestCount++;
			if (requestCount == 1)
			{
				TouchGuardManager.Guard(TouchGuardKey);
				StartRequest();
			}
		}
		
		void EndRequestProcess()
		{
			// EndRequest is raised before the guard is released.
			requestCount--;
			if (requestCount == 0)
			{
				EndRequest();
				TouchGuardManager.Unguard(TouchGuardKey);
			}
		}
	}
}
