using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets one page of the player's present box (only the entries not received yet when
	/// onlyUnreceived, only those of itemType), as a UserPresentBox with the page numbers.
	/// </summary>
	public class SakashoGetInventories : SakashoTransactionObject
	{
		private int page;
		private int ipp;
		private bool onlyUnreceived;
		private int itemType;
		private SakashoGetInventoriesCallback callback;

		public SakashoGetInventories(int page, int ipp, bool onlyUnreceived, int itemType, SakashoGetInventoriesCallback callback)
		{
			this.page = page;
			this.ipp = ipp;
			this.onlyUnreceived = onlyUnreceived;
			this.itemType = itemType;
			this.callback = callback;
		}

		public int PreviousPage { get; private set; }

		public int CurrentPage { get; private set; }

		/// <summary> The page after this one; 0 when this is the last. </summary>
		public int NextPage { get; private set; }

		protected override void SendSakashoRequest()
		{
			SakashoInventory.GetInventories(page, ipp, onlyUnreceived, itemType, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			daoList.Add(new UserPresentBox((IList)dict["inventories"]));
			PreviousPage = int.Parse(dict["previous_page"].ToString());
			CurrentPage = int.Parse(dict["current_page"].ToString());
			NextPage = int.Parse(dict["next_page"].ToString());
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback((UserPresentBox)daoList[0], PreviousPage, CurrentPage, NextPage);
			}
		}
	}
}
