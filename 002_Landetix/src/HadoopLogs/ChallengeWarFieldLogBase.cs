/*
 * Holds the values shared by every challenge war field log: the session id and the field's
 * condition, enemy trend and special effect ids taken from the challenge war field master. Each
 * constructor fills them through private setters that also write LogEntry. Subclasses copy
 * BaseLogFields before appending their own keys.
 */
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Library;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// チャレンジ戦場で利用するログのベースクラス
	/// </summary>
	public abstract class ChallengeWarFieldLogBase : ComboLogBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ChallengeWarFieldLogBase(UserChallengeWarFieldSessionDataEntry userChallengeWarFieldSessionDataEntry)
		{
			// The master entry is keyed by the session's ChallengeWarFieldID. When it is missing,
			// the four master-based values are skipped but SessionId is still set.
			var challengeWarFieldMasterEntry = TeldaRel.Transaction.Dao.GetInstance<ChallengeWarFieldMaster>().GetEntry<ChallengeWarFieldMasterEntry>(userChallengeWarFieldSessionDataEntry.ChallengeWarFieldID);
			if(challengeWarFieldMasterEntry != null)
			{
				this.EventId         = (int)challengeWarFieldMasterEntry.ID; // ChallengeWarFieldMaster の ID と一致する
				this.EnterConditionId = challengeWarFieldMasterEntry.Condition;
				this.EnemyTrendId = challengeWarFieldMasterEntry.EnemyTrend;
				this.SpecialEffectId = challengeWarFieldMasterEntry.SpecialEffect;
			}

			// The session's EnteredAt value serves as the session id, hence a long.
			this.SessionId = userChallengeWarFieldSessionDataEntry.EnteredAt;
		}

		/// <summary>
		/// コンストラクタ : UserChallengeWarFieldSessionDataEntry が利用できない時用
		/// </summary>
		public ChallengeWarFieldLogBase(ChallengeWarFieldMasterEntry challengeWarFieldMasterEntry)
		{
			// This path leaves SessionId at 0 and never writes session_id, since there is no
			// session entry to read.
			if(challengeWarFieldMasterEntry != null)
			{
				this.EventId         = (int)challengeWarFieldMasterEntry.ID; // ChallengeWarFieldMaster の ID と一致する
				this.EnterConditionId = challengeWarFieldMasterEntry.Condition;
				this.EnemyTrendId = challengeWarFieldMasterEntry.EnemyTrend;
				this.SpecialEffectId = challengeWarFieldMasterEntry.SpecialEffect;
			}
		}

		#region SakashoLog

		/// <summary>
		/// NeedCheck を true にして送信時のチェックでスキップされないようにする。
		/// </summary>
		public override bool NeedCheck
		{
			get
			{
				return true;
			}
		}

		#endregion

		/// <summary>
		/// 共通ログフィールド
		/// </summary>
		protected List<string> BaseLogFields
		{
			get
			{
				// Built on first use and kept in a static field, so all subclasses share one list
				// and must copy it rather than add to it.
				if(baseLogFields == null)
				{
					baseLogFields = new List<string>{
						"session_id",
						"enter_condition_id",
						"enemy_trend_id",
						"special_effect_id",
					};
				}

				return baseLogFields;
			}
		}

		// Entity
		public long SessionId
		{
			get
			{
				return this.sessionId;
			}
			// Private setters mean only the constructors above can change these values.
			private set {
				this.sessionId = value;
				this.LogEntry["session_id"] = this.sessionId;
			}
		}

		public uint EnterConditionId
		{
			get
			{
				return this.enterConditionId;
			}
			private set {
				this.enterConditionId = value;
				this.LogEntry["enter_condition_id"] = this.enterConditionId;
			}
		}

		public uint EnemyTrendId
		{
			get
			{
				return this.enemyTrendId;
			}
			private set {
				this.enemyTrendId = value;
				this.LogEntry["enemy_trend_id"] = this.enemyTrendId;
			}
		}

		public uint SpecialEffectId
		{
			get
			{
				return this.specialEffectId;
			}
			private set {
				this.specialEffectId = value;
				this.LogEntry["special_effect_id"] = this.specialEffectId;
			}
		}

		private static List<string> baseLogFields = null;

		#region 未定義のログ項目

		private long sessionId;
		private uint enterConditionId;
		private uint enemyTrendId;
		private uint specialEffectId;

		#endregion
	}
}
