using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Sends a message to the message queues of the players; with serverDeleteFlag the server
	/// deletes it once it has been read.
	/// </summary>
	public class SakashoSendMessageQueues : SakashoTransactionObject
	{
		private int[] playerIds;
		private string message;
		private int label;
		private string expiredAt;
		private bool serverDeleteFlag;
		private SakashoSendMessageQueuesCallback callback;

		public SakashoSendMessageQueues(int[] playerIds, string message, int label, string expiredAt, bool serverDeleteFlag, SakashoSendMessageQueuesCallback callback)
		{
			this.playerIds = playerIds;
			this.message = message;
			this.label = label;
			this.expiredAt = expiredAt;
			this.serverDeleteFlag = serverDeleteFlag;
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoMessageQueue.SendMessageQueues(playerIds, message, label, expiredAt, serverDeleteFlag, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback();
			}
		}
	}
}
