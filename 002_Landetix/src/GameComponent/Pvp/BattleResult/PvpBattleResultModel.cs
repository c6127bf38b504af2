/*
 * Holds the outcome of one PvP battle: the opponent's type, how the opponent was controlled, a
 * record for each side, and whether the player won. Every value arrives through the constructor
 * and can be replaced later through its property, with no checks and nothing derived.
 */
using Landetix.Model.Pvp.Value.User.Data;

namespace Landetix.GameComponent.Pvp.BattleResult {
	public class PvpBattleResultModel {
		private OpponentType opponentType;
		private OpponentControlType opponentControlType;
		private PvpRecord playerRecord;
		private PvpRecord enemyRecord;
		private bool isWin;


		/// <summary>
		/// Arguments are stored exactly as given, so a null record stays null until a setter
		/// replaces it.
		/// </summary>
		public PvpBattleResultModel(OpponentType opponentType, OpponentControlType opponentControlType, PvpRecord playerRecord, PvpRecord enemyRecord, bool isWin)
		{
			this.opponentControlType = opponentControlType;
			this.opponentType = opponentType;
			this.playerRecord = playerRecord;
			this.enemyRecord = enemyRecord;
			this.isWin = isWin;
		}


		public OpponentType OpponentType
		{
			set{
				opponentType = value;
			}
			get{
				return opponentType;
			}
		}

		public OpponentControlType OpponentControlType {
			set {
				opponentControlType = value;
			}
			get {
				return opponentControlType;
			}
		}

		public PvpRecord PlayerRecord {
			set {
				playerRecord = value;
			}
			get {
				return playerRecord;
			}
		}

		public PvpRecord EnemyRecord {
			set {
				enemyRecord = value;
			}
			get {
				return enemyRecord;
			}
		}

		public bool IsWin {
			set {
				isWin = value;
			}
			get {
				return isWin;
			}
		}
	}
}
