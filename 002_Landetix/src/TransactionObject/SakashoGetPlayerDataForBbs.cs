/*
 * Fetches the UserData player data for the writers in one bulletin board thread. It copies each
 * writer's name, rank, character stats and character type details onto every cached comment they
 * wrote, and records whether that character is a friend. Comments come from BbsModel for threadID,
 * and a response player with no matching comment changes nothing. The optional success and error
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
	/// <summary>
	/// `掲示板から一つのスレッドのコメントのユーザーデータ取得` のトランザクションオブジェクト
	/// 
	/// サカショから取得した情報とアプリケーションで使われれる情報を繋ぐ
	/// </summary>
	public class SakashoGetPlayerDataForBbs : SakashoTransactionObject
	{
		private int threadID;
		/// <summary>
		/// The response lists players by player_id, which is matched against each comment's
		/// WriterID.
		/// </summary>
		private int[] playerIDs;
		private System.Action onSuccessCallBack = () => {};
		private System.Action onErrorCallBack = () => {};

		public SakashoGetPlayerDataForBbs
		(
			int threadID,
			int[] playerIDs,
			System.Action onSuccessCallBack = null,
			System.Action onErrorCallBack = null
		)
		{
			this.threadID = threadID;
			this.playerIDs = playerIDs;
			this.onSuccessCallBack = onSuccessCallBack;
			this.onErrorCallBack = onErrorCallBack;
		}

		protected override void SendSakashoRequest()
		{
			// Only the UserData player-data key is requested, because that is the only key
			// Deserialize reads.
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
			// Loaded once per response; each player's comments are then filtered from this list.
			List<BbsCommentDataEntry> commentEntries = bbsModel.GetAllComments(threadID);
			
			foreach (IDictionary playerRecord in itemsList)
			{
				int playerID = Int32.Parse(playerRecord["player_id"].ToString());
				// Parsed as a long and handed to each comment along with the user data.
				long playerUpdatedAt = Convert.ToInt64(playerRecord["updated_at"].ToString());
				
				string playerName = string.Empty;
				// uint.MaxValue marks a value that has not been read yet; the check inside the
				// loop uses it to decide whether to read player_data again.
				uint rank = uint.MaxValue;
				uint characterID = uint.MaxValue;
				uint characterExp = uint.MaxValue;
				uint characterLuck = uint.MaxValue;
				uint characterLimitBreakLevel = uint.MaxValue;
				uint characterTypeID = CharacterTypeModel.UNSPECIFIED_CHARACTER_TYPE_ID;
				IList<uint> characterTypeIDList = new List<uint>();

				// FindAll returns an empty list when nothing matches, so a player with no comments
				// in this thread skips the loop.
				List<BbsCommentDataEntry> playerCommentEntries = commentEntries.FindAll(
					delegate(BbsCommentDataEntry comment)
					{
						return comment.WriterID == playerID;
					}
				);
				
				//コメント情報を更新
				if(playerCommentEntries != null)
				{
					// The first comment fills the local values from player_data. Later comments by
					// the same player reuse them, unless some value is still at its unread marker.
					foreach(BbsCommentDataEntry entry in playerCommentEntries)
					{
						//一度取り出してあれば再度取り出さないように
						if(string.IsNullOrEmpty(playerName) || rank == uint.MaxValue || characterID == uint.MaxValue || characterExp == uint.MaxValue || characterLuck == uint.MaxValue || characterLimitBreakLevel == uint.MaxValue || characterTypeID == CharacterTypeModel.UNSPECIFIED_CHARACTER_TYPE_ID || characterTypeIDList.Count == 0)
						{
							//ユーザーの個人情報が入っている
							/*
							 * player_data=UserData
							 * //取得したもののオリジナルはこちら
							 * { 
							 *  "UserData" = {
							 *  
							 *  playerId(ここは3000001と来る)
							 *  	({
							 *  		 "Rank"=>"191",
							 *  		 "LastLoginDateTime"=>"1421633401",
							 *  		 "CharacterID"=>"10141",
							 *  		 "CharacterExp"=>"3117396",
							 *  		 "Status"=>"0",
							 *  		 "KitFriendStatus"=>"0",
							 *  		 "LastPlayerHomePart"=>"0",
							 *  		 "CharacterLuck"=>"100",
							 *  		 "CreatedAt"=>"1421633401",
							 *  		 "playerHomeId"=>"1",
							 *  		 "Name"=>"...",
							 *  		 "UserpageTitle"=>"編集中です",
							 *  		 "UpdatedAt"=>"1421633401"
							 *  		}
							 *  	)
							 *  }
							 *}
							 * */
							IDictionary playerDictionary = playerRecord["player_data"] as IDictionary;
							//ユーザーデータがなければスキップ
							if(playerDictionary.Contains("UserData"))
							{
								// UserData holds its rows by their keys; when it holds more than one
								// entry, the last one read wins.
								IDictionary<string, object> userDataDict = playerDictionary["UserData"] as Dictionary<string, object>;
								
								//値が取れていたら値を取りだし
								if(userDataDict != null && userDataDict.Values.Count > 0)
								{
									// Each entry is expected to be a Dictionary<string, object>;
									// entries of other types are skipped.
									foreach(KeyValuePair<string, object> pair in userDataDict)
									{
										Dictionary<string, object> playerInfo = pair.Value as Dictionary<string, object>;
										if(playerInfo != null)
										{
											// name, rank, character_id, character_exp and
											// character_luck are required. A missing key throws
											// from the dictionary indexer, and uint.Parse throws
											// on a negative or non-numeric value.
											playerName = playerInfo["name"].ToString();
											rank = uint.Parse(playerInfo["rank"].ToString());
											characterID = uint.Parse(playerInfo["character_id"].ToString());
											characterExp = uint.Parse(playerInfo["character_exp"].ToString());
											characterLuck = uint.Parse(playerInfo["character_luck"].ToString());
											if(playerInfo.ContainsKey("character_limit_break_level"))
											{
												characterLimitBreakLevel = uint.Parse(playerInfo["character_limit_break_level"].ToString());
											}
											else
											{
												// A player without a limit break level is treated as
												// level 0.
												characterLimitBreakLevel = 0;
											}
											
											//日陰者対応
											if(playerInfo.ContainsKey("character_current_character_type_id"))
											{
												// Without this key, characterTypeID keeps
												// UNSPECIFIED_CHARACTER_TYPE_ID.
												characterTypeID = uint.Parse(playerInfo["character_current_character_type_id"].ToString());
											}
											
											//日陰者対応
											if(playerInfo.ContainsKey("character_matured_character_type_ids") && playerInfo["character_matured_character_type_ids"] != null)
											{
												// Each id is parsed from its string form; for
												// example, a list [3, 7] adds 3 and 7 to
												// characterTypeIDList.
												IList<object> characterTypeIDs = playerInfo["character_matured_character_type_ids"] as List<object>;
												if(characterTypeIDs != null)
												{
													foreach(object cTypeID in characterTypeIDs)
													{
														characterTypeIDList.Add(uint.Parse(cTypeID.ToString()));
													}
												}
											}
										}
									}
								}
							}
						}

						// Called for every comment by the player, so each one gets the values read
						// so far, including the unread markers when player_data had no usable
						// UserData.
						entry.SetUserData(playerName, rank, characterID, characterExp, characterLuck, characterLimitBreakLevel, characterTypeID, characterTypeIDList, playerUpdatedAt);
						// Friendship is looked up by characterID, not by playerID.
						entry.SetIsFriend(bbsModel.IsFriend(characterID));
					}
				}
			}
		}
	}
	
}
