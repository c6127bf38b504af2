using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets whether this player is linked with a Facebook login into the UserFacebookLinkageStatus of the
	/// heap, and hands it to the callback.
	/// </summary>
	public class SakashoGetFacebookLinkageStatus : SakashoTransactionObject
	{
		private SakashoGetFacebookLinkageStatusCallback callback;

		public SakashoGetFacebookLinkageStatus(SakashoGetFacebookLinkageStatusCallback callback)
		{
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoFacebook.GetLinkageStatus(SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			daoList.Add(new UserFacebookLinkageStatus(new ArrayList { ParseSakashoResponseCommon(json) }));
		}

		protected override void OnSuccess()
		{
			HeapManager.Add(daoList[0].DictionaryKey, daoList[0]);
			if (callback != null)
			{
				callback(((UserFacebookLinkageStatus)daoList[0]).Entries<UserFacebookLinkageStatusEntry>()[0].FacebookLinkage);
			}
		}
	}
}
