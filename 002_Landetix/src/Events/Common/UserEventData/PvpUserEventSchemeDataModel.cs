/*
 * Keeps the PvP part of one user's event data in typed fields and mirrors every change into a
 * shared dictionary. Initialize takes a UserEventDataEntry and picks the nested dictionary stored
 * under the Pvp type's name. It copies each known key into a field and writes defaults for keys
 * that are absent. After that, each property setter updates its field, writes the value under a
 * fixed key in that dictionary, and reassigns the entry's Data to itself, so any work done by the
 * entry's Data setter runs after each change. Initialize must run before any property, helper
 * method or ToString, since each of them reads the entry or the dictionary it sets up.
 */
using System.Collections.Generic;

using Landetix.Events.Schemes;
using Landetix.Dao.PlayerData;

namespace Landetix.Events.Common.UserEventData
{
    /// <summary>
	/// PvPユーザーイベントスキーマデータモデル
	/// </summary>
    public class PvpUserEventSchemeDataModel : IUserEventSchemeDataModel
    {
        // ユーザー状態タイプ
        public enum UserStateType
        {
            // Null
            Null = 0,
            
            // 初期化済み
            Initialized = 1
        }

        // 初期化状態タイプ
        public enum InitStateType
        {
            // Null
            Null = 0,
            
            // レーティングプロフィールの初期化済み
            Rating = 1,
            
            // 対戦相手の初期化済み
            Opponents = 2
        }

        // バトル状態タイプ
        public enum BattleStateType
        {
            // Null
            Null = 0,

            // バトル前 (the same state under the name the event background reads)
            NotBeganBattle = Null,

            // バトル中
            Battle = 1,

            // バトル終了
            BattleFinished = 2,

            // 結果処理済み
            ResultProcessed = 3
        }

        // フィールド
		// ゲームデータキー
		private string key;

		// イベントユーザーデータエントリ
        private UserEventDataEntry userEventData;

		// データ
		private Dictionary<string, object> data;

		// ユーザー状態
		private PvpUserEventSchemeDataModel.UserStateType userState;

		// 初期化状態
		private PvpUserEventSchemeDataModel.InitStateType initState;

		// チュートリアルタイプ
		private List<object> completedTutorialTypes;

		// バトル状態タイプ
		private PvpUserEventSchemeDataModel.BattleStateType battleState;

		// バトル回数
		private int battleCount;

		// 勝利回数
		private int winCount;

		// 連続勝利回数
		private int consecutiveWinCount;

		// 初期レーティング
		private int initialRating;

		// 訪問回数
		private int visitCount;

		// 最終訪問日時
		private long? lastVisitAt;

		// 最終バトル日時
		private long? lastBattleAt;

		// 最初のバトル日時
		private long? firstBattleAt;

		// 古い対戦ログを削除済みかどうか
		private bool hasPurgedOldBattleLog;

		// バトルスキップ
		private bool skipBattle;

		// 対戦相手のレイアウトパターン
		private int opponentLayoutPattern;

		// 対戦相手の更新日時
		private long opponentsUpdatedAt;

		// 対戦相手
		private List<Dictionary<string, object>> opponents;

		// 最後に対戦した相手
		private Dictionary<string, object> lastOpponent;

		// バトル後の最後に対戦した相手の内部レーティング値
		private int lastOpponentInternalRatingAfterBattle;

		// 最後に対戦した相手のバトル前後のレーティング値の差
		private int? lastOpponentRatingDiff;

		// バトル後の最大レーティング値
		private int lastDispMaximumRatingAfterBattle;

		// プレイヤーのスキルゲージ重みづけ
		private List<object> playerSkillGaugeWeights;

		// 最後のプレイヤーのスキルゲージ重みづけ
		private List<object> lastPlayerSkillGaugeWeights;

		// 対戦相手のスキルゲージ重みづけ
		private List<object> opponentSkillGaugeWeights;

		// 最後の対戦相手のスキルゲージ重みづけ
		private List<object> lastOpponentSkillGaugeWeights;

		// プレイヤーの最後のスキルゲージ
		private List<object> lastPlayerSkillGauges;

		// 最後の対戦相手のスキルゲージ
		private List<object> lastOpponentSkillGauges;

		// プレイヤーの最後の攻撃順スコア
		private List<object> lastPlayerAttackOrderScores;

		// 対戦相手の最後の攻撃順スコア
		private List<object> lastOpponentAttackOrderScores;

		// 回復アイテムの消費回数
		private Dictionary<string, object> consumedRecoverBattlePowerItemCount;

		// 最後に消費したバトルパワー値
		private int lastConsumedBattlePower;

		// 最後に消費後のバトルパワー値
		private int lastBattlePowerAfterConsumed;

		// 最後のプレイヤーの残りのライフ値
		private uint lastRemainingLifeOfPlayer;

		// 最後の対戦相手の残りのライフ値
		private uint lastRemainingLifeOfOpponent;

		// 最後のコンボスキル
		private string lastComboSkill;

		// バトル用ランダムシード値（防御側）
		private int battleRandomSeed;

		// 現在の対戦相手ユーザーID
		private uint currentOpponentUserID;

		// プレイヤーの勝敗
		private bool didPlayerWin;

        // プロパティ
        // イベントID
        public int EventID
        {
            // Read from the entry rather than from the PvP dictionary, so this value has no stored
            // key and no setter here.
            get {
                return this.userEventData.EventID;
            }
        }

