/*
 * Battle kinds: default, NPC event, PvP and rank match.
 */
namespace Landetix.Model.Battle
{
	public enum BattleType
	{
		Default		= 0,
		NPCEvent	= 1,
		Pvp			= 2,
		RankMatch	= 3,
	}
}
