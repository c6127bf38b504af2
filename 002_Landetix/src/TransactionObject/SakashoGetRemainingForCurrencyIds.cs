/*
 * Loads the virtual currency balances for the given currency ids. On the first load it builds a
 * UserVirtualCurrency from the balances list and stores it in the heap. It then decreases the gem
 * inventory by any gems CityModel still counts as unpurchased for completing construction. When a
 * UserVirtualCurrency is already held, SakashoPurchaseUtility.DeserializeBalances takes the
 * response instead and nothing else here runs.
 */
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao;
using Landetix.Dao.MutableDao;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.Model.Inventory;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// `仮想通貨残高の取得` のトランザクションオブジェクト
	/// 
	/// サカショから取得した情報とアプリケーションで使われれる情報を繋ぐ
	/// </summary>
	public class SakashoGetRemainingForCurrencyIds : SakashoTransactionObject
	{
		private int[] ids;

		public SakashoGetRemainingForCurrencyIds(int[] ids)
		{
			this.ids = ids;
		}

		protected override void SendSakashoRequest()
		{
			SakashoPayment.GetRemainingForCurrencyIds(ids, SakashoSuccessCallback, SakashoErrorCallback);
		}
		
		protected override void SetSakashoError(SakashoError error)
		{
			ErrorObj = new TransactionError(SakashoApiCode.GET_REMAINING_CURRENCY_ERROR, error);
		}
		
		protected override void Deserialize(string json)
		{
			if (TeldaRel.Transaction.Dao.GetInstance<UserVirtualCurrency>() != null)
			{
				//ジェムが巻き戻ってしまうのを対応
				SakashoPurchaseUtility.DeserializeBalances(json);
				return;
			}
			
			IDictionary dict = ParseSakashoResponseCommon(json);
			IList items = dict["balances"] as IList;
			
			UserVirtualCurrency userVirtualCurrency = new UserVirtualCurrency(items);
			HeapManager.Add(userVirtualCurrency.DictionaryKey, userVirtualCurrency);

			CityModel cityModel = ModelFacade.Get<CityModel>();
			//建設中の建物があれば減らしてやる
			uint gemForCompleteConstruction = cityModel.GetUnpurchasedGemForCompleteConstruction();
			// Runs only on the first load; for example, 50 such gems are decreased from the gem
			// inventory once, and a 0 result skips the decrease.
			if(gemForCompleteConstruction > 0)
			{
				InventoryItemGem gem = InventoryModel.Gem();
				gem.Decrease(gemForCompleteConstruction);
			}
		}
	}
}
