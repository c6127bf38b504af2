/*
 * Holds the outcome of one battle: the winning side, both units' characters, optional helper
 * slots, the defending unit index, the auto-mode flag, and the enemy and PvP logs. Clone produces
 * a copy whose character lists and enemy log can be changed without touching the original.
 */
using System.Collections.Generic;

namespace Landetix.Model.Battle
{

	public class BattleResult {
		private uint wonSide;
		/// <summary>
		/// Every instance creates this log, including the empty one in Clone, so Clone can fill it
		/// through Copy instead of replacing it.
		/// </summary>
		public BattleResultForEnemeyBattleLog resultForEnemyBattleLog = new BattleResultForEnemeyBattleLog();

		public List<PvpBattleCharacterLog> pvpCharacterLogs;

		public BattleResult( uint wonSide, List<CharacterData> attackingUnitCharacters, List<CharacterData> defendingUnitCharacters, byte? attackingUnitHelperCharacterSlotID, byte? defendingUnitHelperCharacterSlotID, int defendingUnitIndex, bool IsAutoMode ){
			this.wonSide = wonSide;
			this.AttackingUnitCharacters = attackingUnitCharacters;
			this.DefendingUnitCharacters = defendingUnitCharacters;
			this.attackingUnitHelperCharacterSlotID = attackingUnitHelperCharacterSlotID;
			this.defendingUnitHelperCharacterSlotID = defendingUnitHelperCharacterSlotID;
			this.defendingUnitIndex = defendingUnitIndex;
			this.IsAutoMode = IsAutoMode;
		}

		private BattleResult() {
		}

		public List<CharacterData> AttackingUnitCharacters { get; private set; }
		public List<CharacterData> DefendingUnitCharacters { get; private set; }

		public int defendingUnitIndex{ get; private set; }

		public byte? attackingUnitHelperCharacterSlotID{ get; private set; }
		public byte? defendingUnitHelperCharacterSlotID{ get; private set; }

		public bool IsAutoMode { get; private set; }

		public uint GetWonSide(){
			return this.wonSide;
		}

		/// <summary>
		/// Both character lists must be non-null, and each CharacterData is cloned. The PvP log
		/// list is a new list holding the same log objects, so editing one entry affects both
		/// results.
		/// </summary>
		public BattleResult Clone() {
			BattleResult result = new BattleResult ();
			result.wonSide = this.wonSide;

			result.AttackingUnitCharacters = new List<CharacterData>();
			foreach ( CharacterData attackingChara in this.AttackingUnitCharacters) {
				result.AttackingUnitCharacters.Add( attackingChara.Clone() );
			}

			result.DefendingUnitCharacters = new List<CharacterData>();
			foreach ( CharacterData defendingChara in this.DefendingUnitCharacters) {
				result.DefendingUnitCharacters.Add( defendingChara.Clone() );
			}

			result.defendingUnitIndex = this.defendingUnitIndex;
			result.attackingUnitHelperCharacterSlotID = this.attackingUnitHelperCharacterSlotID;
			result.defendingUnitHelperCharacterSlotID = this.defendingUnitHelperCharacterSlotID;
			result.IsAutoMode = this.IsAutoMode;

			result.resultForEnemyBattleLog.Copy( this.resultForEnemyBattleLog );
			result.pvpCharacterLogs = (this.pvpCharacterLogs != null) ? new List<PvpBattleCharacterLog>( this.pvpCharacterLogs ) : null;

			return result;
		}
	}
}
