/*
 * Challenge power outcomes; Remaining comes first and is the default value.
 */
namespace Landetix.GameComponent.Common.UI
{
	public enum ChallengePowerStatus
	{
		Remaining,
		Lack,
		NotEnoughGem,
	}
}
