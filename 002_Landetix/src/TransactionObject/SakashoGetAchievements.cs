/*
 * A transaction that requests the player's achievements through SakashoAchievement. Deserialize
 * wraps the response's achievement list in a UserAchievementPrizeDao. OnSuccess stores that DAO in
 * the heap under its DictionaryKey and then passes it to the callback.
 */
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets the player's achievements into the UserAchievementPrizeDao of the heap.
	/// </summary>
	public class SakashoGetAchievements : SakashoTransactionObject
	{
		private SakashoGetAchievementsCallback callback;

		public SakashoGetAchievements(SakashoGetAchievementsCallback callback)
		{
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoAchievement.GetAchievements(SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			// The list comes from the response's "achievements" key.
			daoList.Add(new UserAchievementPrizeDao((IList)dict["achievements"]));
		}

		protected override void OnSuccess()
		{
			// The DAO is stored in the heap before the callback runs, and it is stored even when
			// callback is null.
			HeapManager.Add(daoList[0].DictionaryKey, daoList[0]);
			if (callback != null)
			{
				callback((UserAchievementPrizeDao)daoList[0]);
			}
		}
	}
}
