/*
 * Employ-carpenter outcomes: possible, too few gems, or the carpenter maximum.
 */
namespace Landetix.GameComponent.Common.UI
{
	public enum EmployCarpenterStatus
	{
		Possible,
		NotEnoughGem,
		MaxCarpenter,
	}
}
