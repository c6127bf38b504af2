/*
 * Extends the plain purchase for products bought in lots. Deserialize stores the response's
 * inventories list in the gacha model before running the base parsing. OnSuccess records spent
 * gems for gem purchases and sends the gacha log, then runs the base success step. As a result,
 * the gacha cache is written before the base class adds the same items to the inventory, and the
 * base dirty-DAO update runs last.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;
using Landetix.Model;
using Landetix.Model.Gacha;
using Landetix.Model.Shop;
using Landetix.Model.Inventory;
using Landetix.HadoopLogs;

namespace Landetix.TransactionObject
{
	using Dao = TeldaRel.Transaction.Dao;

	/// <summary>
	/// アイテム購入（複数購入可能）
	/// </summary>
	public class SakashoPurchaseLotProduct : SakashoPurchase
	{
		/// <summary>
		/// These copies mirror the base class's fields of the same names, which are private there
		/// and cannot be read from this class.
		/// </summary>
		int productID = 0;
        int quantity = 0;
        CurrencyID currencyID = CurrencyID.Unknown;

		public SakashoPurchaseLotProduct(int productID, int quantity, CurrencyID currencyID) :
            base(productID, quantity, currencyID)
		{
            this.productID = productID;
            this.quantity = quantity;
            this.currencyID = currencyID;
        }

        protected override void Deserialize(string json)
        {
            IDictionary resultJson = ParseSakashoResponseCommon(json);

            // サカショからアイテムを取得
            /*
             * {
             * 	"receipt": "MIIIcQYJKoZIhvcNAQcCoIII...",
             * 	"balances": [
             * 		{
             * 			"id": 100,
             * 			"total": 1,
             * 			"prev": 0
             * 		}
             * 	],
             * 	"inventories": [
             * 		{
             * 			"id": 69,
             * 			"item_value": 1,
             * 			"item_name": "henshin",
             * 			"from": 1,
             * 			"item_count": 1,
             * 			"handle": 41311043,
             * 			"expiration": null
             * 		}
             * 	]
             * }
             */
            IList inventories = (IList)resultJson["inventories"];

            // Response の JSON を保存
            GachaModel gachaModel = ModelFacade.Get<GachaModel>();
            // The cache holds the list from this parse; the base call below parses the JSON again
            // on its own. The cast above throws if the value is not a list.
            gachaModel.CacheGachaResult(inventories);

            base.Deserialize(json);
        }

        protected override void OnSuccess()
        {
            GachaProductDao gachaProductDao = Dao.GetInstance<GachaProductDao>();
            // The product entry is looked up for pricing, and it is read only in the gem branch
            // below.
            GachaProductDaoEntry product = gachaProductDao.GetFirstMatchedEntry<GachaProductDaoEntry>(entry => entry.ProductID == productID);
            if (currencyID == CurrencyID.Gem)
            {
                UserModel userModel = ModelFacade.Get<UserModel>();
                if(userModel != null)
                {
                    // Example: a quantity of 10 at a price of 30 records 300 spent gems.
                    userModel.AddSpentGem(quantity * (int)product.Price);
                }
            }

            GachaModel gachaModel = ModelFacade.Get<GachaModel>();
            gachaModel.SendGachaLog(productID, currencyID, quantity);

            // Runs the inherited purchase logging and dirty-DAO update after the gacha log has
            // been sent.
            base.OnSuccess();
        }
    }
}
