namespace Landetix.Model.Character
{
	/// <summary>
	/// Orders of the friend list, by the friend's rank or by when they last played.
	/// </summary>
	public enum FriendSortType : byte
	{
		Rank = 1,
		LastPlay,
	}
}
