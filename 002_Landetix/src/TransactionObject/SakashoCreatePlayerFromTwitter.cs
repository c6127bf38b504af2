using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary> Logs this device in as the player linked with the device's Twitter login. </summary>
	public class SakashoCreatePlayerFromTwitter : SakashoTransactionObject
	{
		private SakashoCreatePlayerFromTwitterCallback callback;

		public SakashoCreatePlayerFromTwitter(SakashoCreatePlayerFromTwitterCallback callback)
		{
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoTwitter.CreatePlayerFromTwitter(SakashoSuccessCallback, SakashoErrorCallback);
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
