/*
 * Static coroutines that pull the player's unreceived inventory from the server page by page and
 * merge every page into one UserPresentBox kept in HeapManager. A further coroutine reads the
 * newest information creation time. The paged SyncMailbox runs the single-page overload as a
 * JobManager job over and over. It follows the next page number that each response supplies and
 * stops on the first failure. All requests go through TransactionManager and are polled once per
 * frame, with an optional time limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;
using Landetix.Dao.ImmutableDao;
using Landetix.GameComponent.Login;
using Landetix.TransactionObject;
using UnityEngine;

namespace Landetix.GameComponent.Message {
	public class MessageTransaction {
		private const float InventoryTransactionTimeout = 3.0f;
		
		/// <summary>
		/// Time limit, in seconds, for one inventory page wait, applied only when quietTimeout is
		/// true.
		/// </summary>
		private const float MessageTransactionTimeout = 3.0f;
		
		private const float InformationTransactionTimeout = 3.0f;
		
		private const string TempUserPresentBoxKey = "TempUserPresentBox";
		
		public static IEnumerator SyncMailbox(bool quietTimeout = false, SyncMailboxCallback callback = null) {
		
			bool batchSuccess = true;
			
			// Starts at page 1. Each response overwrites this with nextPage, and the loop ends
			// once that number is 0 or less.
			var inventoryPageToRetrieve = 1;
			while (inventoryPageToRetrieve > 0)
			{
				yield return JobManager.Run(new Job(SyncMailbox(inventoryPageToRetrieve, 30, quietTimeout,
																new SakashoGetInventoriesCallback((userPresentBox, previousPage, currentPage, nextPage) => inventoryPageToRetrieve = nextPage),
																(success) => batchSuccess = success), "SyncMailbox"));
				// The first failing page ends the loop, and the callback then gets false.
				if (!batchSuccess)
				{
					break;
				}
			}
			
			if (callback != null)
			{
				callback(batchSuccess);
			}
		}
				
		public static IEnumerator SyncMailbox(int page, int ipp, bool quietTimeout = false, SakashoGetInventoriesCallback sakashoCallback = null, SyncMailboxCallback callback = null){
			var elapsedTime = 0.0f;
			// An oversized ipp is only logged and then capped, so 50 becomes 30.
			if (30 < ipp){
				Debug.LogError("ipp is too big");
			}
			var retrieveIpp = System.Math.Min (30, ipp);
			
			// Merging is attached to whatever callback the caller passed, so every page received
			// is copied into the stored present box.
			sakashoCallback += ((userPresentBox, previousPage, currentPage, nextPage) => 
				CopyPresentsToMailbox(userPresentBox));
			
			
			IWaitObject inventoryWaitObject = RetrieveInventory(page, retrieveIpp, true, -1, sakashoCallback);
			
			while (!inventoryWaitObject.IsDone)
			{
				yield return null;
				
				elapsedTime += Time.deltaTime;
				// Without quietTimeout the loop waits until the request is done. After a timeout
				// break the request may still be pending, and its current IsSuccess is reported.
				if (quietTimeout && elapsedTime > MessageTransactionTimeout)
				{
					break;
				}
			}
			
			if (!inventoryWaitObject.IsSuccess && inventoryWaitObject.ErrorObj != null)
			{
				Debug.LogWarning(inventoryWaitObject.ErrorObj.ErrorCode + " : " + inventoryWaitObject.ErrorObj.ErrorMessage);
			}
			
			if (callback != null)
			{
				callback(inventoryWaitObject.IsSuccess);
			}
			
		}
		
		public static IEnumerator GetNewestInformationTime(SyncInformationTimeCallback callback = null)
		{
			var elapsedTime = 0.0f;
			// Only page 1 is requested, with the maximum page size.
			IWaitObject informationWaitObject = TransactionManager.EnqueueAndExec(new SakashoGetInformation(1, SakashoGetInformation.MaxIpp,
	                                                                            new SakashoGetInformationCallback((jsonInformationList, previousPage, currentPage, nextPage) => {
					long maxCreatedDate = 0;
					
					if (jsonInformationList != null)
					{
						foreach(var informationObj in jsonInformationList)
						{
							var jsonInformation = (IDictionary) informationObj;
							// Entries without created_at are skipped, and a max of 0 is reported
							// when none have it; long.Parse throws on a value that is not numeric.
							if (jsonInformation.Contains("created_at"))
							{
								var createdDate = long.Parse(jsonInformation["created_at"].ToString());
								
								if (createdDate > maxCreatedDate) {
									maxCreatedDate = createdDate;
								}
							}
						}
					}
					
					if (callback != null)
					{
						callback(maxCreatedDate);
					}
			})));
			
			// This wait always has the 3-second limit. The callback runs only from the response
			// handler, so it does not run if no response arrives.
			while (!informationWaitObject.IsDone && elapsedTime < InformationTransactionTimeout)
			{
				yield return null;
				elapsedTime += Time.deltaTime;
			}
			
			if (!informationWaitObject.IsSuccess && informationWaitObject.ErrorObj != null)
			{
				Debug.LogWarning(informationWaitObject.ErrorObj.ErrorCode + " : " + informationWaitObject.ErrorObj.ErrorMessage);
			}
		}
		
		
		private static IWaitObject RetrieveInventory(int page = 1, int ipp = 10, bool onlyUnreceived = true, int type = -1, SakashoGetInventoriesCallback callback = null) {
			return TransactionManager.EnqueueAndExec(new SakashoGetInventories(page, ipp, onlyUnreceived, type, callback));
		}

		private static void CopyPresentsToMailbox(UserPresentBox userPresentBox) {
			// The present box is stored under the type's full name as its key.
			var storedPresentBox = (UserPresentBox) HeapManager.Get(typeof(UserPresentBox).ToString());
			if (storedPresentBox == null) {
				// The first page's object itself is stored, and later pages are merged into it.
				HeapManager.Add(typeof(UserPresentBox).ToString(), userPresentBox);
			} else {
				storedPresentBox.Merge(userPresentBox.ToList());
			}
		}
	}
}
