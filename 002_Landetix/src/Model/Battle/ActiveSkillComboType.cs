/*
 * Combo kinds: 0 is INVALID, then by pawn attribute or by belonging.
 */
namespace Landetix.Model.Battle
{
	public enum ActiveSkillComboType
	{
		INVALID       = 0,
		PawnAttribute = 1,
		BelongingTo   = 2,
	}
	
}
