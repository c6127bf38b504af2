/*
 * Requests the battle listing for an event with a GET to /event/{id}/battle/listing, passing the
 * win streak and the battle number as query parameters. When the static AvailableBlackListType is
 * Enable and the caller's blacklist list is non-empty, extra parameters are added. These are the
 * current event's blacklisted player IDs from the UserBlackListData store, added as numbered
 * parameters, after which the store's entries get send status 1. The response dictionary is
 * wrapped in a PvpListingDao and added to daoList, and its first entry becomes PvpListing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TeldaRel;
using TeldaRel.Transaction;

using Landetix.Dao;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.PlayerData;

namespace Landetix.Library.Boumaru.Transaction
{
	public class BoumaruGetEventBattleListingTransaction : BoumaruApiTransactionBase
	{
		public class DebugParameter
		{
			public bool? ForceFluctuation { get; set; }
			public uint? FixedPlayerID1 { get; set; }
			public uint? FixedPlayerID2 { get; set; }
			public uint? FixedPlayerID3 { get; set; }
			
			/// <summary>
			/// Adds a key only for each value that is set. IDictionary.Add throws if the target
			/// already holds one of these keys.
			/// </summary>
			public void AddKeysToParameters(IDictionary paramsDictionary)
			{
				// Null and false both add nothing.
				if (this.ForceFluctuation != null && this.ForceFluctuation == true)
				{
					paramsDictionary.Add("debug_force_fluctuation", "true");
				}
				
				if (this.FixedPlayerID1 != null )
				{
					paramsDictionary.Add("debug_player_id1", this.FixedPlayerID1.ToString());
				}
				
				if (this.FixedPlayerID2 != null )
				{
					paramsDictionary.Add("debug_player_id2", this.FixedPlayerID2.ToString());
				}
				
				if (this.FixedPlayerID3 != null )
				{
					paramsDictionary.Add("debug_player_id3", this.FixedPlayerID3.ToString());
				}
			}
		}
		
		
		/// <summary>
		/// ブラックリスト使用値
		/// </summary>
		public static AvailableBlackList AvailableBlackListType;
		
		/// <summary>
		/// Stays null unless a non-empty response has been processed.
		/// </summary>
		public PvpListingDaoEntry PvpListing {get; private set;}
		
		public BoumaruGetEventBattleListingTransaction (int eventID, 
		                                          		int consecutiveWinCount, 
		                                          		int battleCount, 
		                                          		List<UserBlackListDataEntry> userBlackListEntryList,
		                                          		DebugParameter debugParameter = null,
		                                          		TransactionCallback callback = null) : base(callback)
		{
			this.PvpListing = null;
			
			// For example, consecutiveWinCount 3 and battleCount 10 give successive_win_num=3 and
			// battle_no=10.
			var paramDictionary = new Dictionary<string, string>() {
				{"successive_win_num", consecutiveWinCount.ToString()},
				{"battle_no", battleCount.ToString()}
			};
			
            /// <summary>
            /// ブラックリスト用NG IDの追加
            /// ブラックリスト Ver2で追加
            /// </summary>
            BuildByDictionary(eventID , userBlackListEntryList, paramDictionary);
			
			// The parameters become the query string, in dictionary enumeration order, appended to
			// a path such as "/event/7/battle/listing".
			this.BoumaruApiRquestJob = new BoumaruApiGetRequestJob(string.Format("/event/{0}/battle/listing", eventID), paramDictionary);
		}
		
		private void BuildByDictionary(int eventID ,List<UserBlackListDataEntry> userBlackListEntryList , IDictionary paramsDictionary)
		{
			// The caller's list only gates this step; the IDs sent come from the store.
			if ( userBlackListEntryList != null && 0 < userBlackListEntryList.Count && BoumaruGetEventBattleListingTransaction.AvailableBlackListType == AvailableBlackList.Enable )
			{
				UserBlackListData userBlackListData = TeldaRel.Transaction.Dao.GetInstance<UserBlackListData>();
				uint _eventID = (uint)eventID;
				List<uint> idList = userBlackListData.GetCurrentEventUserIDList( _eventID , false );
				if ( 0 < idList.Count )
				{
					string key = "error_player_id";
					// Numbering starts at 1: IDs [12, 40] give error_player_id1=12 and
					// error_player_id2=40.
					int i = 0;
					foreach ( uint id in idList )
					{
						i++;
						paramsDictionary.Add( key + i.ToString() , id.ToString() );
					}
				
					/// <summary>
					/// Ver2ブラックリスト修正
					/// </summary>
					userBlackListData.SetAllDirtySendStatus( _eventID , 1 );
				}
			}
		}
		
		protected override void ProcessDeserializedData (IDictionary dict)
		{
			if(dict != null && dict.Count > 0)
			{
				List<IDictionary> dictList = new List<IDictionary>();
				dictList.Add(dict);
				PvpListingDao dao = new PvpListingDao(dictList);
				daoList.Add(dao);
				
				// The always-true predicate picks the first entry.
				this.PvpListing = dao.GetFirstMatchedEntry<PvpListingDaoEntry>( (e)=>{return true;} );
			}
		}
	}
}
