/*
 * Prepares battle statistics at the start of a battle from the players' units. The constructor
 * always builds the enemy battle log from side A's unit. For PvP battles only, it also builds one
 * log entry per character on both sides. During the battle, callers fill comboSkillUsedCharaIds
 * and call RecordComboSkill to append that turn's combo to the enemy log.
 */
using System.Collections.Generic;

using Landetix.Model;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle {
	public class BattleLogger {
		/// <summary>
		/// RecordComboSkill reads this list, and nothing here clears it, so ids left from an
		/// earlier combo are recorded again unless the caller empties it.
		/// </summary>
		public List<int> comboSkillUsedCharaIds;
		
		public BattleLogger( BattleType battleType, List<BattlePlayerBase> players, Side firstAttackingSide ) {
			InitializeEnemyBattleLog( players, firstAttackingSide );
			if ( BattleType.Pvp == battleType ) {
				InitializePvpBattleLog( players );
			}
			comboSkillUsedCharaIds = new List<int>();
		}

		public BattleResultForEnemeyBattleLog EnemyBattleLog { get; private set; }
		public List<PvpBattleCharacterLog> PvpBattleCharaLogs { get; private set; }

		public void RecordComboSkill( uint turn ) {
			EnemyBattleLog.RecordComboSkill( turn, comboSkillUsedCharaIds);
		}

		private void InitializeEnemyBattleLog( List<BattlePlayerBase> players, Side firstAttackingSide ) {
			
			BattleResultForEnemeyBattleLog tempLog = new BattleResultForEnemeyBattleLog();
			
			tempLog.attack_first_flag = ( firstAttackingSide == Side.A ) ? 1 : 0 ;

			// Side A is treated as the user, and the constructor throws when no player is on side
			// A.
			BattlePlayerBase userPlayer = players.Find( x => x.GetSide() == Side.A );
			if ( userPlayer == null ) {
				throw new System.Exception( "userPlayer is null" );
			}

			IBattleUnit userUnit = userPlayer.GetUnit();
			
			if ( null == userUnit.GetLeaderCharaIF().Trait.PassiveSkill || !userUnit.GetLeaderCharaIF().Trait.PassiveSkill.IsValid )
			{
				tempLog.leaderSkill = 99;
			}
			else
			{
				tempLog.leaderSkill = 1;
			}

			foreach ( BattleChara charaData in userUnit.GetCharasIF() )
			{
				if (null != charaData.GetPassiveSkill() && charaData.GetPassiveSkill().IsValid())
				{
					tempLog.passiveSkillIDNum ++;
				}
				
				// Every abnormal state is checked (not the none/InvalidID placeholders), and only
				// those with a resist value above 0 are counted.
				foreach ( AbnormalStateID stateID in System.Enum.GetValues( typeof( AbnormalStateID ) ) )
				{
					if ( AbnormalStateIDUtil.IsValidAbnormalStateID( stateID ) && 0 < charaData.GetResistsValue( stateID) )
					{
						tempLog.AddResistsCount( stateID );
					}
				}
				
				// Killers are counted by their position in Trait.Killers. AddKillerCount only
				// tallies positions 0 and 1, so valid killers further along are not counted.
				int killerIndex = 0;
				foreach ( TraitKiller killerData in charaData.Trait.Killers )
				{
					if (null != killerData && killerData.IsValid)
					{
						tempLog.AddKillerCount(killerIndex);
					}
					killerIndex++;
				}
			}

			this.EnemyBattleLog = tempLog;
		}

		private void InitializePvpBattleLog( List<BattlePlayerBase> players ) {
			this.PvpBattleCharaLogs = new List<PvpBattleCharacterLog>();
			List<BattleChara> battleCharas = new List<BattleChara>();
			foreach ( BattlePlayerBase player in players ) {
				battleCharas.AddRange( player.GetUnit().GetCharas() );
			}
			// Characters are logged player by player in the given order. The initial gauge and the
			// attack-order parameter are cast to uint.
			foreach ( BattleChara battleChara in battleCharas ) {
				CharacterData characterData = battleChara.MakeCharacterData( false );
				PvpBattleCharacterLog log = new PvpBattleCharacterLog();
				log.side = (uint)battleChara.GetSide().GetIndex();
				log.slotID = characterData.SlotID;
				log.initialSkillGauge = (uint)characterData.CurrentBtlSklGauge;
				log.attackOrderParam = (uint)BattleActionPriorityCalculator.GetPvpActionOrderParamBase( battleChara );
				PvpBattleCharaLogs.Add( log );
			}
		}
	}
}
