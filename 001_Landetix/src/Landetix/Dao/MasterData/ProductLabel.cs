namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// 商品種別コード
	/// </summary>
	public enum ProductLabel
	{
		/// <summary>
		/// 無効な値
		/// </summary>
		Invalid = -1,

		/// <summary>
		/// 金単発出初回
		/// </summary>
		GoldFirst = 11,

		/// <summary>
		/// 金単発出2〜9回目
		/// </summary>
		Gold2to9,

		/// <summary>
		/// 金単発出10回目以降
		/// </summary>
		GoldNormal,

		/// <summary>
		/// 金単発出揺らぎ抽選
		/// </summary>
		GoldFluctuation,

		/// <summary>
		/// 金一括出
		/// </summary>
		GoldNormalTenDraw,

		/// <summary>
		/// 金イベント単発出
		/// </summary>
		GoldEventOne,

		/// <summary>
		/// 歯車単発出初回
		/// </summary>
		GemOneFirst = 21,

		/// <summary>
		/// 歯車単発出2回目以降
		/// </summary>
		GemOneNormal,

		/// <summary>
		/// 歯車10連出
		/// </summary>
		GemTenNormal = 31,

		/// <summary>
		/// 即交換箱III×1
		/// </summary>
		Ticket3Normal = 53,

		/// <summary>
		/// 即交換箱IV×1
		/// </summary>
		Ticket4Normal = 54,

		/// <summary>
		/// 即交換箱V×1
		/// </summary>
		Ticket5Normal = 55,

		/// <summary>
		/// 即交換箱VI×1
		/// </summary>
		Ticket6Normal = 56,

		/// <summary>
		/// 即交換箱VII×1
		/// </summary>
		Ticket7Normal = 57,

		/// <summary>
		/// 歯車単発出2回目
		/// </summary>
		GemOneSecond = 202,

		/// <summary>
		/// 歯車単発出3回目
		/// </summary>
		GemOneThird,

		/// <summary>
		/// 歯車単発出4回目
		/// </summary>
		GemOneFourth,

		/// <summary>
		/// 歯車単発出5回目
		/// </summary>
		GemOneFifth,

		/// <summary>
		/// 歯車単発出6回目
		/// </summary>
		GemOneSixth,

		/// <summary>
		/// 歯車単発出7回目
		/// </summary>
		GemOneSeventh,

		/// <summary>
		/// 歯車単発出8回目
		/// </summary>
		GemOneEighth,

		/// <summary>
		/// 歯車単発出9回目
		/// </summary>
		GemOneNinth,

		/// <summary>
		/// 歯車単発出10回目
		/// </summary>
		GemOneTenth,

		/// <summary>
		/// 歯車単発チュートリアル1
		/// </summary>
		GemTutorialGacha1 = 211,

		/// <summary>
		/// 歯車単発チュートリアル2
		/// </summary>
		GemTutorialGacha2,

		/// <summary>
		/// 歯車単発チュートリアル3
		/// </summary>
		GemTutorialGacha3,

		/// <summary>
		/// 歯車単発チュートリアル4
		/// </summary>
		GemTutorialGacha4,

		/// <summary>
		/// 歯車単発チュートリアル5
		/// </summary>
		GemTutorialGacha5,

		/// <summary>
		/// 歯車単発チュートリアル6
		/// </summary>
		GemTutorialGacha6,

		/// <summary>
		/// 歯車単発チュートリアル7
		/// </summary>
		GemTutorialGacha7,

		/// <summary>
		/// 歯車単発チュートリアル8
		/// </summary>
		GemTutorialGacha8,

		/// <summary>
		/// 歯車単発チュートリアル9
		/// </summary>
		GemTutorialGacha9,

		/// <summary>
		/// 歯車10連初回
		/// </summary>
		GemTenFirst = 301,

		/// <summary>
		/// 歯車10連2回目
		/// </summary>
		GemTenSecond = 302,

		/// <summary>
		/// 歯車10連3回目
		/// </summary>
		GemTenThird = 303,

		/// <summary>
		/// 歯車10連4回目
		/// </summary>
		GemTenFourth = 304,

		/// <summary>
		/// 歯車10連5回目
		/// </summary>
		GemTenFifth = 305,

		/// <summary>
		/// 歯車10連6回目
		/// </summary>
		GemTenSixth = 306,

		/// <summary>
		/// 歯車10連7回目
		/// </summary>
		GemTenSeventh = 307,

		/// <summary>
		/// 歯車10連8回目
		/// </summary>
		GemTenEighth = 308,

		/// <summary>
		/// 歯車10連9回目
		/// </summary>
		GemTenNinth = 309,

		/// <summary>
		/// 歯車10連10回目
		/// </summary>
		GemTenTenth = 310,

		/// <summary>
		/// バッジに引ける回数を出す商品
		/// </summary>
		BadgeValid = 90
	}
}
