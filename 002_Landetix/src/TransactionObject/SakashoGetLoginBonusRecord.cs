/*
 * Fetches one login bonus by id and wraps the response's "login_bonus" object in a LoginBonusEntry
 * for the callback. The constructor only stores the arguments, SendSakashoRequest forwards all
 * four unchanged, and OnSuccess passes the entry that Deserialize built.
 */
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets one login bonus, with a page of its prizes when withPrizes, as a LoginBonusEntry.
	/// </summary>
	public class SakashoGetLoginBonusRecord : SakashoTransactionObject
	{
		private int loginBonusId;
		private bool withPrizes;
		private int page;
		private int ipp;
		private SakashoGetLoginBonusRecordCallback callback;
		private LoginBonusEntry loginBonus;

		public SakashoGetLoginBonusRecord(int loginBonusId, bool withPrizes, int page, int ipp, SakashoGetLoginBonusRecordCallback callback)
		{
			this.loginBonusId = loginBonusId;
			this.withPrizes = withPrizes;
			this.page = page;
			this.ipp = ipp;
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoLoginBonus.GetLoginBonusRecord(loginBonusId, withPrizes, page, ipp, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			// A value that is not an IDictionary makes this cast throw, and a null value reaches
			// LoginBonusEntry as null.
			loginBonus = new LoginBonusEntry((IDictionary)dict["login_bonus"]);
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback(loginBonus);
			}
		}
	}
}
