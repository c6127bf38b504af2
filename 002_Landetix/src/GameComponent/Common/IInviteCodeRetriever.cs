namespace Landetix.GameComponent.Common
{
	/// <summary> Gets the player's invite code from the server, and how often it was used. </summary>
	public interface IInviteCodeRetriever
	{
		string InviteCode { get; }

		int InviteCodeUsedCount { get; }

		bool HasRetrievedInviteCode { get; }

		void GetInviteCode();
	}
}
