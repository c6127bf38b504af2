/*
 * Requests bought counts for the given product group keys, reusing the parent's request and error
 * mapping, and stores them as lot-product entries. Each entry is tagged with a CurrencyType
 * resolved from the first gacha product whose GroupKey matches. Entries are appended to an
 * existing UserGroupedLotProductBoughtCount DAO, or else the newly built container is registered
 * in HeapManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Json = System.Collections;

using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;
using Landetix.Dao.MasterData;
using Landetix.Model;
using Landetix.Model.Gacha;

namespace Landetix.TransactionObject
{
	using Dao = TeldaRel.Transaction.Dao;


    /// <summary>
    /// A class to send sakasho-request : リストキー指定で購入数をプレイヤーごとに取得
    /// </summary>
    public class SakashoGetGroupedLotProductBoughtCount : SakashoGetGroupedProductBoughtCount
    {
        public SakashoGetGroupedLotProductBoughtCount(int[] groupKeys)
            : base(groupKeys)
        {
        }

		protected override void Deserialize(string json)
		{
			var dict = ParseSakashoResponseCommon(json);
			var itemsList = (Json.IList)dict["product_groups"];
			
			GachaModel gachaModel = ModelFacade.Get<GachaModel>();
			var productDao = Dao.GetInstance<GachaProductDao>();
			
			var boughtCount = new UserGroupedLotProductBoughtCount(itemsList);
			var boughtCountEntries = boughtCount.Entries<UserGroupedLotProductBoughtCountEntry>();
			
			boughtCountEntries.ForEach( (boughtCountEntry) => {
				// Only the first match counts: if several products share a GroupKey, the earliest
				// entry in the DAO decides the currency.
				var productEntry = productDao.GetFirstMatchedEntry<GachaProductDaoEntry>(
						(productDaoEntry) => { 
							return (productDaoEntry.GroupKey == boughtCountEntry.GroupKey); 
				});
				
				if (productEntry != null) {
					CurrencyType? currencyType = gachaModel.GetCurrencyTypeBySakashoProductLabel(productEntry.SakashoProductLabel);
					// With no matching product or an unresolved label, CurrencyType keeps whatever
					// value the entry was built with.
					if (currencyType != null) boughtCountEntry.CurrencyType = currencyType.Value;
				}
			});
			
			
			var userGroupedLotProductBoughtCount = 
					Dao.GetInstance<UserGroupedLotProductBoughtCount>();
					
			if (userGroupedLotProductBoughtCount != null)
			{
				userGroupedLotProductBoughtCount.AddEntries( boughtCountEntries );
			}
			else
			{
				HeapManager.Add(boughtCount.DictionaryKey, boughtCount);
			}
			return;
		}
    }
}
