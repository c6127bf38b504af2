using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets up to ipp of the messages sent to this player (of criteria's label, when it has one),
	/// as a MessageQueueDao.
	/// </summary>
	public class SakashoGetMessageQueues : SakashoTransactionObject
	{
		private SakashoMessageCriteria criteria;
		private int ipp;
		private SakashoGetMessageQueuesCallback callback;

		public SakashoGetMessageQueues(SakashoMessageCriteria criteria, int ipp, SakashoGetMessageQueuesCallback callback)
		{
			this.criteria = criteria;
			this.ipp = ipp;
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoMessageQueue.GetMessageQueues(criteria, ipp, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			daoList.Add(new MessageQueueDao((IList)dict["messages"]));
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback((MessageQueueDao)daoList[0]);
			}
		}
	}
}
