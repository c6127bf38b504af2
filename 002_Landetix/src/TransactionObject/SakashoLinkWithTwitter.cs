using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Links this player with the device's Twitter login. When the login is linked with another
	/// player, the refusal is swallowed and onAlreadyLinked gets that player's id.
	/// </summary>
	public class SakashoLinkWithTwitter : SakashoTransactionObject
	{
		private bool force;
		private SakashoLinkWithTwitterCallback onLinked;
		private SakashoLinkWithTwitterSwallowCallback onAlreadyLinked;
		private uint linkedPlayerID;

		public SakashoLinkWithTwitter(bool force, SakashoLinkWithTwitterCallback onLinked, SakashoLinkWithTwitterSwallowCallback onAlreadyLinked)
		{
			this.force = force;
			this.onLinked = onLinked;
			this.onAlreadyLinked = onAlreadyLinked;
		}

		protected override void SendSakashoRequest()
		{
			SakashoTwitter.LinkWithTwitter(force, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void SetSakashoError(SakashoError error)
		{
			base.SetSakashoError(error);
			linkedPlayerID = SakashoLinkWithFacebook.LinkedPlayerID(error);
		}

		protected override void OnSuccess()
		{
			if (onLinked != null)
			{
				onLinked();
			}
		}

		protected override void OnSwallow()
		{
			if (linkedPlayerID != 0 && onAlreadyLinked != null)
			{
				onAlreadyLinked(linkedPlayerID);
			}
		}
	}
}
