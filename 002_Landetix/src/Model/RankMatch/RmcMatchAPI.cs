/*
 * Prepares and stores matchmaking data for rank-match opponent spots, which are numbered 1 to
 * RmcParams.MaxOpponents. Master-data helpers turn a league position into a weight per spot and a
 * grade into a rate window per spot. They throw when a table lacks exactly one entry per spot.
 * Opponent helpers rebuild RmcOpponentModel objects from saved data, write them back and keep a
 * rolling history of opponent IDs. The search itself runs as a job that a coroutine waits on.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TeldaRel;
using TeldaRel.Transaction;


using Landetix;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.PlayerData;


namespace Landetix.Model.RankMatch {

/// <summary>
/// Rate window for one opponent spot; both limits are set only through the constructor.
/// </summary>
public class RmcRateRange {
	public RmcRateRange( uint lowerLimit, uint upperLimit) {
		this.LowerLimit = lowerLimit;
		this.UpperLimit = upperLimit;
	}
	public uint LowerLimit { get; private set; }
	public uint UpperLimit { get; private set; }

	public override string ToString () {
		return string.Format( 
			"[RmcRateRange: LowerLimit={0}, UpperLimit={1}]",
			LowerLimit, UpperLimit);
	}
}

/// <summary>
/// 選出返ってくるのは
/// ===================================================
/// ・相手のデータ
/// ・相手を取得するときの条件データ
/// ・選出過程でバツがついた相手の一覧
/// 
/// 自分自身のデータは条件データ作成以降は使わないので
/// 選出過程で得るデータで構成は十分
/// ====================================================================
/// RmcOpponentModelで相手のパラメータ、相手に獲得できるポイント倍率を保持
/// 
/// </summary>

/// <summary>
/// 雑多な関数をまとめている。
/// 役目が終了したら、ここにまとめていない関数をスクリプトとして独立させてもいい
/// </summary>
public static class RmcMatchAPI {

	public static Dictionary<uint, uint> GetRivalSpotWeightDict( uint position) {
		// A position outside 1 to 10 is logged and clamped, so 0 becomes 1 and 12 becomes 10.
		if(position <= 0 || position > 10) {
			Debug.LogWarning( string.Format( "Invalid position:{0} found!", position));
			position = (uint)Mathf.Clamp( (int)position, 1, 10);
		}

		List<RmcDeterminationRivalSpotParamDataEntry> weightList = 
			RmcDaoAPI.DeterminationRivalSpotParamData.GetAllMatchedEntry<RmcDeterminationRivalSpotParamDataEntry>( 
			entry => entry.Position == position);

		if( weightList == null) {
			throw new System.Exception( 
				string.Format( 
				"Could not find RmcDeterminationRivalSpotParamDataEntry position:{0}!", position));
		}
		// Exactly one entry per spot is required: a count other than MaxOpponents throws here, and
		// a repeated spot makes the Dictionary.Add below throw.
		if( weightList.Count != RmcParams.MaxOpponents) {
			throw new System.Exception( 
				string.Format( 
				"Lack of RmcDeterminationRivalSpotParamDataEntry! Need {0} entries. position:{1}.", 
				RmcParams.MaxOpponents, position));
		}

		// ちょっと無駄が多いけどわかりにくすぎるのでこの処理で。
		Dictionary<uint, RmcDeterminationRivalSpotParamDataEntry> entryBySpot =
			new Dictionary<uint, RmcDeterminationRivalSpotParamDataEntry>();
		foreach(RmcDeterminationRivalSpotParamDataEntry entry in weightList) {
			entryBySpot.Add( entry.Spot, entry);
		}

		Dictionary<uint, uint> opponentSpotWeightDict =
			new Dictionary<uint, uint>();
		
		for(uint spotID = 1; spotID <= RmcParams.MaxOpponents; ++spotID) {
			if( entryBySpot.ContainsKey( spotID) == false) {
				throw new System.Exception( 
					string.Format( 
					"Could not find RmcDeterminationRivalSpotParamDataEntry position:{0}, SpotID:{1}", 
					position, spotID));
			}
			RmcDeterminationRivalSpotParamDataEntry entry = 
				entryBySpot[ spotID];
			// A negative weight is floored at zero before the cast to uint.
			uint weight = (uint)Mathf.Max( entry.Weight, 0);
			opponentSpotWeightDict.Add( entry.Spot, weight);
		}
		return opponentSpotWeightDict;
	}

	public static uint GetBasicRate( uint gradeID) {
		RmcMatchMakingBasicRateDataEntry entry
			 = RmcDaoAPI.MatchMakingBasicRateData.GetFirstMatchedEntry<RmcMatchMakingBasicRateDataEntry>(
			rateEntry => rateEntry.Grade == gradeID);
		// The basic rate is required; a grade without one throws instead of falling back to a
		// default.
		if( entry == null) {
			throw new System.Exception( 
				string.Format( 
				"Could not find RmcMatchMakingBasicRateDataEntry gradeID:{0}!", gradeID));
		}
		
		return entry.BasicRate;
	}

	/// <summary>
	/// 指定したグレード帯の対戦値別の値幅を取得する。
	/// </summary>
	public static Dictionary<uint, RmcRateRange> GetRateRangeDict( uint gradeID) {
		List<RmcMatchMakingParamDataEntry> rateParamList = 
			RmcDaoAPI.MatchMakingParamData.GetAllMatchedEntry<RmcMatchMakingParamDataEntry>(
			entry => entry.Grade == gradeID);
		if( rateParamList == null) {
			throw new System.Exception( 
				string.Format( 
				"Could not find RmcMatchMakingParamDataEntry gradeID:{0}!", gradeID));
		}
		// Same validation as GetRivalSpotWeightDict: exactly MaxOpponents entries, one per spot.
		if( rateParamList.Count != RmcParams.MaxOpponents) {
			throw new System.Exception( 
				string.Format( 
				"Lack of RmcMatchMakingParamDataEntry! Need {0} entries. GradeID:{1}.", 
				RmcParams.MaxOpponents, gradeID));
		}

		// ちょっと無駄が多いけどわかりにくすぎるのでこの処理で。
		Dictionary<uint, RmcMatchMakingParamDataEntry> entryBySpot =
			new Dictionary<uint, RmcMatchMakingParamDataEntry>();
		foreach(RmcMatchMakingParamDataEntry entry in rateParamList) {
			entryBySpot.Add( entry.Spot, entry);
		}

		uint basicRate = GetBasicRate( gradeID);
		
		Dictionary<uint, RmcRateRange> opponentSpotRateDict =
			new Dictionary<uint, RmcRateRange>();
		
		for(uint spotID = 1; spotID <= RmcParams.MaxOpponents; ++spotID) {
			if( entryBySpot.ContainsKey( spotID) == false) {
				throw new System.Exception( 
					string.Format( 
					"Could not find RmcMatchMakingParamDataEntry GradeID:{0}, SpotID:{1}", gradeID, spotID));
			}
			RmcMatchMakingParamDataEntry entry = entryBySpot[ spotID];
			// Min and Max are percentages of the basic rate, and the products are truncated toward
			// zero: a basic rate of 1000 with Min 80 and Max 120 gives a window of 800 to 1200.
			// The Min-based value becomes LowerLimit and the Max-based one UpperLimit, each
			// floored at zero.
			int upperPercent = (int)( (float)basicRate *  (entry.Min / 100f));
			int lowerPercent = (int)( (float)basicRate * (entry.Max / 100f));

			uint lowerLimit = (uint)Mathf.Max( upperPercent, 0);
			uint upperLimit = (uint)Mathf.Max( lowerPercent, 0);
			
			opponentSpotRateDict.Add( spotID, 
				new RmcRateRange( lowerLimit, upperLimit));
		}
		return opponentSpotRateDict;
	}

	public delegate void GetOpponentDictCallback(Dictionary<uint, RmcOpponentModel> model);

	/// <summary>
	/// Each call builds fresh models from the saved opponents, keyed by the same spot IDs, with one
	/// builder.
	/// </summary>
	public static Dictionary<uint, RmcOpponentModel> GetOpponents() {
		Dictionary<uint, RmcOpponentModel> opponents = 
			new Dictionary<uint, RmcOpponentModel>();

		RmcOpponentModelBuilder builder = new RmcOpponentModelBuilder();
		foreach( KeyValuePair<uint, UserRankMatchDataEntry.OpponentData> kvp
			in RmcDaoAPI.RankSaveData.Opponents) {
			uint spotID = kvp.Key;
			RmcOpponentModel opponent = builder.BuildByOpponentData( kvp.Value);
			opponents.Add( spotID, opponent);
		}

		return opponents;
	}

	public static RmcOpponentModel GetOpponent(uint spotID) {
		
		Dictionary<uint, RmcOpponentModel> opponents = GetOpponents();
		// Returns null for a spot with no saved opponent.
		if(opponents == null || opponents.ContainsKey( spotID) == false) {
			return null;
		}
		return opponents[ spotID];
	}

	public static HashSet<uint> GetOpponentHistorySet() {
		// Duplicate IDs in the saved history collapse into one set element.
		return new HashSet<uint>(RmcDaoAPI.RankSaveData.OpponentHistory);
	}

	public static void SaveOpponents( Dictionary<uint, RmcOpponentModel> opponentDict) {

		Dictionary<uint, UserRankMatchDataEntry.OpponentData> opponents = 
			new Dictionary<uint, UserRankMatchDataEntry.OpponentData>();
		
		foreach( KeyValuePair<uint, RmcOpponentModel> kvp
			in opponentDict) {
			uint spotID = kvp.Key;
			RmcOpponentModel opponent = kvp.Value;
			opponents.Add( spotID, opponent.ToOpponentData());
		}
		
		// The previous dictionary is cleared before the new one replaces it, so anything still
		// holding it sees it empty.
		RmcDaoAPI.RankSaveData.Opponents.Clear();
		RmcDaoAPI.RankSaveData.Opponents = opponents;
		
		List<uint> playerIDs = new List<uint>();
		// Requires opponentDict to hold every spot from 1 to MaxOpponents, or the indexer throws
		// KeyNotFoundException; IDs are appended in spot order.
		for( uint spotID = 1; spotID <= RmcParams.MaxOpponents; ++spotID) {
			playerIDs.Add( opponents[ spotID].PlayerID);
		}
		
		AddIDsToOpponentHistory( playerIDs);
	}
	
	static void AddIDsToOpponentHistory( List<uint> playerIDs) {
		// New IDs go on the end and the oldest are trimmed from the front, keeping at most
		// MaxOpponents * 5 = 25; with 23 stored and 5 added, the first 3 are removed.
		RmcDaoAPI.RankSaveData.OpponentHistory.AddRange( playerIDs);
		const uint limitNum = (RmcParams.MaxOpponents * 5);
		
		int count = RmcDaoAPI.RankSaveData.OpponentHistory.Count;
		int removed = count - (int)limitNum;
		if(removed > 0) {
			RmcDaoAPI.RankSaveData.OpponentHistory.RemoveRange(0, removed);
		}
	}

	public static IEnumerator SearchAndSaveOpponentsRoutine(
		uint gradeID, uint position, 
		System.Action<Dictionary<uint, RmcOpponentModel>> getOppponentDictCallback = null) {

		RmcSearchOpponentsJobCreator searchOpponentJobCreator = 
			new RmcSearchOpponentsJobCreator(gradeID, position);

		// The callback is handed to the job creator, which decides when it is invoked.
		IJob searchOpponentsJob = searchOpponentJobCreator.Create(getOppponentDictCallback);
		JobManager.Run( searchOpponentsJob);


		// Yields null until the job reports done; the routine returns no result of its own.
		while( searchOpponentsJob.IsDone == false) {
			yield return null;
		}
	}
}

}
