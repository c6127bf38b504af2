/*
 * Result of matching two pawn attributes; Weak is 0 and therefore the default value.
 */
namespace Landetix.Model.Battle
{
	public enum PawnAttributeMatchType
	{
		Weak = 0,
		Strong,
		Even,
	}
}
