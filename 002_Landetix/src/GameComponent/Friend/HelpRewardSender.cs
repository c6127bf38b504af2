using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.TransactionObject;

namespace Landetix.GameComponent.Friend
{
	/// <summary>
	/// Sends the help reward to the owner of a borrowed helper, as a message on the help reward
	/// queue. The body's "i" is "1" when the owner is a friend, the form CollectAndSaveHelpRewardJobCreator counts.
	/// </summary>
	public class HelpRewardSender
	{
		public ITransactionRequest SendHelpReward(uint ownerPlayerID, bool isOwnerFriend, SakashoSendMessageQueuesCallback callback = null)
		{
			return TransactionManager.EnqueueAndExec(new SakashoSendMessageQueues(new int[] { (int)ownerPlayerID }, Message(isOwnerFriend), (int)MessageQueueLabel.HelpReward, null, false, callback));
		}

		public ITransactionRequest UpdateDirtyDaoAndSendHelpReward(uint ownerPlayerID, bool isOwnerFriend, SakashoSendMessageQueuesAndSaveCallback callback)
		{
			return HeapManager.UpdateDirtyDaoAndSendMessageQueues(new int[] { (int)ownerPlayerID }, Message(isOwnerFriend), (int)MessageQueueLabel.HelpReward, null, false, callback);
		}

		private static string Message(bool isOwnerFriend)
		{
			var js = new Dictionary<string, object>();
			js["i"] = isOwnerFriend ? "1" : "0";
			return MiniJSON.Json.Serialize(js);
		}
	}
}