		// ユーザー状態
		public PvpUserEventSchemeDataModel.UserStateType UserState {
			get {
				return this.userState;
			}
			// Every setter in this class takes the same three steps in this order: update the
			// field, write the value into the shared PvP dictionary, then reassign the entry's
			// Data to itself. Skipping the last step would change the dictionary without anything
			// on the entry's side running.
			set {
				this.userState = value;
				// Stored as the plain int value of the enum rather than the enum itself, and
				// Initialize reads it back by parsing that number's text.
				this.data["UserState"] = (int) this.userState;
				// Passes Data back through the entry's own property; the value is the same object,
				// so only the side effect of the assignment matters here.
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 初期化状態
		public PvpUserEventSchemeDataModel.InitStateType InitState {
			get {
				return this.initState;
			}
			set {
				this.initState = value;
				// Null is 0, Rating is 1 and Opponents is 2, so the saved number is one of these
				// three unless a caller casts some other int to this enum.
				this.data["InitState"] = (int) this.initState;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// チュートリアルタイプ
		public List<object> CompletedTutorialTypes {
			get {
				return this.completedTutorialTypes;
			}
			set {
				this.completedTutorialTypes = value;
				// Null and an empty list are both treated as no completed tutorials: the key is
				// removed instead of storing an empty list, and Initialize rebuilds an empty list
				// when the key is missing.
				if (this.completedTutorialTypes != null && this.completedTutorialTypes.Count > 0) {
					// Stores the same list object, so later in-place changes also show up in the
					// dictionary, but they do not reassign Data. AddCompletedTutorialType goes
					// back through this setter for that reason.
					this.data["CompletedTutorialTypes"] = this.completedTutorialTypes;

				} else {
					this.data.Remove("CompletedTutorialTypes");
				}

				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// バトル状態タイプ
		public PvpUserEventSchemeDataModel.BattleStateType BattleState {
			get {
				return this.battleState;
			}
			set {
				this.battleState = value;
				// NotBeganBattle shares the value 0 with Null, so either name stores 0, and a test
				// against either one matches a model that has not entered battle.
				this.data["BattleState"] = (int) this.battleState;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// バトル回数
		public int BattleCount {
			get {
				return this.battleCount;
			}
			set {
				// Accepts any int, negatives included; no relation to WinCount or
				// ConsecutiveWinCount is checked here, so each counter has to be set on its own.
				this.battleCount = value;
				this.data["BattleCount"] = this.battleCount;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 勝利回数
		public int WinCount {
			get {
				return this.winCount;
			}
			set {
				this.winCount = value;
				this.data["WinCount"] = this.winCount;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 連続勝利回数
		public int ConsecutiveWinCount {
			get {
				return this.consecutiveWinCount;
			}
			set {
				this.consecutiveWinCount = value;
				this.data["ConsecutiveWinCount"] = this.consecutiveWinCount;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 初期レーティング
		public int InitialRating {
			get {
				return this.initialRating;
			}
			set {
				// A missing key loads as 0 through this setter, so a fresh model saves an
				// InitialRating of 0 rather than leaving the key out.
				this.initialRating = value;
				this.data["InitialRating"] = this.initialRating;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 訪問回数
		public int VisitCount {
			get {
				return this.visitCount;
			}
			set {
				this.visitCount = value;
				this.data["VisitCount"] = this.visitCount;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 最終訪問日時
		public long? LastVisitAt {
			get {
				return this.lastVisitAt;
			}
			set {
				this.lastVisitAt = value;
				// A null timestamp removes the key instead of storing null, so a cleared value and
				// one never set look the same to Initialize, which leaves the field null in both
				// cases.
				if (value == null) {
					this.data.Remove("LastVisitAt");

				} else {
					// The value is non-null here, so the long? boxes as a plain long, which
					// Initialize reads back with long.Parse.
					this.data["LastVisitAt"] = this.lastVisitAt;
				}
				
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 最終バトル日時
		public long? LastBattleAt {
			get {
				return this.lastBattleAt;
			}
			set {
				this.lastBattleAt = value;
				// Same rule as LastVisitAt: null removes the key, and any other value is stored as
				// a long.
				if (value == null) {
					this.data.Remove("LastBattleAt");

				} else {
					this.data["LastBattleAt"] = this.lastBattleAt;
				}
				
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 最初のバトル日時
		public long? FirstBattleAt {
			get {
				return this.firstBattleAt;
			}
			set {
				this.firstBattleAt = value;
				// Same null rule as the other timestamps, so clearing this value removes its key.
				if (value == null) {
					this.data.Remove("FirstBattleAt");

				} else {
					this.data["FirstBattleAt"] = this.firstBattleAt;
				}
				
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 古い対戦ログを削除済みかどうか
		public bool HasPurgedOldBattleLog {
			get {
				return this.hasPurgedOldBattleLog;
			}
			set {
				this.hasPurgedOldBattleLog = value;
				// The saved key is PurgedOldBattleLog, not the property name; Initialize reads the
				// same key, so the two have to change together.
				this.data["PurgedOldBattleLog"] = this.hasPurgedOldBattleLog;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// バトルスキップ
		public bool SkipBattle {
			get {
				return this.skipBattle;
			}
			set {
				this.skipBattle = value;
				// Stored as a bool, whose text True or False is what bool.Parse in Initialize
				// expects.
				this.data["SkipBattle"] = this.skipBattle;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 対戦相手のレイアウトパターン
		public int OpponentLayoutPattern {
			get {
				return this.opponentLayoutPattern;
			}
			set {
				this.opponentLayoutPattern = value;
				this.data["OpponentLayoutPattern"] = this.opponentLayoutPattern;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 対戦相手の更新日時
		public long OpponentsUpdatedAt {
			get {
				return this.opponentsUpdatedAt;
			}
			set {
				this.opponentsUpdatedAt = value;
				// Unlike the nullable timestamps, this is a plain long, so there is no unset
				// state; a missing key loads as 0 and is written back as 0.
				this.data["OpponentsUpdatedAt"] = this.opponentsUpdatedAt;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 対戦相手
		public List<Dictionary<string, object>> Opponents {
			get {
				return this.opponents;
			}
			set {
				this.opponents = value;
				// Null and an empty list both remove the key, which matches Initialize creating an
				// empty list when the key is absent.
				if (value == null || value.Count == 0) {
					this.data.Remove("Opponents");

				} else {
					// Copies the entries into a new List<object> because Initialize reads this key
					// back with "as List<object>"; a List<Dictionary<string, object>> would not
					// pass that cast, since generic lists are not covariant.
					List<object> opponentsObj = new List<object>();
					this.opponents.ForEach(delegate(Dictionary<string, object> dict) {
						opponentsObj.Add(dict);
					});

					// The stored list is a separate copy, so adding or removing opponents on the
					// list returned by the getter does not reach the dictionary until this setter
					// runs again. The dictionaries inside are still shared between the two lists.
					this.data["Opponents"] = opponentsObj;
				}
				
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 最後に対戦した相手
		public Dictionary<string, object> LastOpponent {
			get {
				return this.lastOpponent;
			}
			set {
				this.lastOpponent = value;
				// A null opponent removes the key; Initialize then keeps the field null.
				if (value == null) {
					this.data.Remove("LastOpponent");

				} else {
					// Stored by reference, so edits to this dictionary after assignment also show
					// up in the saved data, but without reassigning Data.
					this.data["LastOpponent"] = this.lastOpponent;
				}
				
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// バトル後の最後に対戦した相手の内部レーティング値
		public int LastOpponentInternalRatingAfterBattle {
			get {
				return this.lastOpponentInternalRatingAfterBattle;
			}
			set {
				this.lastOpponentInternalRatingAfterBattle = value;
				this.data["LastOpponentInternalRatingAfterBattle"] = this.lastOpponentInternalRatingAfterBattle;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 最後に対戦した相手のバトル前後のレーティング値の差
		public int? LastOpponentRatingDiff {
			get {
				return this.lastOpponentRatingDiff;
			}
			set {
				this.lastOpponentRatingDiff = value;
				if (value == null) {
					this.data.Remove("LastOpponentRatingDiff");
					
				} else {
					// Stores the plain int from Value rather than the nullable, so Initialize can
					// parse it straight back with int.Parse.
					this.data["LastOpponentRatingDiff"] = this.lastOpponentRatingDiff.Value;
				}
				
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// バトル後の最大レーティング値
		public int LastDispMaximumRatingAfterBattle {
			get {
				return this.lastDispMaximumRatingAfterBattle;
			}
			set {
				// A plain int with no unset state; a missing key loads and saves as 0.
				this.lastDispMaximumRatingAfterBattle = value;
				this.data["LastDispMaximumRatingAfterBattle"] = this.lastDispMaximumRatingAfterBattle;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// プレイヤーのスキルゲージ重みづけ
		public List<object> PlayerSkillGaugeWeights {
			get {
				return this.playerSkillGaugeWeights;
			}
			set {
				this.playerSkillGaugeWeights = value;
				// The gauge weight, gauge and attack order score lists all follow this rule: null
				// removes the key, and any other list, empty ones included, is stored by
				// reference. This differs from CompletedTutorialTypes and Opponents, where an
				// empty list also removes the key.
				if (value == null) {
					this.data.Remove("PlayerSkillGaugeWeights");

				} else {
					this.data["PlayerSkillGaugeWeights"] = this.playerSkillGaugeWeights;
				}
				
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 最後のプレイヤーのスキルゲージ重みづけ
		public List<object> LastPlayerSkillGaugeWeights {
			get {
				return this.lastPlayerSkillGaugeWeights;
			}
			set {
				this.lastPlayerSkillGaugeWeights = value;
				if (value == null) {
					this.data.Remove("LastPlayerSkillGaugeWeights");

				} else {
					this.data["LastPlayerSkillGaugeWeights"] = this.lastPlayerSkillGaugeWeights;
				}
				
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 対戦相手のスキルゲージ重みづけ
		public List<object> OpponentSkillGaugeWeights {
			get {
				return this.opponentSkillGaugeWeights;
			}
			set {
				this.opponentSkillGaugeWeights = value;
				if (value == null) {
					this.data.Remove("OpponentSkillGaugeWeights");

				} else {
					this.data["OpponentSkillGaugeWeights"] = this.opponentSkillGaugeWeights;
				}
				
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 最後の対戦相手のスキルゲージ重みづけ
		public List<object> LastOpponentSkillGaugeWeights {
			get {
				return this.lastOpponentSkillGaugeWeights;
			}
			set {
				this.lastOpponentSkillGaugeWeights = value;
				if (value == null) {
					this.data.Remove("LastOpponentSkillGaugeWeights");

				} else {
					this.data["LastOpponentSkillGaugeWeights"] = this.lastOpponentSkillGaugeWeights;
				}
				
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// プレイヤーの最後のスキルゲージ
		public List<object> LastPlayerSkillGauges {
			get {
				return this.lastPlayerSkillGauges;
			}
			set {
				this.lastPlayerSkillGauges = value;
				if (value == null) {
					this.data.Remove("LastPlayerSkillGauges");

				} else {
					this.data["LastPlayerSkillGauges"] = this.lastPlayerSkillGauges;
				}
				
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 対戦相手の最後のスキルゲージ
		public List<object> LastOpponentSkillGauges {
			get {
				return this.lastOpponentSkillGauges;
			}
			set {
				this.lastOpponentSkillGauges = value;
				if (value == null) {
					this.data.Remove("LastOpponentSkillGauges");

				} else {
					this.data["LastOpponentSkillGauges"] = this.lastOpponentSkillGauges;
				}
				
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// プレイヤーの最後の攻撃順スコア
		public List<object> LastPlayerAttackOrderScores {
			get {
				return this.lastPlayerAttackOrderScores;
			}
			set {
				this.lastPlayerAttackOrderScores = value;
				if (value == null) {
					this.data.Remove("LastPlayerAttackOrderScores");

				} else {
					this.data["LastPlayerAttackOrderScores"] = this.lastPlayerAttackOrderScores;
				}
				
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 対戦相手の最後の攻撃順スコア
		public List<object> LastOpponentAttackOrderScores {
			get {
				return this.lastOpponentAttackOrderScores;
			}
			set {
				this.lastOpponentAttackOrderScores = value;
				if (value == null) {
					this.data.Remove("LastOpponentAttackOrderScores");

				} else {
					this.data["LastOpponentAttackOrderScores"] = this.lastOpponentAttackOrderScores;
				}
				
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 回復アイテムの消費回数
		public Dictionary<string, object> ConsumedRecoverBattlePowerItemCount {
			get {
				return this.consumedRecoverBattlePowerItemCount;
			}
			set {
				this.consumedRecoverBattlePowerItemCount = value;
				// The dictionary maps a recovery amount's text to a use count, as
				// IncrementConsumedRecoverBattlePowerItemCount builds it. Null removes the key,
				// and any other dictionary is stored by reference.
				if (value == null) {
					this.data.Remove("ConsumedRecoverBattlePowerItemCount");

				} else {
					this.data["ConsumedRecoverBattlePowerItemCount"] = this.consumedRecoverBattlePowerItemCount;
				}
				
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 最後に消費したバトルパワー値
		public int LastConsumedBattlePower {
			get {
				return this.lastConsumedBattlePower;
			}
			set {
				this.lastConsumedBattlePower = value;
				this.data["LastConsumedBattlePower"] = this.lastConsumedBattlePower;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 最後に消費後のバトルパワー値
		public int LastBattlePowerAfterConsumed {
			get {
				return this.lastBattlePowerAfterConsumed;
			}
			set {
				this.lastBattlePowerAfterConsumed = value;
				this.data["LastBattlePowerAfterConsumed"] = this.lastBattlePowerAfterConsumed;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 最後のプレイヤーの残りのライフ値
		public uint LastRemainingLifeOfPlayer {
			get {
				return this.lastRemainingLifeOfPlayer;
			}
			set {
				this.lastRemainingLifeOfPlayer = value;
				// Stored as a uint, and Initialize reads it with uint.Parse, so the saved text
				// must be a non-negative number that fits in 32 bits.
				this.data["LastRemainingLifeOfPlayer"] = this.lastRemainingLifeOfPlayer;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 最後の対戦相手の残りのライフ値
		public uint LastRemainingLifeOfOpponent {
			get {
				return this.lastRemainingLifeOfOpponent;
			}
			set {
				this.lastRemainingLifeOfOpponent = value;
				this.data["LastRemainingLifeOfOpponent"] = this.lastRemainingLifeOfOpponent;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 最後のコンボスキル
		public string LastComboSkill {
			get {
				return this.lastComboSkill;
			}
			set {
				this.lastComboSkill = value;
				// Unlike the other reference values, null is not removed here. It is written into
				// the dictionary as a null value, and Initialize keeps that stored null as null.
				this.data["LastComboSkill"] = this.lastComboSkill;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// バトル用ランダムシード値（防御側）
		public int BattleRandomSeed {
			get {
				return this.battleRandomSeed;
			}
			set {
				this.battleRandomSeed = value;
				// Any int is accepted and stored as it is; a missing key loads as 0 and is saved
				// as 0.
				this.data["BattleRandomSeed"] = this.battleRandomSeed;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// 現在の対戦相手ユーザーID
		public uint CurrentOpponentUserID {
			get {
				return this.currentOpponentUserID;
			}
			set {
				this.currentOpponentUserID = value;
				// A missing key loads as 0 and saves as 0, so 0 is what a fresh model holds before
				// any opponent is set.
				this.data["CurrentOpponentUserID"] = this.currentOpponentUserID;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

		// プレイヤーの勝敗
		public bool DidPlayerWin {
			get {
				return this.didPlayerWin;
			}
			set {
				this.didPlayerWin = value;
				// A missing key loads as false and is written back, so a fresh model always has
				// this key after Initialize.
				this.data["DidPlayerWin"] = this.didPlayerWin;
				this.userEventData.Data = this.userEventData.Data;
			}
		}

        // パブリックメソッド
        // 初期化
        public void Initialize(UserEventDataEntry userEventData)
        {
            // ゲームデータキー
            this.key = typeof(Pvp).Name;
            
            // イベントユーザーデータ格納用オブジェクト
            this.userEventData = userEventData;

            // データ
            this.data = ((Dictionary<string, object>) this.userEventData.Data)[this.key] as Dictionary<string, object>;

            // ユーザー状態
            if (this.data.ContainsKey("UserState")) {
                // From here each key takes one of two paths. A stored value is parsed from its
                // text straight into the field, with no write back. A missing key goes through the
                // property setter, which writes the default into the dictionary and reassigns
                // Data. This requires that the entry's Data is a dictionary holding a dictionary
                // under the Pvp type's name; otherwise the lookup above throws, or leaves data
                // null and the first ContainsKey throws.
                this.userState = (PvpUserEventSchemeDataModel.UserStateType) int.Parse(this.data["UserState"].ToString());
            } else {
                // Uses the setter rather than the field, so the default 0 is saved into the
                // dictionary and Data is reassigned; the scalar defaults below work the same way.
                this.UserState = PvpUserEventSchemeDataModel.UserStateType.Null;
            }
            
            // 初期化状態
            if (this.data.ContainsKey("InitState")) {
                // Parsing the text accepts the value however the store boxed it, an int or a long,
                // as long as the text is a plain integer; for example, a stored long 2 gives the
                // text "2", then 2, then Opponents.
                this.initState = (PvpUserEventSchemeDataModel.InitStateType) int.Parse(this.data["InitState"].ToString());
            } else {
                this.InitState = PvpUserEventSchemeDataModel.InitStateType.Null;
            }
            
            // チュートリアルタイプ
            if (this.data.ContainsKey("CompletedTutorialTypes")) {
                // Taken by reference, so the field and the dictionary share one list; a stored
                // value that is not a List<object> makes the field null.
                this.completedTutorialTypes = this.data["CompletedTutorialTypes"] as List<object>;

            } else {
                // An empty list makes the setter remove the key, so a fresh model has no
                // CompletedTutorialTypes key but an empty, non-null field.
                this.CompletedTutorialTypes = new List<object>();
            }
            
            // バトル状態
            if (this.data.ContainsKey("BattleState")) {
                // For example, a stored 3 loads as ResultProcessed, and a stored 0 as Null, which
                // is also NotBeganBattle.
                this.battleState = (PvpUserEventSchemeDataModel.BattleStateType) int.Parse(this.data["BattleState"].ToString());
            } else {
                this.BattleState = PvpUserEventSchemeDataModel.BattleStateType.Null;
            }
            
            // バトル回数
            if (this.data.ContainsKey("BattleCount")) {
                this.battleCount = int.Parse(this.data["BattleCount"].ToString());
            } else {
                this.BattleCount = 0;
            }
            
            // 勝利回数
            if (this.data.ContainsKey("WinCount")) {
                this.winCount = int.Parse(this.data["WinCount"].ToString());
            } else {
                this.WinCount = 0;
            }

            // 連続勝利回数
            if (this.data.ContainsKey("ConsecutiveWinCount")) {
                this.consecutiveWinCount = int.Parse(this.data["ConsecutiveWinCount"].ToString());
            } else {
                this.ConsecutiveWinCount = 0;
            }
            
            // 初期レーティング
            if (this.data.ContainsKey("InitialRating")) {
                this.initialRating = int.Parse(this.data["InitialRating"].ToString());
            } else {
                this.InitialRating = 0;
            }
            
            // 訪問回数
            if (this.data.ContainsKey("VisitCount")) {
                this.visitCount = int.Parse(this.data["VisitCount"].ToString());
            } else {
                this.VisitCount = 0;
            }
            
            // 最終訪問日時
            if (this.data.ContainsKey("LastVisitAt")) {
                // A missing key calls the setter with null, which only removes a key that is
                // already absent and leaves the field null; no default time is written.
                this.lastVisitAt = long.Parse(this.data["LastVisitAt"].ToString());
            } else {
                this.LastVisitAt = null;
            }

            // 最終バトル日時
            if (this.data.ContainsKey("LastBattleAt")) {
                this.lastBattleAt = long.Parse(this.data["LastBattleAt"].ToString());
            } else {
                this.LastBattleAt = null;
            }

            // 最初のバトル日時
            if (this.data.ContainsKey("FirstBattleAt")) {
                this.firstBattleAt = long.Parse(this.data["FirstBattleAt"].ToString());
            } else {
                this.FirstBattleAt = null;
            }

            // 古い対戦ログを削除済みかどうか
            if (this.data.ContainsKey("PurgedOldBattleLog")) {
                // Read under the PurgedOldBattleLog key, matching the setter; bool.Parse takes the
                // True or False text that a stored bool produces.
                this.hasPurgedOldBattleLog = bool.Parse(this.data["PurgedOldBattleLog"].ToString());
            } else {
                this.HasPurgedOldBattleLog = false;
            }

            // バトルスキップ
            if (this.data.ContainsKey("SkipBattle")) {
                this.skipBattle = bool.Parse(this.data["SkipBattle"].ToString());
            } else {
                this.SkipBattle = false;
            }
            
            // 対戦相手のレイアウトパターン
            if (this.data.ContainsKey("OpponentLayoutPattern")) {
                this.opponentLayoutPattern = int.Parse(this.data["OpponentLayoutPattern"].ToString());
            } else {
                this.OpponentLayoutPattern = 0;
            }
            
            // 対戦相手の更新日時
            if (this.data.ContainsKey("OpponentsUpdatedAt")) {
                // A missing key loads as 0 through the setter, so the saved data then holds 0 for
                // the update time.
                this.opponentsUpdatedAt = long.Parse(this.data["OpponentsUpdatedAt"].ToString());
            } else {
                this.OpponentsUpdatedAt = 0;
            }

            // 対戦相手
            if (this.data.ContainsKey("Opponents")) {
                // The stored list holds objects, so each entry is cast back to a dictionary in a
                // new typed list. Entries that are not dictionaries become null items, and the
                // field no longer shares the stored list object.
                List<object> opponentsObj = this.data["Opponents"] as List<object>;
                List<Dictionary<string, object>> opponents = new List<Dictionary<string, object>>();
                opponentsObj.ForEach(delegate(object opponent) {
                    opponents.Add(opponent as Dictionary<string, object>);
                });

                this.opponents = opponents;

            } else {
                // The setter removes the key for an empty list, so a fresh model has an empty,
                // non-null Opponents list and nothing stored.
                this.Opponents = new List<Dictionary<string, object>>();
            }

            // 最後に対戦した相手
            if (this.data.ContainsKey("LastOpponent")) {
                // Shared by reference with the stored value; a value that is not a dictionary
                // loads as null.
                this.lastOpponent = this.data["LastOpponent"] as Dictionary<string, object>;
            } else {
                this.LastOpponent = null;
            }
            
            // バトル後の最後に対戦した相手の内部レーティング値
            if (this.data.ContainsKey("LastOpponentInternalRatingAfterBattle")) {
                this.lastOpponentInternalRatingAfterBattle = int.Parse(this.data["LastOpponentInternalRatingAfterBattle"].ToString());
            } else {
                this.LastOpponentInternalRatingAfterBattle = 0;
            }

            // 最後に対戦した相手のバトル前後のレーティング値の差
            if (this.data.ContainsKey("LastOpponentRatingDiff")) {
                // The parsed int is widened to int?, so a present key always gives a value, and
                // only a missing key leaves the field null.
                this.lastOpponentRatingDiff = int.Parse(this.data["LastOpponentRatingDiff"].ToString());
            } else {
                this.LastOpponentRatingDiff = null;
            }

            // バトル後の最大レーティング値
            if (this.data.ContainsKey("LastDispMaximumRatingAfterBattle")) {
                this.lastDispMaximumRatingAfterBattle = int.Parse(this.data["LastDispMaximumRatingAfterBattle"].ToString());
            } else {
                this.LastDispMaximumRatingAfterBattle = 0;
            }

            // プレイヤーのスキルゲージ重みづけ
            if (this.data.ContainsKey("PlayerSkillGaugeWeights")) {
                // The gauge and score lists are taken by reference, and missing keys leave these
                // fields null, unlike CompletedTutorialTypes and Opponents, which become empty
                // lists when their keys are missing.
                this.playerSkillGaugeWeights = this.data["PlayerSkillGaugeWeights"] as List<object>;
            } else {
                this.PlayerSkillGaugeWeights = null;
            }
            
            // 最後のプレイヤーのスキルゲージ重みづけ
            if (this.data.ContainsKey("LastPlayerSkillGaugeWeights")) {
                this.lastPlayerSkillGaugeWeights = this.data["LastPlayerSkillGaugeWeights"] as List<object>;
            } else {
                this.LastPlayerSkillGaugeWeights = null;
            }

            // 対戦相手のスキルゲージ重みづけ
            if (this.data.ContainsKey("OpponentSkillGaugeWeights")) {
                this.opponentSkillGaugeWeights = this.data["OpponentSkillGaugeWeights"] as List<object>;
            } else {
                this.OpponentSkillGaugeWeights = null;
            }
            
            // 最後の対戦相手のスキルゲージ重みづけ
            if (this.data.ContainsKey("LastOpponentSkillGaugeWeights")) {
                this.lastOpponentSkillGaugeWeights = this.data["LastOpponentSkillGaugeWeights"] as List<object>;
            } else {
                this.LastOpponentSkillGaugeWeights = null;
            }

            // プレイヤーの最後のスキルゲージ
            if (this.data.ContainsKey("LastPlayerSkillGauges")) {
                this.lastPlayerSkillGauges = this.data["LastPlayerSkillGauges"] as List<object>;
            } else {
                this.LastPlayerSkillGauges = null;
            }
            
            // 対戦相手の最後のスキルゲージ
            if (this.data.ContainsKey("LastOpponentSkillGauges")) {
                this.lastOpponentSkillGauges = this.data["LastOpponentSkillGauges"] as List<object>;
            } else {
                this.LastOpponentSkillGauges = null;
            }

            // プレイヤーの最後の攻撃順スコア
            if (this.data.ContainsKey("LastPlayerAttackOrderScores")) {
                this.lastPlayerAttackOrderScores = this.data["LastPlayerAttackOrderScores"] as List<object>;
            } else {
                this.LastPlayerAttackOrderScores = null;
            }
            
            // 対戦相手の最後の攻撃順スコア
            if (this.data.ContainsKey("LastOpponentAttackOrderScores")) {
                this.lastOpponentAttackOrderScores = this.data["LastOpponentAttackOrderScores"] as List<object>;
            } else {
                this.LastOpponentAttackOrderScores = null;
            }

            // 回復アイテムの消費回数
            if (this.data.ContainsKey("ConsumedRecoverBattlePowerItemCount")) {
                // Shared by reference, so the increment helper edits the stored dictionary itself;
                // a missing key leaves the field null.
                this.consumedRecoverBattlePowerItemCount = this.data["ConsumedRecoverBattlePowerItemCount"] as Dictionary<string, object>;
            } else {
                this.ConsumedRecoverBattlePowerItemCount = null;
            }

            // 最後に消費したバトルパワー値
            if (this.data.ContainsKey("LastConsumedBattlePower")) {
                this.lastConsumedBattlePower = int.Parse(this.data["LastConsumedBattlePower"].ToString());
            } else {
                this.LastConsumedBattlePower = 0;
            }

            // 最後に消費後のバトルパワー値
            if (this.data.ContainsKey("LastBattlePowerAfterConsumed")) {
                this.lastBattlePowerAfterConsumed = int.Parse(this.data["LastBattlePowerAfterConsumed"].ToString());
            } else {
                this.LastBattlePowerAfterConsumed = 0;
            }
            
            // 最後のプレイヤーの残りのライフ値
            if (this.data.ContainsKey("LastRemainingLifeOfPlayer")) {
                // Both remaining life values are read with uint.Parse, matching the uint the
                // setters store.
                this.lastRemainingLifeOfPlayer = uint.Parse(this.data["LastRemainingLifeOfPlayer"].ToString());
            } else {
                this.LastRemainingLifeOfPlayer = 0;
            }
            
            // 最後の対戦相手の残りのライフ値
            if (this.data.ContainsKey("LastRemainingLifeOfOpponent")) {
                this.lastRemainingLifeOfOpponent = uint.Parse(this.data["LastRemainingLifeOfOpponent"].ToString());
            } else {
                this.LastRemainingLifeOfOpponent = 0;
            }

            // 最後のコンボスキル
            if (this.data.ContainsKey("LastComboSkill")) {
                // A stored null stays null, and any other value is turned into its text.
                this.lastComboSkill = (this.data["LastComboSkill"] == null) ? null : this.data["LastComboSkill"].ToString();
            } else {
                // A missing key sets the field directly, not through the setter, so string.Empty
                // is held in memory but nothing is written. An absent key therefore reads as an
                // empty string and a stored null reads as null.
                this.lastComboSkill = string.Empty;
            }
            
            // バトル用ランダムシード値（防御側）
            if (this.data.ContainsKey("BattleRandomSeed")) {
                this.battleRandomSeed = int.Parse(this.data["BattleRandomSeed"].ToString());
            } else {
                this.BattleRandomSeed = 0;
            }
            
            // 現在の対戦相手ユーザーID
            if (this.data.ContainsKey("CurrentOpponentUserID")) {
                // Read with uint.Parse to match the uint the setter stores; a missing key loads
                // and saves as 0.
                this.currentOpponentUserID = uint.Parse(this.data["CurrentOpponentUserID"].ToString());
            } else {
                this.CurrentOpponentUserID = 0;
            }

            // プレイヤーの勝敗
            if (this.data.ContainsKey("DidPlayerWin")) {
                // Read with bool.Parse from the stored bool's text, like the other flags.
                this.didPlayerWin = bool.Parse(this.data["DidPlayerWin"].ToString());
            } else {
                this.DidPlayerWin = false;
            }
        }
        
        // チュートリアルタイプを追加
        public bool AddCompletedTutorialType(int tutorialType)
        {
            // Returns false and changes nothing when the type is already listed, so repeated calls
            // add a type once. For example, with [1, 3], adding 3 returns false, and adding 2
            // gives [1, 3, 2] and returns true.
            if (this.CompletedTutorialTypeContains(tutorialType)) {
                return false;
            }

            // The field can be null if null was assigned through the property or a stored value
            // was not a List<object>, so a fresh list is made before adding.
            if (this.completedTutorialTypes == null) {
                this.completedTutorialTypes = new List<object>();
            }
            
            // Stored as a boxed int; the containment check compares text, so it still matches
            // entries that were loaded as other numeric types.
            this.completedTutorialTypes.Add(tutorialType);
            // Goes back through the setter so the key is written again, since it is removed while
            // the list is empty, and Data is reassigned. Adding to the list alone would do
            // neither.
            this.CompletedTutorialTypes = this.completedTutorialTypes;
           
            return true;
        }
        
        // チュートリアルタイプを含んでいるかどうか
        public bool CompletedTutorialTypeContains(int tutorialType)
        {
            // A null list counts as holding no types, so the add method goes on to create one.
            if (this.completedTutorialTypes == null) {
                return false;
            }
            
            // Compares the texts instead of the values because loaded entries may be boxed as a
            // different numeric type than int; for example, a stored long 5 and the int 5 both
            // give the text 5.
            object tutorialTypeObj = this.completedTutorialTypes.Find((object eachTutorialTypeObj) => {
                return (tutorialType.ToString() == eachTutorialTypeObj.ToString());
            });
            
            // Find returns null when nothing matches; a match is the element itself, which is
            // non-null, so any match maps to true.
            return (tutorialTypeObj == null) ? false : true;
        }
        
        // 回復アイテムの消費回数をインクリメント
        public void IncrementConsumedRecoverBattlePowerItemCount(int recoverAmount)
        {
            // Counts uses per recovery amount, keyed by the amount's text. It edits the current
            // dictionary in place when there is one, or starts a new one when the field is null.
            // For example, starting from null, 50 gives { 50 = 1 }, 50 again gives { 50 = 2 },
            // then 100 gives { 50 = 2, 100 = 1 }.
            Dictionary<string, object> countsDict = this.consumedRecoverBattlePowerItemCount;
            if (countsDict == null) {
                countsDict = new Dictionary<string, object>();
            }

            string recoverAmountStr = recoverAmount.ToString();
            if (countsDict.ContainsKey(recoverAmountStr)) {
                // The count is parsed from its text because a loaded value may not be a boxed int,
                // and the new count is written back as an int.
                int count = int.Parse(countsDict[recoverAmountStr].ToString());
                count++;
                countsDict[recoverAmountStr] = count;

            } else {
                countsDict[recoverAmountStr] = 1;
            }

            // Reassigns through the setter so a new dictionary gets its key and Data is
            // reassigned, even when only the existing dictionary was edited.
            this.ConsumedRecoverBattlePowerItemCount = countsDict;
        }

        // 回復アイテムの消費回数をクリア
        public void ClearConsumedRecoverBattlePowerItemCount()
        {
            // Null makes the setter remove the key, so the next increment starts from a new, empty
            // dictionary.
            this.ConsumedRecoverBattlePowerItemCount = null;
        }

        // 文字列化
        public override string ToString() 
        {
            // Each list is printed as [ a, b ], an empty list as [] and a null list as an empty
            // string, so the three cases stay apart in the output; for example, [1, 3] prints as [
            // 1, 3 ].
            string completedTutorialTypesStr = string.Empty;
            if (this.completedTutorialTypes != null) {
                List<string> completedTutorialTypeStrs = new List<string>();
                this.completedTutorialTypes.ForEach(delegate(object tutorialType) {
                    completedTutorialTypeStrs.Add(tutorialType.ToString());
                });
                
                completedTutorialTypesStr = (completedTutorialTypeStrs.Count == 0) ? "[]" : string.Format("[ {0} ]", string.Join(", ", completedTutorialTypeStrs.ToArray()));
            }
            
            // Same formatting as the tutorial types, applied to the player's last skill gauges.
            string lastPlayerSkillGaugesStr = string.Empty;
            if (this.lastPlayerSkillGauges != null) {
                List<string> lastPlayerSkillGaugeStrs = new List<string>();
                this.lastPlayerSkillGauges.ForEach(delegate(object gauge) {
                    lastPlayerSkillGaugeStrs.Add(gauge.ToString());
                });
                
                lastPlayerSkillGaugesStr = (lastPlayerSkillGaugeStrs.Count == 0) ? "[]" : string.Format("[ {0} ]", string.Join(", ", lastPlayerSkillGaugeStrs.ToArray()));
            }

            string lastOpponentSkillGaugesStr = string.Empty;
            if (this.lastOpponentSkillGauges != null) {
                List<string> lastOpponentSkillGaugeStrs = new List<string>();
                this.lastOpponentSkillGauges.ForEach(delegate(object gauge) {
                    lastOpponentSkillGaugeStrs.Add(gauge.ToString());
                });
                
                lastOpponentSkillGaugesStr = (lastOpponentSkillGaugeStrs.Count == 0) ? "[]" : string.Format("[ {0} ]", string.Join(", ", lastOpponentSkillGaugeStrs.ToArray()));
            }
            
            string lastPlayerAttackOrderScoresStr = string.Empty;
            if (this.lastPlayerAttackOrderScores != null) {
                List<string> lastPlayerAttackOrderScoreStrs = new List<string>();
                this.lastPlayerAttackOrderScores.ForEach(delegate(object score) {
                    lastPlayerAttackOrderScoreStrs.Add(score.ToString());
                });
                
                lastPlayerAttackOrderScoresStr = (lastPlayerAttackOrderScoreStrs.Count == 0) ? "[]" : string.Format("[ {0} ]", string.Join(", ", lastPlayerAttackOrderScoreStrs.ToArray()));
            }
            
            string lastOpponentAttackOrderScoresStr = string.Empty;
            if (this.lastOpponentAttackOrderScores != null) {
                List<string> lastOpponentAttackOrderScoreStrs = new List<string>();
                this.lastOpponentAttackOrderScores.ForEach(delegate(object score) {
                    lastOpponentAttackOrderScoreStrs.Add(score.ToString());
                });
                
                lastOpponentAttackOrderScoresStr = (lastOpponentAttackOrderScoreStrs.Count == 0) ? "[]" : string.Format("[ {0} ]", string.Join(", ", lastOpponentAttackOrderScoreStrs.ToArray()));
            }

            // The dictionary prints as { key = value, ... }, an empty one as {}, and null as an
            // empty string; the doubled braces in the format string give literal braces.
            string consumedRecoverBattlePowerItemCountStr = string.Empty;
            if (this.consumedRecoverBattlePowerItemCount != null) {
                List<string> countStrs = new List<string>();
                foreach (var pair in this.consumedRecoverBattlePowerItemCount) {
                    countStrs.Add(string.Format("{0} = {1}", pair.Key, pair.Value.ToString()));
                }

                consumedRecoverBattlePowerItemCountStr = (countStrs.Count == 0) ? "{}" : string.Format("{{ {0} }}", string.Join(", ", countStrs.ToArray()));
            }

            // There are 35 placeholders, 0 to 34, matched to the arguments by position, so adding
            // a field means changing both lists together. Opponents and LastOpponent are passed as
            // collections and print through their own ToString, which gives the type name rather
            // than the contents. The four skill gauge weight lists are left out, and null nullable
            // values print as empty text.
            return string.Format(
                                 "[PvpUserEventSchemeDataModel: EventID={0}, UserState={1}, InitState={2}, CompletedTutorialTypes={3}," +
                                 "BattleState={4}, BattleCount={5}, WinCount={6}, ConsecutiveWinCount={7}, InitialRating={8}, VisitCount={9}, LastVisitAt={10}, LastBattleAt={11}, FirstBattleAt={12}, HasPurgedOldBattleLog={13}, SkipBattle={14}, " +
                                 "OpponentLayoutPattern={15}, OpponentsUpdatedAt={16}, Opponents={17}, LastOpponent={18}, LastOpponentInternalRatingAfterBattle={19}, LastOpponentRatingDiff={20}, LastDispMaximumRatingAfterBattle={21}," +
                                 "LastPlayerSkillGauges={22}, LastOpponentSkillGauges={23}, LastPlayerAttackOrderScores={24}, LastOpponentAttackOrderScores={25}, ConsumedRecoverBattlePowerItemCount={26}, LastConsumedBattlePower={27}, LastBattlePowerAfterConsumed={28}, " +
                                 "LastRemainingLifeOfPlayer={29}, LastRemainingLifeOfOpponent={30}, LastComboSkill={31}, " +
                                 "BattleRandomSeed={32}, CurrentOpponentUserID={33}, DidPlayerWin={34}]", 
                                 this.EventID, this.UserState, this.InitState, completedTutorialTypesStr, 
                                 this.BattleState, this.BattleCount, this.WinCount, this.ConsecutiveWinCount, this.InitialRating, this.VisitCount, this.LastVisitAt, this.LastBattleAt, this.FirstBattleAt, this.HasPurgedOldBattleLog, this.SkipBattle, 
                                 this.OpponentLayoutPattern, this.OpponentsUpdatedAt, this.Opponents, this.LastOpponent, this.LastOpponentInternalRatingAfterBattle, this.LastOpponentRatingDiff, this.LastDispMaximumRatingAfterBattle, 
                                 lastPlayerSkillGaugesStr, lastOpponentSkillGaugesStr, lastPlayerAttackOrderScoresStr, lastOpponentAttackOrderScoresStr, consumedRecoverBattlePowerItemCountStr, this.LastConsumedBattlePower, this.LastBattlePowerAfterConsumed, 
                                 this.LastRemainingLifeOfPlayer, this.LastRemainingLifeOfOpponent, this.LastComboSkill, this.BattleRandomSeed, this.CurrentOpponentUserID, this.DidPlayerWin);
        }
    }
}
