using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Links this player with a Facebook login. When the login is linked with another player, the
	/// refusal is swallowed and onAlreadyLinked gets that player's id.
	/// </summary>
	public class SakashoLinkWithFacebook : SakashoTransactionObject
	{
		private string accessToken;
		private bool force;
		private SakashoLinkWithFacebookCallback onLinked;
		private SakashoLinkWithFacebookSwallowCallback onAlreadyLinked;
		private uint linkedPlayerID;

		public SakashoLinkWithFacebook(string accessToken, bool force, SakashoLinkWithFacebookCallback onLinked, SakashoLinkWithFacebookSwallowCallback onAlreadyLinked)
		{
			this.accessToken = accessToken;
			this.force = force;
			this.onLinked = onLinked;
			this.onAlreadyLinked = onAlreadyLinked;
		}

		protected override void SendSakashoRequest()
		{
			SakashoFacebook.LinkWithFacebook(accessToken, force, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void SetSakashoError(SakashoError error)
		{
			base.SetSakashoError(error);
			linkedPlayerID = LinkedPlayerID(error);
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

		/// <summary> The other player a refused linkage names in its detail; 0 when none. </summary>
		internal static uint LinkedPlayerID(SakashoError error)
		{
			var detail = global::Sakasho.JSON.MiniJSON.jsonDecode(error.ErrorDetailJSON ?? string.Empty) as IDictionary;
			return detail != null && detail["player_id"] != null ? uint.Parse(detail["player_id"].ToString()) : 0;
		}
	}
}
