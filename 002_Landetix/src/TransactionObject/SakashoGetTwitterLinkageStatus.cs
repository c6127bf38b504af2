using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets whether this player is linked with a Twitter login into the UserTwitterLinkageStatus of the
	/// heap, and hands it to the callback.
	/// </summary>
	public class SakashoGetTwitterLinkageStatus : SakashoTransactionObject
	{
		private SakashoGetTwitterLinkageStatusCallback callback;

		public SakashoGetTwitterLinkageStatus(SakashoGetTwitterLinkageStatusCallback callback)
		{
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoTwitter.GetLinkageStatus(SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			daoList.Add(new UserTwitterLinkageStatus(new ArrayList { ParseSakashoResponseCommon(json) }));
		}

		protected override void OnSuccess()
		{
			HeapManager.Add(daoList[0].DictionaryKey, daoList[0]);
			if (callback != null)
			{
				callback(((UserTwitterLinkageStatus)daoList[0]).Entries<UserTwitterLinkageStatusEntry>()[0].TwitterLinkage);
			}
		}
	}
}
