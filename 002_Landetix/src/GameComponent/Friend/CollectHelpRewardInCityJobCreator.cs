/*
 * Splits help-reward handling in a city across two runs. One run fetches a page of help-reward
 * queues and stashes a map of queue ID to friend flag in HeapManager. The next run consumes that
 * map, adds the counts to UserModel, and saves dirty data while deleting those queues on the
 * server. Create chains SaveHelpReward before CollectHelpReward, so a stash left by an earlier run
 * is saved before a new page is fetched. Deleted IDs are kept in a HashSet shared through
 * HeapManager, so every instance skips IDs already handled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.TransactionObject;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Friend;
using Landetix.Model;
using Landetix.Dao;

namespace Landetix.GameComponent.Friend {
	/// <summary>
	/// CollectHelpRewardInCity
	/// 都市で戦うときにヘルプ報酬を受け取ったら、即時にサバサバのメッセージキューを消去したい場合に利用するジョブを生成する
	/// </summary>
    public class CollectHelpRewardInCityJobCreator {
	
		public const string CollectedHelpRewardKey = "CollectedHelpReward";
		public const string DeletedHelpRewardIDsKey = "DeletedHelpRewardIDs";
		private const int Ipp = 30;
		
		/// <summary>
		/// This is the same set object that is stored under DeletedHelpRewardIDsKey; the
		/// constructor creates and registers a set only when none exists yet.
		/// </summary>
		private HashSet<int> deletedHelpRewardIDs;
		
		public CollectHelpRewardInCityJobCreator() {
			deletedHelpRewardIDs = HeapManager.Get( DeletedHelpRewardIDsKey ) as HashSet<int>;
			
            if( deletedHelpRewardIDs == null ) {
                deletedHelpRewardIDs = new HashSet<int>();
                HeapManager.Add( DeletedHelpRewardIDsKey, deletedHelpRewardIDs );
            }
		}
		
		public IJob Create() {
			SerializeJob serializeJob = new SerializeJob( "CollectHelpRewardInCity" );
			serializeJob.AddJob( new Job( SaveHelpReward(), "SaveHelpReward" ), false );
			serializeJob.AddJob( new Job( CollectHelpReward(), "CollectHelpReward" ), false );
			return serializeJob;
		}
		
		/// <summary>
		/// 受け取り済みのヘルプ報酬ID、好感度状態のデータを元に、報酬の回数のセーブ
		/// サバサバのメッセージキュー削除することによるセーブを行う
		/// </summary>
		/// <returns></returns>
		private IEnumerator SaveHelpReward() {
			Dictionary<int, bool> messageQueueDict = HeapManager.Get( CollectedHelpRewardKey ) as Dictionary<int, bool>;
			if ( messageQueueDict == null ) {
				yield break;
			}
			
            // The stash is removed before counting, so it is consumed exactly once, even when
            // every ID in it turns out to be already deleted.
            HeapManager.Remove( CollectedHelpRewardKey );
			
			uint helpedFriend = 0;
			uint helpedNonFriend = 0;
			
			List<int> messageQueueIDsToDelete = new List<int>();
			foreach( KeyValuePair<int, bool> pair in messageQueueDict ) {
				int id = pair.Key;
				// HashSet.Add returns false for an ID already recorded. For example, a stash of
				// {5:true, 6:false, 7:true} with 6 already in the set deletes 5 and 7, adds 2 to
				// HelpedFriend and adds 0 to HelpedNonFriend.
				if ( !deletedHelpRewardIDs.Add( id ) ) {
					continue;
				}
				messageQueueIDsToDelete.Add( id );
				bool isFriend = pair.Value;
				if ( isFriend ) {
					helpedFriend++;
				} else {
					helpedNonFriend++;
				}
			}
			
			if ( messageQueueIDsToDelete.Count == 0 ) {
				yield break;
			}
			
			UserModel userModel = ModelFacade.Get<UserModel>();
			userModel.HelpedFriend += helpedFriend;
			userModel.HelpedNonFriend += helpedNonFriend;
			
			SakashoDeleteMessageQueuesAndSaveCallback successCallback = ( long createdAt, long updatedAt, uint dataStatus, uint messageQueueCount ) => {
				Debug.Log( string.Format( "SakashoDeleteMessageQueuesAndSaveCallback succeeded. createdAt:{0}, updatedAt:{1}, dataStatus:{2}, messageQueueCount:{3}", createdAt, updatedAt, dataStatus, messageQueueCount ) );
			};
			
			ITransactionRequest deleteMessageQueuesAndSaveDaosRequest = HeapManager.UpdateDirtyDaoAndDeleteMessageQueues( messageQueueIDsToDelete.ToArray(), successCallback );
			while ( !deleteMessageQueuesAndSaveDaosRequest.IsDone ) {
				yield return null;
			}
		}

		private IEnumerator CollectHelpReward() {
			// Skips fetching while a stash is still waiting to be saved, so a pending batch is not
			// overwritten.
			if ( HeapManager.Get( CollectedHelpRewardKey ) != null ) {
				yield break;
			}
			
			SakashoMessageCriteria criteria = new SakashoMessageCriteria();
			criteria.Label = (int)MessageQueueLabel.HelpReward;
			
			ITransactionRequest getMessageQueueRequest = TransactionManager.EnqueueAndExec( new SakashoGetMessageQueues( criteria, Ipp, GetMessageQueuesCallback ) );
			while ( !getMessageQueueRequest.IsDone ) {
				yield return null;
			}
		}


		/// <summary>
		/// メッセージキュー取得成功時の処理
		/// メッセージキューIDがkeyで、フレンドかどうかがvalueのペアを作り、一時保存する
		/// </summary>
		/// <param name="messageQueueDao"></param>
		private void GetMessageQueuesCallback( MessageQueueDao messageQueueDao ) {
			List<MessageQueueDaoEntry> messageQueueEntries = messageQueueDao.Entries<MessageQueueDaoEntry>();
			// An empty page stores nothing, so the next SaveHelpReward exits at once.
			if ( messageQueueEntries.Count == 0 ) {
				return;
			}
			
			Dictionary<int, bool> messageQueueDict = new Dictionary<int, bool>();
			foreach ( MessageQueueDaoEntry messageQueueEntry in messageQueueEntries ) {
				var messageBody = messageQueueEntry.Message;
				bool isFriend = false;
				// The entry is marked as a friend only when the message's "i" value reads exactly
				// "1".
				if ( messageBody != null && messageBody.Contains( "i" ) && messageBody["i"] != null && ( messageBody["i"].ToString() == "1" ) ) {
					isFriend = true;
				}
				
				messageQueueDict.Add( (int)messageQueueEntry.ID, isFriend );
			}
			
			// Checked again when the callback runs, so the first stash stored wins and this map is
			// dropped.
			if ( HeapManager.Get( CollectedHelpRewardKey ) != null ) {
				return;
			}
			HeapManager.Add( CollectedHelpRewardKey, messageQueueDict );
		}
    }
}
