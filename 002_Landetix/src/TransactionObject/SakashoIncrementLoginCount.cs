using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Counts today's login in each of the login bonuses; the prizes of the day reached go to the
	/// player's present box on the server. DaoArray holds the new UserLoginBonusStatus.
	/// </summary>
	public class SakashoIncrementLoginCount : SakashoTransactionObject
	{
		private int[] loginBonusIds;

		public SakashoIncrementLoginCount(int[] loginBonusIds)
		{
			this.loginBonusIds = loginBonusIds;
		}

		protected override void SendSakashoRequest()
		{
			SakashoLoginBonus.IncrementLoginCount(loginBonusIds, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			daoList.Add(new UserLoginBonusStatus((IList)dict["statuses"]));
		}
	}
}
