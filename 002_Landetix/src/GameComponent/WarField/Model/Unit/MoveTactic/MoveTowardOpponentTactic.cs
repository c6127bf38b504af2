using System;
using System.Collections.Generic;
using System.Linq;

using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
	/// <summary>
	/// 相手キャラに向かって移動する動きを司るクラスです。
	/// </summary>
	public class MoveTowardOpponentTactic : MoveTowardOpponentTacticBase
	{
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="warFieldEventMaster">移動先を決定するのに必要なデータ。</param>
		public MoveTowardOpponentTactic(IUnit unit, IWarField warField, Landetix.Dao.MasterData.WarFieldEventMasterEntry warFieldEventMaster)
			: base(unit, warField, warFieldEventMaster)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="enemyUnit">移動先を決定するのに必要なデータ。</param>
		public MoveTowardOpponentTactic(IUnit unit, IWarField warField, EnemyUnit enemyUnit)
			: base(unit, warField, enemyUnit)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="targetArea">移動先を決定するのに必要なデータ。</param>
		public MoveTowardOpponentTactic(IUnit unit, IWarField warField, IArea targetArea)
			: base(unit, warField, targetArea)
		{
		}

		/// <summary>
		/// 移動するエリアを選択します。
		/// </summary>
		/// <returns>エリアのインターフェイス。</returns>
		public override IArea SelectArea()
		{
			// The closest opponent area comes first, and the neighbour checks below run only when
			// that gives null.
			IArea closestAreaToOpponent = SelectClosestOpponentArea();
			if (closestAreaToOpponent != null)
			{
				return closestAreaToOpponent;
			}

			List<IArea> connectedAreas = unit.CurrentArea.ConnectedAreas;
			// The unit stays only if its area is isolated. Otherwise it picks a neighbour at
			// random, each equally likely, so it keeps wandering while no opponent is found.
			if (connectedAreas.Count == 0)
			{
				return unit.CurrentArea;
			}

			return connectedAreas[UnityEngine.Random.Range(0, connectedAreas.Count)];
		}
	}
}
