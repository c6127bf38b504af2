/*
 * Gives an EnhancementEfficiency that depends on the mature phase flag, and has a separate
 * Initialize call.
 */
namespace Landetix.Model.Character.Enhancement
{
	public interface IEnhancementEfficiencyStrategy
	{
		EnhancementEfficiency GetEfficiency(bool isOnMaturePhase);
		void Initialize();
	}
}
