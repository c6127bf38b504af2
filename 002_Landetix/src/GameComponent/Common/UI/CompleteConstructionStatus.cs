/*
 * Outcomes of completing a construction; Possible is the default value.
 */
namespace Landetix.GameComponent.Common.UI
{
	public enum CompleteConstructionStatus
	{
		Possible,
		NotEnoughGem,
	}
}
