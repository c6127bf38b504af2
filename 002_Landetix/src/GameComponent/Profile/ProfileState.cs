namespace Landetix.GameComponent.Profile
{
	/// <summary>
	/// Tabs of the profile screen. Character is the zero value and therefore the default tab.
	/// </summary>
	public enum ProfileState
	{
        /// <summary>
        /// ステータス
        /// </summary>
        Character,

        /// <summary>
        /// 国力
        /// </summary>
        NationalPower,

        /// <summary>
        /// 図鑑
        /// </summary>
        UnlockList,

        /// <summary>
        /// ユーザー名変更
        /// </summary>
        ChangeName,

        /// <summary>
        /// フレンド申請
        /// </summary>
        DemandFriend,

        /// <summary>
        /// 武将変更
        /// </summary>
        ChangeCharacter,

        /// <summary>
        /// 戦歴
        /// </summary>
        Trophy,

        /// <summary>
        /// 伝言掲示板
        /// </summary>
        MessageBoard,
	}

    /// <summary>
    /// プロフィールの所有者.
    ///
    /// 自分か、他の人か
    /// </summary>
    public enum ProfileUserState
    {
        /// <summary>
        /// Own is the zero value, so an unset owner reads as the player's own profile.
        /// </summary>
        Own,
        Other
    }
}
