/*
 * Mutable value record of one chara for a Pvp log: side, slotID, attackOrderParam and
 * initialSkillGauge.
 */
namespace Landetix.Model.Battle
{
	public struct PvpBattleCharacterLog
	{
		public uint side;
		public byte slotID;
		
		public uint attackOrderParam;
		public uint initialSkillGauge;
	}
}
