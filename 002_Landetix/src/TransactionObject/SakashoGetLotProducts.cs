/*
 * Requests one page of lot products for a currency and product type. It stamps each product with
 * its product type and each entry with the currency, then merges them into the one GachaProductDao
 * held in the heap. The response's next page number goes to an optional callback, so the caller
 * can request further pages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// `ガチャ購入品一覧取得` のトランザクションオブジェクト
	/// 
	/// サカショから取得した情報とアプリケーションで使われれる情報を繋ぐ
	/// </summary>
	public class SakashoGetLotProducts : SakashoTransactionObject
	{
		private CurrencyID currencyID;
		private int lotProductType;
		private int page;
		private System.Action<int> onDeserializeCallBack = (nextPage) => {};

		public SakashoGetLotProducts
		(
			CurrencyID currencyID,
			int lotProductType = (int)Landetix.Model.Gacha.GachaModel.ProductTypeID.GACHA,
			int page = 1,
			Action<int> onDeserializeCallBack = null
		)
		{
			// Only the two lot product types are accepted: GACHA, the default, and BOX_GACHA. Any
			// other value throws here, before a request can be sent.
			if(lotProductType != (int)Landetix.Model.Gacha.GachaModel.ProductTypeID.BOX_GACHA && lotProductType != (int)Landetix.Model.Gacha.GachaModel.ProductTypeID.GACHA)
			{
				throw new Exception("指定されたProductTypeはガチャではありません");
			}

			this.currencyID = currencyID;
			this.lotProductType = lotProductType;
			this.page = page;
			this.onDeserializeCallBack = onDeserializeCallBack;
		}

		protected override void SendSakashoRequest()
		{
			// Each page holds 30 products, and page starts at 1 by default.
			SakashoPayment.GetProducts(new SakashoProductCriteria((int)currencyID){ CurrencyId = (int)currencyID, Label = null, ProductType = lotProductType }, page, 30, SakashoSuccessCallback, SakashoErrorCallback);
		}
		
		protected override void SetSakashoError(SakashoError error)
		{
			UnityEngine.Debug.LogError(error.ErrorCode);
			ErrorObj = new TransactionError(SakashoApiCode.GET_LOT_PRODUCT_ERROR, error);
		}
		
		/// <summary>
		/// サカショから取得した結果をアプリケーション側の結果に変換する
		/// </summary>
		/// <param name="json">Json.</param>
		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			IList itemsList = dict["products"] as IList;

			itemsList = AddAdditioalData(itemsList, lotProductType);

			GachaProductDao gachaProductDao = new GachaProductDao(itemsList);
			
			gachaProductDao.ForEachEntry<GachaProductDaoEntry>(entry => {
				entry.SetCurrencyID(currencyID);
			});

			GachaProductDao heapDao = TeldaRel.Transaction.Dao.GetInstance<GachaProductDao>();
			
			// When no DAO is held yet, this one is stored under its type's full name; otherwise
			// its entries are appended to the held one, so pages add up instead of replacing each
			// other.
			if (heapDao == null)
			{
				HeapManager.Add(typeof(GachaProductDao).FullName, gachaProductDao);
			}
			else
			{
				heapDao.AddEntries(gachaProductDao.Entries<GachaProductDaoEntry>());
			}
			
			int nextPage = 0;
			
			nextPage = Int32.Parse(dict["next_page"].ToString());

			// Passing null to the constructor replaces the empty default lambda, hence this check.
			if(onDeserializeCallBack != null)
			{
				onDeserializeCallBack(nextPage);
			}
		}
		
		private IList AddAdditioalData(IList itemsList, int lotProductType)
		{
			foreach (IDictionary product in itemsList)
			{
				product.Add("product_type", lotProductType);
			}
			
			return itemsList;
		}
	}
}
