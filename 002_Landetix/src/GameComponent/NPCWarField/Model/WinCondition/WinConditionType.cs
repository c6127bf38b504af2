/*
 * Win condition kinds backed by uint; Null is 0, the default value.
 */
namespace Landetix.GameComponent.NPCWarField.Model.WinCondition
{
	public enum WinConditionType : uint
	{
		Null = 0,
		DefeatMainUnit = 1,
		DefeatAll = 2,
		RoundLimit = 3,
		OccupyHomeArea = 4,
		OccupyObjectiveArea = 5
	}
}
