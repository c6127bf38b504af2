/*
 * Base for win conditions that keeps the owning player and war field for subclasses and supplies
 * defaults. By default the condition is its own primary condition, both descriptions are null, and
 * every round and unit-action check returns false. Subclasses override these checks and set
 * IsSatisfied through its protected setter.
 */
using System;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Model.WinCondition
{
	/// <summary>
	/// 勝利条件の基底クラス
	/// </summary>
	public abstract class WinConditionBase : IWinCondition
	{
		#region IWinCondition Members

		/// <summary>
		/// 主要な条件
		/// 勝利条件の場合はそのまま自分自身を返す
		/// 補助的な役割（→WinConditionWithLoss）になっていた場合は、
		/// 真の主役を教えてくれる存在となる
		/// </summary>
		public virtual IWinCondition PrimaryCondition { get { return this; } }

		/// <summary>
		/// 勝利条件説明文取得
		/// </summary>
		public virtual string Description
		{
			get { return null; }
		}

		/// <summary>
		/// （複合条件のため）
		/// UIで使う勝利条件説明の配列
		/// </summary>
		public virtual List<List<string>> Descriptions
		{
			// Wraps the single Description in a one-row, one-column list; with the default null
			// description the result holds one null entry.
			get { return new List<List<string>>{new List<string>{Description}}; }
		}

		/// <summary>
		/// 敵の敗北条件説明文取得
		/// </summary>
		public virtual string DescriptionAsDefeatConditionOfOpponents
		{
			get { return null; }
		}

		/// <summary>
		/// （複合条件のため）
		/// UIで使う敵の敗北条件説明の配列
		/// </summary>
		public virtual List<List<string>> DescriptionsAsDefeatConditionOfOpponents
		{
			// Same one-by-one wrapping as Descriptions, so a subclass that overrides only the
			// single defeat text still fills this list.
			get { return new List<List<string>>{new List<string>{DescriptionAsDefeatConditionOfOpponents}}; }
		}

		/// <summary>
		/// 勝利条件成立状態
		/// </summary>
		public bool IsSatisfied { get; protected set; }

		/// <summary>
		/// 指定したタイプのみで構成されているか
		/// </summary>
		public virtual bool ContainsTypeCombination(HashSet<Type> typeSet)
		{
			// True only when the set holds exactly one type and that type is this object's runtime
			// class; adding any second type to the set makes it false.
			return typeSet.Count == 1 && typeSet.Contains(this.GetType());
		}

		/// <summary>
		/// ターン終了による勝敗判定
		/// </summary>
		public virtual bool ProcessEndingOfRound()
		{
			return false;
		}

		/// <summary>
		/// 条件の終了を判定
		/// </summary>
		public virtual bool FinishEndingOfRound()
		{
			return false;
		}

		/// <summary>
		/// ユニットの行動完了による勝敗判定
		/// </summary>
		public virtual bool ProcessEndingOfUnitAction()
		{
			return false;
		}

		#endregion

		#region Property
		protected IWarField WarField { get; set; }

		protected IPlayer Player { get; set;}

		#endregion

		public WinConditionBase (IPlayer player, IWarField warField)
		{
			this.Player = player;
			this.WarField = warField;
		}
	}
}
