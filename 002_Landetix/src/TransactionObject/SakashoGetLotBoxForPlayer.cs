/*
 * Loads the player's lot box for one product and stores its segments in the PlayerLotBoxDao held
 * in HeapManager. Deserialize reads box_master_id and the segment list from player_box, then
 * stamps each segment with a running id, the product ID and the box master ID. It then either
 * creates and registers the DAO or appends to the existing one, and finally logs every cached
 * entry.
 */
using UnityEngine;
using System.Collections;
using Json = System.Collections;

using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;

namespace Landetix.TransactionObject
{
	using Dao = TeldaRel.Transaction.Dao;


    /// <summary>
    /// A class to send sakasho-request : ボックス内のセグメントを取得
    /// </summary>
	public class SakashoGetLotBoxForPlayer : SakashoTransactionObject
	{
		int productID;
		
		System.Action onSuccessCallBack = ()=>{};
		System.Action onErrorCallBack = ()=>{};
		
		public SakashoGetLotBoxForPlayer(int productID, 
				System.Action onSuccessCallBack = null, 
				System.Action onErrorCallBack = null)
		{
			this.productID = productID;
			
			this.onSuccessCallBack = onSuccessCallBack;
			this.onErrorCallBack = onErrorCallBack;
		}

        protected override void SendSakashoRequest()
        {
			SakashoPayment.GetLotBoxForPlayer(productID,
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
			ErrorObj = new TransactionError(SakashoApiCode.payment_api_get_lot_box, error);
			return;
		}
		
		protected override void Deserialize(string json)
		{
			var foo = ParseSakashoResponseCommon(json);
			
			var playerBox = (Json.IDictionary)foo["player_box"];
			int boxMasterID = int.Parse(playerBox["box_master_id"].ToString());
			
			var itemsList = (Json.IList)playerBox["player_box_segments"];
			PlayerLotBoxDao dao = Dao.GetInstance<PlayerLotBoxDao>();
			
			if(dao == null)
			{
				// With no DAO yet, ids start at 0 and the new DAO is registered under its own
				// DictionaryKey.
				itemsList = AddAddtionalData(itemsList, boxMasterID, 0);
				dao = new PlayerLotBoxDao(itemsList);
				HeapManager.Add(dao.DictionaryKey, dao);
			}
			else
			{
				// Ids continue from the current entry count: with 5 cached entries, three new
				// segments get ids 5, 6 and 7.
				itemsList = AddAddtionalData(itemsList, boxMasterID, dao.Entries<PlayerLotBoxDaoEntry>().Count);
				dao.AddEntries( (new PlayerLotBoxDao(itemsList)).Entries<PlayerLotBoxDaoEntry>() );
			}
			
			//---------------
			//For debug
			PlayerLotBoxDao foo2 = Dao.GetInstance<PlayerLotBoxDao>();
			// Logs every entry in the DAO, not only the ones just added.
			foo2.ForEachEntry<PlayerLotBoxDaoEntry>(e => {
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
			// The running id is a uint, so each segment's id is startUniqueID plus its position in
			// the list.
			uint el = (uint)startUniqueID;
			
			foreach (Json.IDictionary item in itemsList)
			{
				item.Add("id",             el);
				item.Add("product_id",     productID);
				item.Add("box_master_id",  boxMasterID);
				el++;
			}
			
			return itemsList;
		}
    }
}
