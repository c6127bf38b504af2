namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// 挑戦戦ナビ解説
	/// </summary>
	public interface IChallengeWarFieldNavCommentData
	{
		/// <summary>
		/// グループ
		/// </summary>
		uint Group { get; }

		/// <summary>
		/// 順位制限
		/// </summary>
		int? MaxRank { get; }

		/// <summary>
		/// コメント
		/// </summary>
		string Content { get; }

		/// <summary>
		/// ナビの目
		/// </summary>
		string Eye { get; }

		/// <summary>
		/// ナビの口
		/// </summary>
		string Mouth { get; }
	}
}
