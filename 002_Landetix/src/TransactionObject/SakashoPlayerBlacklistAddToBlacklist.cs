/*
 * Adds one player to the blacklist on the server. When a BlacklistData DAO is already loaded, it
 * mirrors the addition locally and raises BbsModel's blacklist count by one. Success, swallowed
 * errors and errors each go to their own optional caller callback.
 */
using System;
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using Landetix.Model;
using Landetix.Model.Bbs;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// `ブラックリストの登録` のトランザクションオブジェクト
	/// 
	/// サカショから取得した情報とアプリケーションで使われれる情報を繋ぐ
	/// </summary>
	public class SakashoPlayerBlacklistAddToBlacklist : SakashoTransactionObject
	{
		private int playerID;
		private string playerName;
		private Action onSuccessCallBack = () => {};
		/// <summary>
		/// Receives the error id of a swallowed failure, so the caller can tell the cases apart.
		/// </summary>
		private Action<SakashoErrorId> onSwallowCallBack = (errorId) => {};
		private Action onErrorCallBack = () => {};

		public SakashoPlayerBlacklistAddToBlacklist(
			int playerID,
			string playerName,
			Action onSuccessCallBack = null,
			Action<SakashoErrorId> onSwallowCallBack = null,
			Action onErrorCallBack = null	
		)
		{
			this.playerID = playerID;
			this.playerName = playerName;
			this.onSuccessCallBack = onSuccessCallBack;
			this.onSwallowCallBack = onSwallowCallBack;
			this.onErrorCallBack = onErrorCallBack;
		}
		
		protected override void SendSakashoRequest()
		{
			SakashoPlayerBlacklist.AddToBlacklist(new int[]{playerID}, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void OnSuccess()
		{
			if (onSuccessCallBack != null)
			{
				onSuccessCallBack();
			}
		}

		protected override void OnSwallow()
		{
			if (onSwallowCallBack != null)
			{
				// With no recorded error, the callback gets SakashoErrorId.Unknown.
				if(ErrorObj == null){
					onSwallowCallBack(SakashoErrorId.Unknown);
				}else{
					onSwallowCallBack(ErrorObj.ErrorId);
				}
			}
		}

		protected override void OnError()
		{
			if (onErrorCallBack != null)
			{
				onErrorCallBack();
			}
		}

		protected override void SetSakashoError(SakashoError error)
		{
			ErrorObj = new TransactionError(SakashoApiCode.ADD_TO_BLACK_LIST_ERROR, error);
		}

		protected override void Deserialize(string json)
		{
			//登録成功ならリストにも登録を行う
			BlacklistData blacklistData = TeldaRel.Transaction.Dao.GetInstance<BlacklistData>();
			
			if(blacklistData != null)
			{
				// The entry is built locally, because the add response is not read: 0 as the first
				// argument, the given name, and the current Unix time in seconds.
				blacklistData.AddEntry(new BlacklistDataEntry(0, playerID, playerName, (long)DateUtil.UnixTimeAsSecs()));
				
				BbsModel bbsModel = ModelFacade.Get<BbsModel>();
				// Without a loaded BlacklistData, the count is not changed either.
				bbsModel.UpdateBlacklistCount(bbsModel.PlayerBlacklistCount + 1);
			}
		}
	}
}
