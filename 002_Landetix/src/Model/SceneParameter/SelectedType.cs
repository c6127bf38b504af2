/*
 * Selection kinds: Scenario = 1 and WarField = 2, so zero has no name.
 */
namespace Landetix.Model.SceneParameter
{
	public enum SelectedType
	{
		Scenario = 1,
		WarField = 2
	}
}
