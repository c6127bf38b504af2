namespace Landetix.GameComponent.NPCWarField.BattleResult
{
	/// <summary>
	/// NPCバトルリザルトのModel
	/// </summary>
	public class NPCBattleResultLoseModel
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="title">タイトルラベル</param>
		/// <param name="strDescription">説明文</param>
        public NPCBattleResultLoseModel(string title, string strDescription)
		{
			Title = title;
			Description = strDescription;
		}

		/// <summary>
		/// ダイアログのタイトル<br/>
		/// </summary>
		public string Title
		{
			get;
			protected set;
		}
        /// <summary>
        /// 説明文
        /// </summary>
        public string Description
        {
            get;
            protected set;
        }

    }


}
