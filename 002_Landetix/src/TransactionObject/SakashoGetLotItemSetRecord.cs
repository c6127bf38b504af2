/*
 * Fetches the records of one named lot item set and keeps them in memory under ItemSetRecordKey as
 * a GachaItemSetRecordDao. Each item dictionary in the response is tagged with a running id and
 * the set name before it is wrapped. Later fetches of other sets append to the same DAO, so their
 * ids carry on from the current entry count.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;
using Landetix.Dao.MasterData;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// `くじ引き把握` のトランザクションオブジェクト
	/// 
	/// サカショから取得した情報とアプリケーションで使われれる情報を繋ぐ
	/// </summary>
	public class SakashoGetLotItemSetRecord : SakashoTransactionObject
	{
		public static readonly string ItemSetRecordKey = "LotItemSetRecord";
		private string itemSetName;

		public SakashoGetLotItemSetRecord(string itemSetName)
		{
			this.itemSetName = itemSetName;

		}

		protected override void SendSakashoRequest()
		{
			SakashoItemSet.GetItemSetRecord(itemSetName, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void SetSakashoError(SakashoError error)
		{
			ErrorObj = new TransactionError(SakashoApiCode.GET_ITEM_SET_RECORD_NOTICE_ERROR, error);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			IList itemsList = dict["items"] as IList;

			//取得した文字列をそのまま入れ込んでメモリ上に保持しておく
			GachaItemSetRecordDao itemSetDao = (GachaItemSetRecordDao)HeapManager.Get(ItemSetRecordKey);

			if (itemSetDao == null)
			{
				itemsList = AddAddtionalData(itemsList, 0);
				HeapManager.Add(ItemSetRecordKey, new GachaItemSetRecordDao(itemsList));
			}
			else
			{
				// Ids start at the existing entry count: with 5 stored entries and 3 new items,
				// the new ids are 5, 6 and 7, so ids stay distinct across sets.
				itemsList = AddAddtionalData(itemsList, itemSetDao.Entries<GachaItemSetRecordDaoEntry>().Count);
				itemSetDao.AddEntries(new GachaItemSetRecordDao(itemsList).Entries<GachaItemSetRecordDaoEntry>());
			}
		}

		/// <summary>
		/// 追加データを設定する(UniqueID, itemSetName);
		/// </summary>
		private IList AddAddtionalData(IList itemsList, int startUniqueID)
		{
			uint uniqueID = (uint)startUniqueID;

			foreach (IDictionary record in itemsList)
			{
				// IDictionary.Add throws when the key already exists, so a response record that
				// already carries id or item_set_name is not silently overwritten.
				record.Add("id", uniqueID);
				record.Add("item_set_name", itemSetName);
				++uniqueID;
			}

			return itemsList;
		}
	}
}
