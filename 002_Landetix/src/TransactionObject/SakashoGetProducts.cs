using System;
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets one Page of the products sold for Currency (of Label, when set) into the
	/// ShopProductsDao of the heap, beside those fetched before; OnDeserializeCallBack gets the
	/// number of the next page (0: this was the last).
	/// </summary>
	public class SakashoGetProducts : SakashoTransactionObject
	{
		/// <summary> The most products one page holds. </summary>
		private const int Ipp = 100;

		public SakashoGetProducts()
		{
			Page = 1;
		}

		public int? Currency { get; set; }

		public int? Label { get; set; }

		public int Page { get; set; }

		public Action<int> OnDeserializeCallBack { get; set; }

		protected override void SendSakashoRequest()
		{
			SakashoProductCriteria criteria = Currency.HasValue ? new SakashoProductCriteria(Currency.Value) { Label = Label } : null;
			SakashoPayment.GetProducts(criteria, Page, Ipp, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			daoList.Add(new ShopProductsDao((IList)dict["products"]));
			if (OnDeserializeCallBack != null)
			{
				OnDeserializeCallBack(int.Parse(dict["next_page"].ToString()));
			}
		}

		protected override void SetSakashoError(SakashoError error)
		{
			ErrorObj = new TransactionError(SakashoApiCode.SHOP_PRODUCTS_GET, error);
		}

		protected override void OnSuccess()
		{
			var held = HeapManager.Get(typeof(ShopProductsDao).ToString()) as ShopProductsDao;
			if (held != null)
			{
				held.AddEntries(daoList[0].Entries<DaoEntry>());
			}
			else
			{
				HeapManager.Add(daoList[0].DictionaryKey, daoList[0]);
			}
		}
	}
}
