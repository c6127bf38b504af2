using Landetix.Model.Battle;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// ユニットの陣形情報
	/// </summary>
	public class DeploymentInfo : IDeploymentInfo
	{
		/// <summary>
		/// 配置していない時のPositionIndex
		/// </summary>
		public const int NOT_DEPLOYING = -1;

		/// <summary>
		/// 戦闘中に選択可能な人数
		/// </summary>
		public const int SelectableCharaNumOneTurn = 3;

		/// <summary>
		/// ユニット戦の最大キャラ人数
		/// </summary>
		public const int MaxCharaNum = 5;

		/// <summary>
		/// キャラクター情報の参照
		/// </summary>
		public BattleChara Chara;

		/// <summary>
		/// 戦闘マップ中の陣形位置（前衛0～2・後衛3以上） 配置していない時は-1
		/// </summary>
		private int positionIndex = DeploymentInfo.NOT_DEPLOYING;

		/// <summary>
		/// 戦闘マップ中の以前の陣形位置（前衛0～2・後衛3以上） 配置していない時は-1
		/// </summary>
		private int prevPositionIndex = DeploymentInfo.NOT_DEPLOYING;

		/// <summary>
		/// このクラスが参照しているキャラクター構造体。
		/// projectなどが異なる箇所からは、アクセスする必要がある。
		/// </summary>
		public IBattleChara CharaIF
		{
			get
			{
				return Chara;
			}
		}

		/// <summary>
		/// 陣形による位置情報
		/// </summary>
		public int PositionIndex
		{
			get
			{
				return positionIndex;
			}
			// Every assignment shifts the old value into prevPositionIndex, even the same value,
			// so setting twice in a row makes IsPositionChanged false.
			set
			{
				// 以前の位置を記録
				prevPositionIndex = positionIndex;
				// 新たな位置を記録
				positionIndex	  = value;
			}
		}

		/// <summary>
		/// 1つ前の陣形による位置情報
		/// </summary>
		public int PrevPositionIndex
		{
			get
			{
				return prevPositionIndex;
			}
		}

		/// <summary>
		/// 陣形の位置が変更されているかを返す
		/// </summary>
		public bool IsPositionChanged
		{
			get
			{
				return !(positionIndex == prevPositionIndex);
			}
		}

		/// <summary>
		/// スキル発動のインジケーター
		/// </summary>
		public bool IsInvokeSkill { get; set; }

		/// <summary>
		/// 陣形情報を出す
		/// </summary>
		public void Dump()
		{
			Debug.Log("Character: "  + (Chara != null ? Chara.GetName() : "null") 
				+ " Position: "      + positionIndex 
				+ " IsPositionChaged: " + this.IsPositionChanged
				+ " InvokeSkill: "   + IsInvokeSkill);
		}


		/// <summary>
		/// 自分が前衛にいるかどうかを返す
		/// </summary>
		public bool IsThisInFront
		{
			get
			{
				return IsInFront(this);
			}
		}
		
		/// <summary>
		/// 自分が後衛にいるかどうかを返す
		/// </summary>
		public bool IsThisInRear
		{
			get
			{
				return IsInRear(this);
			}
		}

		/// <summary>
		/// 引数の陣形情報で、前衛にいるかどうかを返す
		/// </summary>
		public static bool IsInFront(DeploymentInfo info)
		{
			// Front row is exactly positions 0 to 2; -1 (not deployed) is neither front nor rear.
			return info.PositionIndex >= 0 && info.PositionIndex < 3;
		}
		
		/// <summary>
		/// 引数の陣形情報で、後衛にいるかどうかを返す
		/// </summary>
		public static bool IsInRear(DeploymentInfo info)
		{
			return IsInRear(info.PositionIndex);
		}

		/// <summary>
		/// 引数の陣形位置が後衛かどうかを返す
		/// </summary>
		/// <param name="posIndex"></param>
		/// <returns></returns>
		public static bool IsInRear(int posIndex)
		{
			// Any index of 3 or more counts as rear, so the rear row has no upper bound here.
			return posIndex >= 3;
		}
	}
}
