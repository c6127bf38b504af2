/*
 * Invoke timing numbered from Last = 0 up to First = 4.
 */
namespace Landetix.Model.Battle
{
	public enum ActionInvokeTimming
	{
		Last     = 0,
		Behind   = 1,
		Normal   = 2,
		Ahead    = 3,
		First    = 4,
	}
}
