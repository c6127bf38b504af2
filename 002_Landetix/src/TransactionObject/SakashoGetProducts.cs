using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets the products sold for Currency (of Label, when set) into the ShopProductsDao of the
	/// heap, beside those fetched before for other currencies.
	/// </summary>
	public class SakashoGetProducts : SakashoTransactionObject
	{
		/// <summary> The most products one page holds. </summary>
		private const int Ipp = 100;

		private int page;

		public int? Currency { get; set; }

		public int? Label { get; set; }

		protected override void SendSakashoRequest()
		{
			page = 1;
			daoList.Add(new ShopProductsDao(new ArrayList()));
			RequestPage();
		}

		private void RequestPage()
		{
			SakashoProductCriteria criteria = Currency.HasValue ? new SakashoProductCriteria(Currency.Value) { Label = Label } : null;
			SakashoPayment.GetProducts(criteria, page, Ipp, SakashoSuccessCallback, SakashoErrorCallback);
		}

		/// <summary> Takes in each page but the last, and asks for the next. </summary>
		protected override void SakashoSuccessCallback(string json)
		{
			var dict = global::Sakasho.JSON.MiniJSON.jsonDecode(json) as IDictionary;
			int next = dict != null && dict["next_page"] != null ? int.Parse(dict["next_page"].ToString()) : 0;
			if (next > 0)
			{
				Take(dict);
				page = next;
				RequestPage();
				return;
			}
			base.SakashoSuccessCallback(json);
		}

		protected override void Deserialize(string json)
		{
			Take(ParseSakashoResponseCommon(json));
		}

		private void Take(IDictionary dict)
		{
			daoList[0].AddEntries(new ShopProductsDao((IList)dict["products"]).Entries<DaoEntry>());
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
