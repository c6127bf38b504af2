using System;
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets the player's present box entries of the given ids as a UserPresentBox. A refusal is
	/// swallowed and onSwallow called with the error's id.
	/// </summary>
	public class SakashoGetInventoryRecords : SakashoTransactionObject
	{
		private int[] ids;
		private SakashoGetInventoryRecordsCallback callback;
		private Action<SakashoErrorId> onSwallow;

		public SakashoGetInventoryRecords(int[] ids, SakashoGetInventoryRecordsCallback callback, Action<SakashoErrorId> onSwallow)
		{
			this.ids = ids;
			this.callback = callback;
			this.onSwallow = onSwallow;
		}

		protected override void SendSakashoRequest()
		{
			SakashoInventory.GetInventoryRecords(ids, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			daoList.Add(new UserPresentBox((IList)dict["inventories"]));
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback((UserPresentBox)daoList[0]);
			}
		}

		protected override void OnSwallow()
		{
			if (onSwallow != null)
			{
				onSwallow(ErrorObj.ErrorId);
			}
		}
	}
}
