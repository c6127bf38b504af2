/*
 * Message modes for employing carpenters; Normal is the default value.
 */
namespace Landetix.GameComponent.Common.UI
{
	public enum EmployCarpenterMessageMode
	{
		Normal,
		NotEnoughCarpenter,
	}
}
