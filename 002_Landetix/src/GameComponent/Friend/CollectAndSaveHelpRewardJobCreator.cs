/*
 * Collects help-reward message queues from the server one page at a time and adds each entry to
 * the user's friend or non-friend help count. It then saves dirty data and deletes the collected
 * queues in a single request. The paging coroutine and the two callbacks share state through
 * fields: the fetch callback fills messageQueueIDs, the delete step reads it, and the delete
 * success callback writes remainingMessageQueueCount, which decides whether another page is
 * fetched. Each page's fetch must finish before its delete job runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao;
using Landetix.Dao.ImmutableDao;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.GameComponent.Friend;
using Landetix.Model;
using Landetix.TransactionObject;
using Landetix.Dao.PlayerData;

namespace Landetix.GameComponent.Friend {
	/// <summary>
	/// CollectAndSaveHelpRewardJobCreator
	/// ヘルプ報酬をページ単位で受け取って回数をセーブし、サバサバのメッセージキューを削除するジョブを生成する
	/// </summary>
    public class CollectAndSaveHelpRewardJobCreator {

		/// <summary>
		/// Number of entries requested per page.
		/// </summary>
		const int Ipp = 30;

		/// <summary>
		/// IDs from the most recent page; each fetch callback replaces the list rather than adding
		/// to it.
		/// </summary>
		List<int> messageQueueIDs;
		uint remainingMessageQueueCount;
		private UserModel userModel;
		
		public CollectAndSaveHelpRewardJobCreator() {
			messageQueueIDs = new List<int>();
			userModel = ModelFacade.Get<UserModel>();
		}

		public IJob Create( int maxPages = 5 ) {
			return new Job( CollectAndSaveHelpReward( maxPages ), "CollectAndSaveHelpReward" );
		}

		private IEnumerator CollectAndSaveHelpReward( int maxPage ) {
			SakashoMessageCriteria criteria = new SakashoMessageCriteria();
			criteria.Label = (int)MessageQueueLabel.HelpReward;
			
			int pageCount = 0;
			while ( pageCount < maxPage ) {
				// Reset to 0 before each page. If the delete step is skipped or its success
				// callback never runs, the count stays 0 and the loop ends.
				remainingMessageQueueCount = 0;
				IWaitObject messageQueueGetTransaction = TransactionManager.EnqueueAndExec( new SakashoGetMessageQueues( criteria, Ipp, GetMessageQueuesCallback ) );
				while ( !messageQueueGetTransaction.IsDone ) {
					yield return null;
				}

				IJob deleteMessageQueuesJob = new Job( UpdateDirtyDaoAndDeleteMessageQueues(), "UpdateDirtyDaoAndDeleteMessageQueues" );
				JobManager.Run( deleteMessageQueuesJob );
				while ( !deleteMessageQueuesJob.IsDone ) {
					yield return null;
				}
				
				// For example, with maxPage 5 and a nonzero count reported after every delete, at
				// most five pages of 30 are processed; a count of 0 stops the loop sooner.
				if ( remainingMessageQueueCount == 0 ) {
					yield break;
				}
				pageCount++;
			}
		}

		
		private void GetMessageQueuesCallback( MessageQueueDao messageQueueDao ) {
			List<MessageQueueDaoEntry> messageQueueEntries = messageQueueDao.Entries<MessageQueueDaoEntry>();
			
			// 受け取った報酬の数を数えてセーブ
			messageQueueIDs = new List<int>();
			foreach ( MessageQueueDaoEntry messageQueueEntry in messageQueueEntries ) {
				// 取得したIDを記録しておく
				messageQueueIDs.Add( (int)messageQueueEntry.ID );

				var messageBody = messageQueueEntry.Message;
				bool isFriend = false;
				// An entry counts as a friend's help only when its message has key "i" whose
				// string form is exactly "1"; a missing body, a missing key or any other value
				// counts as non-friend.
				if ( messageBody != null && messageBody.Contains( "i" ) && messageBody["i"] != null && ( messageBody["i"].ToString() == "1" ) ) {
					isFriend = true;
				}
				
				if ( isFriend ) {
					userModel.HelpedFriend++;
				} else {
					userModel.HelpedNonFriend++;
				}
			}
		}


		/// <summary>
		/// ダーティデータを更新し、メッセージキューを削除する
		/// </summary>
		/// <returns></returns>
		private IEnumerator UpdateDirtyDaoAndDeleteMessageQueues() {
			// An empty page sends nothing, and remainingMessageQueueCount stays 0, so the paging
			// loop stops.
			if ( messageQueueIDs.Count == 0 ) {
				yield break;
			}
			
			SakashoDeleteMessageQueuesAndSaveCallback successCallback = ( long createdAt, long updatedAt, uint dataStatus, uint messageQueueCount ) => {
				this.remainingMessageQueueCount = messageQueueCount;
			};
			
			ITransactionRequest createHelpCharacterListRequest = HeapManager.UpdateDirtyDaoAndDeleteMessageQueues( messageQueueIDs.ToArray(), successCallback );
			while ( !createHelpCharacterListRequest.IsDone ) {
				yield return null;
			}
		}
    }
}
