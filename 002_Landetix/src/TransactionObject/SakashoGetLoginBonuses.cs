/*
 * Passes page and ipp to the service as given and wraps the response's "login_bonuses" list in a
 * LoginBonusDao. Deserialize appends it to daoList, and OnSuccess casts daoList[0], the first
 * entry of that list, back for the callback.
 */
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets one page of the login bonuses open now, as the LoginBonusDao of DaoArray.
	/// </summary>
	public class SakashoGetLoginBonuses : SakashoTransactionObject
	{
		private int page;
		private int ipp;
		private SakashoGetLoginBonusesCallback callback;

		public SakashoGetLoginBonuses(int page, int ipp, SakashoGetLoginBonusesCallback callback)
		{
			this.page = page;
			this.ipp = ipp;
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoLoginBonus.GetLoginBonuses(page, ipp, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			daoList.Add(new LoginBonusDao((IList)dict["login_bonuses"]));
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback((LoginBonusDao)daoList[0]);
			}
		}
	}
}
