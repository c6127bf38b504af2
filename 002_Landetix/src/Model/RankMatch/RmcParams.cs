/*
 * Collects rank-match settings. Fixed counts, storage keys and path formats are compile-time
 * constants or string builders. Most tuning values are read from RmcDaoAPI.MiscData by name on
 * every access, so they follow whatever master data is loaded at that moment, and nothing here
 * caches them.
 */
using TeldaRel.Localize;

namespace Landetix.Model.RankMatch {

	/// <summary>
	/// ゲーム内で使うパラメータをここにまとめる
	/// </summary>
public static class RmcParams {

	/// <summary>
	/// Number of opponent spots: spot IDs run from 1 to this value, and the opponent history keeps
	/// five times this many IDs.
	/// </summary>
	public const uint MaxOpponents			 			= 5;
	/// <summary>
	/// Matches the member count below which GetLeaguePosition fetches league members again.
	/// </summary>
	public const uint DefaultLeagueMemberNum 			= 10;

	// keys for byte array stored
	public const string BattleInitParamDataKey			= "RankMatch.BattleInitParam";
	public const string BattleResultDataKey				= "RankMatch.BattleResult";
	public const string LastPositionUpdateTimeKey		= "RankMatch.LastPositionUpdateTime";
	public const string RankingPositionInfoKey			= "RankMatch.RankingPositionInfoKey";

	public static string SpotNameBySpotID( uint spotID) {
		// Builds a localization key from the spot ID, such as rmc.spot_name_3 for spot 3.
		return Text.Get( string.Format( "rmc.spot_name_{0}", spotID));
	}

	public static int SakashoPlayerID {
		get {
			// Read from the login setting on each access; GetUserPosition uses it to find the
			// local player's ranking.
			return SakashoLoginSetting.PlayerId;
		}
	}

	public static string TitleLogoTexturePath( int eventID) {
		// The event ID is inserted as is, giving Textures/RankMatch/Title/EventTitle7.png for
		// event 7.
		return string.Format(
				"Textures/RankMatch/Title/EventTitle{0}.png", eventID);
	}

	#region ランマ定数csvから取得した値

	public static uint BattlePoint1st { 
		get {
			// Each getter looks up the master-data key spelled the same as its property name.
			return RmcDaoAPI.MiscData.GetParamUint( "BattlePoint1st");
		}
	}
	public static uint BattlePoint2nd { 
		get {
			return RmcDaoAPI.MiscData.GetParamUint( "BattlePoint2nd");
		}
	}
	public static uint BattlePoint3rd { 
		get {
			return RmcDaoAPI.MiscData.GetParamUint( "BattlePoint3rd");
		}
	}
	public static uint BattlePoint4th { 
		get {
			return RmcDaoAPI.MiscData.GetParamUint( "BattlePoint4th");
		}
	}
	public static uint BattlePoint5th { 
		get {
			return RmcDaoAPI.MiscData.GetParamUint( "BattlePoint5th");
		}
	}
	
	/// <summary>
	///ランマ定数マスタ記載のボーナス抽選を計算する上下コードの基準値.
	/// </summary>
	public static uint BonusPointDefeatFinalOpponent {
		get {
			return RmcDaoAPI.MiscData.GetParamUint( "BonusPointDefeatFinalOpponent");
		}
	}
	
	/// <summary>
	/// 通常時間帯のボーナスポイント倍率
	/// </summary>
	public static float BonusPointRateInNormalTime {
		get {
			return RmcDaoAPI.MiscData.GetParamFloat( "BonusPointRateInNormalTime");
		}
	}
	
	
	/// <summary>
	/// フィーバー時間帯のボーナスポイント倍率
	/// </summary>
	public static float BonusPointRateInFeverTime {
		get {
			return RmcDaoAPI.MiscData.GetParamFloat( "BonusPointRateInFeverTime");
		}
	}
	
	/// <summary>
	/// 落ちた分そのまま減点。0.0~1.0の数値。チェーンは初期化
	/// ガチバトルは-50
	/// </summary>
	public static float LosePointRateWhenDefeated {
		get {
			return  RmcDaoAPI.MiscData.GetParamFloat( "LosePointRateWhenDefeated");
		}
	}
	
	/// <summary>
	/// 昇格に必要なポイント
	/// </summary>
	public static float BorderToRankUp {
		get {
			// GetGradeChange compares each player's points with this; a total at or below it
			// demotes or holds the player whatever the position.
			return RmcDaoAPI.MiscData.GetParamFloat( "BorderToRankUp");
		}
	}
	
	/// <summary>
	/// 集計開始時間の何時間前から、ランキングが隠される
	/// </summary>
	public static long HideRankingTime {
		get {
			return RmcDaoAPI.MiscData.GetParamLong( "HideRankingTime");
		}
	}
	
	/// <summary>
	/// どのタイミングで集計中なのかを表示させるか
	/// </summary>
	public static long CloudyTimeLength {
		get {
			return RmcDaoAPI.MiscData.GetParamLong( "CloudyTimeLength");
		}
	}

	public static long RemainingTimeToGoNextBattle {
		get {
			return RmcDaoAPI.MiscData.GetParamLong( "RemainingTimeToGoNextBattle");
		}
	}

	// ランマ定数マスタ記載の１ターンごとのHP回復割合
	public static float HPRecoveryRateForOneTurn {
		get {
			return RmcDaoAPI.MiscData.GetParamFloat( "HPRecoveryRateForOneTurn");	
		}
	}
	
	public static int RivalNum { 
		get {
			// Read as an int, unlike the float and long getters, so the stored value must parse
			// for the type requested.
			return RmcDaoAPI.MiscData.GetParamInt( "RivalNum");	
		}
	}
	public static int RivalNumInFeverTime { 
		get {
			return RmcDaoAPI.MiscData.GetParamInt( "RivalNumInFeverTime");	
		}
	}
	public static int BattlePowerToGoNewRound { 
		get {
			return RmcDaoAPI.MiscData.GetParamInt( "BattlePowerToGoNewRound");	
		}
	}
	public static int BattlePowerToBoost { 
		get {
			return RmcDaoAPI.MiscData.GetParamInt( "BattlePowerToBoost");	
		}
	}

	public static int DisplayGradeUpperLimit { 
		get {
			return RmcDaoAPI.MiscData.GetParamInt( "DisplayGradeUpperLimit");	
		}
	}
	
	public static long UpdateBoumaruMasterIntervalTime {
		get {
			return RmcDaoAPI.MiscData.GetParamLong( "UpdateBoumaruMasterIntervalTime");	
		}
	}

	public static long StartGatheringPointTime {
		get {
			return RmcDaoAPI.MiscData.GetParamLong( "StartGatheringPointTime");	
		}
	}

	#endregion
}


}
