/*
 * Fetches the UserData player data for a set of player IDs and writes each player's name onto the
 * matching cached blacklist entries from BbsModel. Entries whose player is not in the response are
 * not touched. A player without readable UserData gives its entries an empty name. The optional
 * callbacks run from OnSuccess and OnError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Model;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Bbs;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;

namespace Landetix.TransactionObject
{
	public class SakashoGetPlayerDataForBlacklist : SakashoTransactionObject
	{
		private int[] playerIDs;
		private System.Action onSuccessCallBack = () => {};
		private System.Action onErrorCallBack = () => {};

		public SakashoGetPlayerDataForBlacklist
		(
			int[] playerIDs,
			System.Action onSuccessCallBack = null,
			System.Action onErrorCallBack = null
		)
		{
			this.playerIDs = playerIDs;
			this.onSuccessCallBack = onSuccessCallBack;
			this.onErrorCallBack = onErrorCallBack;
		}

		protected override void SendSakashoRequest()
		{
			// Only UserData is requested, because only the name inside it is read.
			SakashoPlayerData.GetPlayerData(playerIDs, new string[] { "UserData" }, SakashoSuccessCallback, SakashoErrorCallback);
		}
		
		protected override void SetSakashoError(SakashoError error)
		{
			ErrorObj = new TransactionError(SakashoApiCode.FAILED_TO_GET_PLAYER_DATA, error);
		}
		
		//ステートを遷移したい場合のみ
		protected override void OnSuccess()
		{
			if(onSuccessCallBack != null)
			{
				onSuccessCallBack();
			}
		}
		
		protected override void OnError()
		{
			if(onErrorCallBack != null)
			{
				onErrorCallBack();
			}
		}
		
		/// <summary>
		/// サカショから取得した結果をアプリケーション側の結果に変換する
		/// </summary>
		/// <param name="json">Json.</param>
		protected override void Deserialize(string json)
		{
			ParseSakashoResponseCommon(json);
			// Read as MiniJSON gives it (Dictionary<string, object>), as the player data is read below.
			IDictionary dict = MiniJSON.Json.Deserialize(json) as IDictionary;
			IList itemsList = dict["players"] as IList;
			
			BbsModel bbsModel = ModelFacade.Get<BbsModel>();
			// The whole blacklist is loaded once, and each response player is matched against it
			// by PlayerID.
			List<BlacklistDataEntry> blacklistEntries = bbsModel.GetBlacklist();
			
			foreach (IDictionary playerRecord in itemsList)
			{
				int playerID = Int32.Parse(playerRecord["player_id"].ToString());

				string playerName = string.Empty;

				// Several blacklist entries can share a PlayerID, and all of them are updated.
				List<BlacklistDataEntry> playerBlacklistEntries = blacklistEntries.FindAll(
					delegate(BlacklistDataEntry blacklistEntry)
					{
						return blacklistEntry.PlayerID == playerID;
					}
					);
				
				//ブラックリスト情報を更新
				if(playerBlacklistEntries != null)
				{
					foreach(BlacklistDataEntry entry in playerBlacklistEntries)
					{
						// The name is read only while it is still empty, so a player's later
						// entries reuse the name read for the first one.
						if(string.IsNullOrEmpty(playerName))
						{
							IDictionary playerDictionary = playerRecord["player_data"] as IDictionary;
							//ユーザーデータがなければスキップ
							if(playerDictionary.Contains("UserData"))
							{
								IDictionary<string, object> userDataDict = playerDictionary["UserData"] as Dictionary<string, object>;
								
								//値が取れていたら値を取りだし
								if(userDataDict != null && userDataDict.Values.Count > 0)
								{
									foreach(KeyValuePair<string, object> pair in userDataDict)
									{
										// Only Dictionary<string, object> values are read. When
										// UserData holds several, the last name wins, and a
										// missing name key throws.
										Dictionary<string, object> playerInfo = pair.Value as Dictionary<string, object>;
										if(playerInfo != null)
										{
											playerName = playerInfo["name"].ToString();
										}
									}
								}
							}
						}
						
						// Set even when no name was found, in which case the entry gets
						// string.Empty.
						entry.SetPlayerName(playerName);
					}
				}
			}
		}
	}
}
