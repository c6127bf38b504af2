/*
 * Reads three fields from the response and hands them to the callback in one call. Deserialize
 * fills inviteCode, usedCount and maxInviteCount, and OnSuccess passes exactly those fields, so
 * they stay null and 0 until a response has been read.
 */
using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets this player's invite code, how many players have used it and how many may.
	/// </summary>
	public class SakashoGetInviteCode : SakashoTransactionObject
	{
		private SakashoGetInviteCodeCallback callback;
		private string inviteCode;
		private int usedCount;
		private int maxInviteCount;

		public SakashoGetInviteCode(SakashoGetInviteCodeCallback callback)
		{
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoInviteCode.GetInviteCode(SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			// The code is read under "inviteCode" and the counts under snake-case keys, and each
			// key must match the response exactly as spelled.
			inviteCode = dict["inviteCode"].ToString();
			usedCount = int.Parse(dict["used_count"].ToString());
			maxInviteCount = int.Parse(dict["max_invite_count"].ToString());
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback(inviteCode, usedCount, maxInviteCount);
			}
		}
	}
}
