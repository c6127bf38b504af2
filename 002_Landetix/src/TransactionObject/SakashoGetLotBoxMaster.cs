/*
 * Loads the box master for one product and stores its segments in the MasterLotBoxDao held in
 * HeapManager. It mirrors SakashoGetLotBoxForPlayer, with four differences: the box master ID
 * comes from box_master.id, segments come from box_segments, the running number is stored as
 * unique_id, and failures use the payment_api_get_lot_boundary API code. After storing, every
 * cached master entry is logged.
 */
using UnityEngine;
using System.Collections;
using Json = System.Collections;

using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;
using Landetix.Model;

namespace Landetix.TransactionObject
{
	using Dao = TeldaRel.Transaction.Dao;


    /// <summary>
    /// A class to send sakasho-request (1) : ボックス・マスター情報を取得
    /// </summary>
    public class SakashoGetLotBoxMaster : SakashoTransactionObject
    {
		int productID;
		
		System.Action onSuccessCallBack = ()=>{};
		System.Action onErrorCallBack = ()=>{};
		
		
		public SakashoGetLotBoxMaster(int productID, 
				System.Action onSuccessCallBack = null, 
				System.Action onErrorCallBack = null)
		{
			this.productID = productID;
			
			this.onSuccessCallBack = onSuccessCallBack;
			this.onErrorCallBack = onErrorCallBack;
		}
		
        protected override void SendSakashoRequest()
        {
			// The second argument is fixed at 1; only productID varies between requests.
			SakashoPayment.GetLotBoxMaster(productID, 1,
					new SakashoSystemCallback.OnSuccess(SakashoSuccessCallback), 
					new SakashoSystemCallback.OnError(SakashoErrorCallback));
			return;
        }

		protected override void OnError()
		{
			if (onErrorCallBack != null)
				onErrorCallBack();
			return;
		}

        protected override void SetSakashoError(SakashoError error)
        {
            ErrorObj = new TransactionError(SakashoApiCode.payment_api_get_lot_boundary, error);
            return;
        }

        
        protected override void Deserialize(string json)
        {
			var foo = ParseSakashoResponseCommon(json);
			
			var boxMaster = (Json.IDictionary)foo["box_master"];
			int boxMasterID = int.Parse(boxMaster["id"].ToString());
			
			var itemsList = (Json.IList)boxMaster["box_segments"];
			MasterLotBoxDao dao = Dao.GetInstance<MasterLotBoxDao>();

			// On the first load, numbering starts at 0, and the DAO is created from the stamped
			// list and registered under its DictionaryKey.
			if(dao == null)
			{
				itemsList = AddAddtionalData(itemsList, boxMasterID, 0);
				dao = new MasterLotBoxDao(itemsList);
				HeapManager.Add(dao.DictionaryKey, dao);
			}
			else
			{
				// Later loads append: with 8 master entries cached, a box with 4 segments receives
				// unique_id 8 through 11, so numbering continues across products.
				itemsList = AddAddtionalData(itemsList, boxMasterID, dao.Entries<MasterLotBoxDaoEntry>().Count);
				dao.AddEntries( (new MasterLotBoxDao(itemsList)).Entries<MasterLotBoxDaoEntry>() );
			}
			
			//---------------
			//For debug
			MasterLotBoxDao foo2 = Dao.GetInstance<MasterLotBoxDao>();
			foo2.ForEachEntry<MasterLotBoxDaoEntry>( e => {
					Debug.Log("<color=cyan>" + e.ToString() +"</color>");
			});
			//---------------
			
			return;
        }
		
		protected override void OnSuccess()
		{
			if (onSuccessCallBack != null)
				onSuccessCallBack();
			return;
		}
		
		private Json.IList AddAddtionalData(Json.IList itemsList, int boxMasterID, int startUniqueID)
		{
			uint el = (uint)startUniqueID;
			
			foreach (Json.IDictionary item in itemsList)
			{
				// These keys are added to the server's dictionaries in place, so the returned list
				// is the same object that was passed in.
				item.Add("unique_id",      el);
				item.Add("product_id",     productID);
				item.Add("box_master_id",  boxMasterID);
				el++;
			}
			
			return itemsList;
		}
    }
}
