using System;
using System.Collections.Generic;
using System.Linq;

using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
	/// <summary>
	/// １マス移動し、次のマスもランダムで移動する動きを司るクラスです。
	/// </summary>
	public class MoveRandomTactic : MoveTacticBase
	{
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="warFieldEventMaster">移動先を決定するのに必要なデータ。</param>
		public MoveRandomTactic(IUnit unit, IWarField warField, Landetix.Dao.MasterData.WarFieldEventMasterEntry warFieldEventMaster)
			: base(unit, warField, warFieldEventMaster)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="enemyUnit">移動先を決定するのに必要なデータ。</param>
		public MoveRandomTactic(IUnit unit, IWarField warField, EnemyUnit enemyUnit)
			: base(unit, warField, enemyUnit)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="targetArea">移動先を決定するのに必要なデータ。</param>
		public MoveRandomTactic(IUnit unit, IWarField warField, IArea targetArea)
			: base(unit, warField, targetArea)
		{
		}

		/// <summary>
		/// 移動するエリアを選択します。
		/// </summary>
		/// <returns>エリアのインターフェイス。</returns>
		public override IArea SelectArea()
		{
			List<IArea> connectedAreas = unit.CurrentArea.ConnectedAreas;
			// An isolated area is the only case where the unit stays. Without this check the index
			// below would fall outside an empty list.
			if (connectedAreas.Count == 0)
			{
				return unit.CurrentArea;
			}

			// Int Range excludes the upper bound, so every neighbour, and only a neighbour, can be
			// returned, each with equal chance.
			return connectedAreas[UnityEngine.Random.Range(0, connectedAreas.Count)];
		}
	}
}
