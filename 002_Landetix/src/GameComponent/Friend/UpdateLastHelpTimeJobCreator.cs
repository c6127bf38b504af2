/*
 * Produces a job that stamps the current time in seconds as LastHelpTime on the UserEachFriendData
 * row of the helper character's owner. This is the same store that RetrieveFriends keeps in step.
 */
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using System;
using System.Collections;

namespace Landetix.GameComponent.Friend
{
	public class UpdateLastHelpTimeJobCreator
	{
		public IJob Create(Model.Friend.FriendCharacterModel friendCharacterModel)
		{
			return new Job(this.UpdateHelperLastHelpTime(friendCharacterModel), "UpdateLastHelpTime");
		}

		private IEnumerator UpdateHelperLastHelpTime(Model.Friend.FriendCharacterModel friendCharacterModel)
		{
			// The check runs only when the job first advances the iterator, so a null model throws
			// then, not in Create.
			if (friendCharacterModel == null)
			{
				throw new Exception(string.Format("friendCharacterModel is null.", new object[0]));
			}
			uint ownerPlayerID = friendCharacterModel.OwnerPlayerID;
			UserEachFriendData eachFriendDataDao = TeldaRel.Transaction.Dao.GetInstance<UserEachFriendData>();
			UserEachFriendDataEntry userEachFriendDataEntry = eachFriendDataDao.GetFirstMatchedEntry<UserEachFriendDataEntry>((UserEachFriendDataEntry entry) => entry.PlayerID == ownerPlayerID);
			// A missing row is logged and then created, so the time can still be recorded.
			if (userEachFriendDataEntry == null)
			{
				global::Debug.LogError("Could not find eachFriendData. OwnerPlayerID:" + ownerPlayerID);
				userEachFriendDataEntry = new UserEachFriendDataEntry(ownerPlayerID);
				eachFriendDataDao.InsertEntry(userEachFriendDataEntry);
			}
			userEachFriendDataEntry.LastHelpTime = DateUtil.UnixTime() / 1000L;
			yield break;
		}
	}
}
