/*
 * Picks one adjacent area per move for a unit. Any neighbour holding a living unit of another side
 * is preferred, chosen at random among such areas. With no such neighbour, the unit moves to a
 * random neighbour; with no neighbours at all, it stays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
	/// <summary>
	/// １マス移動し、敵マスがあったらそこに移動し、なければランダムで移動する動きを司るクラスです。
	/// </summary>
	public class MoveRandomAndBattleAdjacentOpponentTactic : MoveTacticBase
	{
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="warFieldEventMaster">移動先を決定するのに必要なデータ。</param>
		public MoveRandomAndBattleAdjacentOpponentTactic(IUnit unit, IWarField warField, Landetix.Dao.MasterData.WarFieldEventMasterEntry warFieldEventMaster)
			: base(unit, warField, warFieldEventMaster)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="enemyUnit">移動先を決定するのに必要なデータ。</param>
		public MoveRandomAndBattleAdjacentOpponentTactic(IUnit unit, IWarField warField, EnemyUnit enemyUnit)
			: base(unit, warField, enemyUnit)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="targetArea">移動先を決定するのに必要なデータ。</param>
		public MoveRandomAndBattleAdjacentOpponentTactic(IUnit unit, IWarField warField, IArea targetArea)
			: base(unit, warField, targetArea)
		{
		}

		/// <summary>
		/// 移動するエリアを選択します。
		/// </summary>
		/// <returns>エリアのインターフェイス。</returns>
		public override IArea SelectArea()
		{
			// The unit is assumed to have a current area; there is no null check here, unlike the
			// area-type base.
			List<IArea> connectedAreas = unit.CurrentArea.ConnectedAreas;
			if (connectedAreas.Count == 0)
			{
				return unit.CurrentArea;
			}

			List<IArea> opponents = connectedAreas.FindAll((area) =>
				{
					// An area counts as hostile only if at least one unit in it is on a different
					// side and alive, so dead units are ignored.
					IUnit opponentUnit = area.CurrentUnits.Find((each) => { return each.Side != unit.Side && each.IsAlive(); });
					return opponentUnit != null;
				}
			);

			if (opponents.Count > 0)
			{
				// The integer Range has an exclusive upper bound, giving each hostile area equal
				// odds.
				return opponents[UnityEngine.Random.Range(0, opponents.Count)];
			}

			// The fallback can pick any neighbour, whatever its owner or occupants. The current
			// area is never picked while neighbours exist.
			return connectedAreas[UnityEngine.Random.Range(0, connectedAreas.Count)];
		}
	}
}
