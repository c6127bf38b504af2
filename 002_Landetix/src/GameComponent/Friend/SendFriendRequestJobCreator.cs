/*
 * Sends a friend request only after checking that the user has room for it. Create chains three
 * steps in order: fetch the friend count, fetch the count of sent requests, then compare both
 * against the rank-based limit in UserModel and either call an error action or send the request.
 * The counts pass between steps through fields, so the order of the serial job must be kept.
 */
using System;
using System.Collections.Generic;
using Landetix;
using TeldaRel;
using Landetix.GameComponent.Friend;
using Landetix.Model;
using Landetix.TransactionObject;
using TeldaRel.Transaction;
using Landetix.Dao;
using Landetix.Dao.PlayerData;
using FriendEntry = Landetix.Dao.ImmutableDao.FriendDaoEntry;
namespace Landetix.GameComponent.Friend {
	/// <summary>
	/// SendFriendRequestJobCreator
	/// </summary>
    public class SendFriendRequestJobCreator {
        /// <summary>
        /// Filled by the count callbacks; stays 0 if a callback does not run.
        /// </summary>
        private int friendCount;
        private int sentRequestCount;
        private System.Action onErrorFriendListFull;
        private System.Action onErrorNotEnoughCapacity;
        
        public SendFriendRequestJobCreator() {
        }
        
		public IJob Create( uint playerID, SakashoSendFriendRequestCallback onSuccess, SakashoSendFriendRequestSwallowCallback onSwallow, Action onErrorFriendListFull, Action onErrorNotEnoughCapacity ) {
            SerializeJob serializeJob = new SerializeJob( "SendFriendRequestJob" );
            serializeJob.AddJob( new Job( GetFriendsCount(), "GetFriendsCount" ), false );
            serializeJob.AddJob( new Job( GetSentRequestsCount(), "GetSentRequestsCount" ), false );
            serializeJob.AddJob( new Job( TrySendRequest( playerID, onSuccess, onSwallow, onErrorFriendListFull, onErrorNotEnoughCapacity ), "TrySendRequest" ), false );

            return serializeJob;
		}

        private System.Collections.IEnumerator GetFriendsCount() {
            ITransactionRequest request = TransactionManager.EnqueueAndExec(
                new SakashoGetFriendsCount(
                    ( int count ) => {
                        friendCount = count;
                    }
                )
            );
            while ( !request.IsDone ) {
                yield return null;
            }
        }

        private System.Collections.IEnumerator GetSentRequestsCount() {
            ITransactionRequest request = TransactionManager.EnqueueAndExec(
                new SakashoGetSentRequestsCount(
                    ( int count ) => {
                        sentRequestCount = count;
                    }
                )
            );
            while ( !request.IsDone ) {
                yield return null;
            }
        }

        private System.Collections.IEnumerator TrySendRequest( uint playerID, SakashoSendFriendRequestCallback onSuccess, SakashoSendFriendRequestSwallowCallback onSwallow, Action onErrorFriendListFull, Action onErrorNotEnoughCapacity ) {
            int friendsLimitBasedOnRank = ModelFacade.Get<UserModel>().CurrentFriendsLimit;
            // For example, with a limit of 30: 30 friends calls onErrorFriendListFull; 25 friends
            // and 5 sent requests calls onErrorNotEnoughCapacity; 25 friends and 4 sent requests
            // sends the request.
            if ( friendCount >= friendsLimitBasedOnRank ) {
                onErrorFriendListFull();
                yield break;
            } else if ( friendCount + sentRequestCount >= friendsLimitBasedOnRank ) {
                onErrorNotEnoughCapacity();
                yield break;
            }
            
            // onSuccess and onSwallow are passed straight into the server request, so the caller
            // receives the result through them.
            ITransactionRequest request = TransactionManager.EnqueueAndExec(
                new SakashoSendFriendRequest( ( int )playerID, onSuccess, onSwallow )
            );
            while ( !request.IsDone ) {
                yield return null;
            }
        }
    }
}
