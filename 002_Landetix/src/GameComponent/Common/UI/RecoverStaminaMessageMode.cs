/*
 * Message modes for stamina recovery; Normal is the default value.
 */
namespace Landetix.GameComponent.Common.UI
{
	public enum RecoverStaminaMessageMode
	{
		Normal,
		LackStamina,
	}
}
