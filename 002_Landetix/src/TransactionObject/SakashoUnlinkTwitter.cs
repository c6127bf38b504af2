using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Unties this player from its Twitter login; when the server refuses, the refusal is
	/// swallowed and onRefused gets the player the login stays linked with (0: none named).
	/// </summary>
	public class SakashoUnlinkTwitter : SakashoTransactionObject
	{
		private SakashoUnlinkTwitterCallback onUnlinked;
		private SakashoUnlinkTwitterSwallowCallback onRefused;
		private uint linkedPlayerID;

		public SakashoUnlinkTwitter(SakashoUnlinkTwitterCallback onUnlinked, SakashoUnlinkTwitterSwallowCallback onRefused)
		{
			this.onUnlinked = onUnlinked;
			this.onRefused = onRefused;
		}

		protected override void SendSakashoRequest()
		{
			SakashoTwitter.UnlinkTwitter(SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void SetSakashoError(SakashoError error)
		{
			base.SetSakashoError(error);
			linkedPlayerID = SakashoLinkWithFacebook.LinkedPlayerID(error);
		}

		protected override void OnSuccess()
		{
			if (onUnlinked != null)
			{
				onUnlinked();
			}
		}

		protected override void OnSwallow()
		{
			if (onRefused != null)
			{
				onRefused(linkedPlayerID);
			}
		}
	}
}
