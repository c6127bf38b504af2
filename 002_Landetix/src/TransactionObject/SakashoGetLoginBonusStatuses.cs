/*
 * Fetches the status for each given login bonus id and wraps the response's "statuses" list in one
 * UserLoginBonusStatus. Deserialize appends that object to the inherited daoList, and OnSuccess
 * casts daoList[0] back, which is this entry only when the list was empty before.
 */
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets how far the player is in each of the login bonuses, as the UserLoginBonusStatus of
	/// DaoArray.
	/// </summary>
	public class SakashoGetLoginBonusStatuses : SakashoTransactionObject
	{
		private int[] loginBonusIds;
		private SakashoGetLoginBonusStatusesCallback callback;

		public SakashoGetLoginBonusStatuses(int[] loginBonusIds, SakashoGetLoginBonusStatusesCallback callback)
		{
			this.loginBonusIds = loginBonusIds;
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoLoginBonus.GetLoginBonusStatuses(loginBonusIds, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			// The whole list goes into a single Dao, not one Dao for each status.
			daoList.Add(new UserLoginBonusStatus((IList)dict["statuses"]));
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback((UserLoginBonusStatus)daoList[0]);
			}
		}
	}
}
