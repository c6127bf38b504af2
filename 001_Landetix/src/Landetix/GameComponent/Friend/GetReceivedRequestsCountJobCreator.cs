/*
 * Wraps a server request for the number of received friend requests in a job; the callback stores
 * that number in the heap under a fixed key, then runs the finish action.
 */
using System;
using System.Collections;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.TransactionObject;

namespace Landetix.GameComponent.Friend
{
	public class GetReceivedRequestsCountJobCreator
	{
		Action onFinish;

		public IJob Create(Action onFinish)
		{
			// The action is stored on the instance, so a later Create replaces the action that an
			// earlier job calls.
			this.onFinish = onFinish;
			return new TeldaRel.Job (GetReceivedRequestsCount (), "GetReceivedRequestsCount");
		}

		IEnumerator GetReceivedRequestsCount()
		{
			ITransactionRequest transactionReqeust = TransactionManager.EnqueueAndExec (
				new SakashoGetReceivedRequestsCount ( new SakashoGetReceivedRequestsCountCallback (GetReceivedRequestsCountCallback)) );
			while (!transactionReqeust.IsDone) {
				yield return null;
			}
		}

		void GetReceivedRequestsCountCallback(int count)
		{
			HeapManager.Remove ("ReceivedFriendRequestCount");
			HeapManager.Add ("ReceivedFriendRequestCount", count);
			if (onFinish != null)
				onFinish ();
		}

	}
}
