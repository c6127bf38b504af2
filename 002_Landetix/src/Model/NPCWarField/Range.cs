/*
 * Ranges for NPC war fields, ordered Beginner = 1 through Expert = 4.
 */
namespace Landetix.Model.NPCWarField
{
	public enum Range
	{
		Beginner = 1,
		Middle,
		Higher,
		Expert,
	}
}
