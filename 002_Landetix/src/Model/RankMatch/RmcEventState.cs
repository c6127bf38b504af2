namespace Landetix.Model.RankMatch
{
	/// <summary>
	/// イベントの状態
	/// </summary>
	public enum RmcEventState
	{
		/// <summary>
		/// Calclating is spelled as it stands; renaming it would break references to the member.
		/// </summary>
		Fighting,
		Calclating,
		NotAvailable,
	}
}
