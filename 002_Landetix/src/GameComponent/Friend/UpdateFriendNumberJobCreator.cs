/*
 * Refreshes UserModel.FriendNumber from the friend count reported by the server.
 */
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Friend;
using Landetix.Model;
using Landetix.TransactionObject;
using FriendEntry = Landetix.Dao.ImmutableDao.FriendDaoEntry;
namespace Landetix.GameComponent.Friend
{
	/// <summary>
	/// UpdateFriendNumberJobCreator
	/// </summary>
    public class UpdateFriendNumberJobCreator
    {
        public UpdateFriendNumberJobCreator()
        {
        }
        
		public IJob Create()
        {
            return new Job( UpdateFriendNumber(), "UpdateFriendNumber" );
        }
        
        private System.Collections.IEnumerator UpdateFriendNumber() {
            UserModel userModel = ModelFacade.Get<UserModel>();
            // The request is enqueued but not awaited, so the job finishes at once and
            // FriendNumber changes later, whenever the callback runs. Code that runs after this
            // job may still read the old value.
            TransactionManager.EnqueueAndExec(
                new SakashoGetFriendsCount(
                    ( int count ) => {
                        // The count is written only when it differs from the current value.
                        if ( userModel.FriendNumber != count ) {
                            userModel.FriendNumber = ( uint )count;
                        }
                    }
                )
            );
            yield break;
        }
    }
}
