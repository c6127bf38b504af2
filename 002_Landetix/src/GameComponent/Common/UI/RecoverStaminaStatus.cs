/*
 * Stamina recovery outcomes: possible, too few gems, or already at maximum.
 */
namespace Landetix.GameComponent.Common.UI
{
	public enum RecoverStaminaStatus
	{
		Possible,
		NotEnoughGem,
		StaminaMax,
	}
}
