/*
 * Login bonus receipt states, from UnReceived at 0 to CantReceive.
 */
namespace Landetix.Model.LoginBonus
{
	public enum ReceivedType
	{
		UnReceived = 0,
		Received,
		JustReceived,
		CantReceive
	}
}
