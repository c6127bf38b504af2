/*
 * Outcome of adding an abnormal state: nothing, added or resisted.
 */
namespace Landetix.Model.Battle
{
	public enum AbnormalStateAddCommand
	{
		Nothing,
		Add,
		Resist,
	}
}
