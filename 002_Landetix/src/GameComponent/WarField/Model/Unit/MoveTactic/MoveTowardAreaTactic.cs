/*
 * Walks a unit one step per call along the shortest path toward a fixed target area. The target is
 * resolved once at construction: the event-master constructor looks up the area by its target ID,
 * and the enemy-unit constructor sets no target, so that tactic always stays put. SelectArea asks
 * the path finder for a route and returns its second entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
	/// <summary>
	/// 指定エリアに向かって移動する動きを司るクラスです。
	/// </summary>
	public class MoveTowardAreaTactic : MoveTacticBase
	{
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="warFieldEventMaster">移動先を決定するのに必要なデータ。</param>
		public MoveTowardAreaTactic(IUnit unit, IWarField warField, Landetix.Dao.MasterData.WarFieldEventMasterEntry warFieldEventMaster)
			: base(unit, warField, warFieldEventMaster)
		{
			// The lookup happens once, so later changes to the field's areas are not reflected in
			// TargetArea.
			TargetArea = GetTargetArea(warField, warFieldEventMaster.TargetAreaID);
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="enemyUnit">移動先を決定するのに必要なデータ。</param>
		public MoveTowardAreaTactic(IUnit unit, IWarField warField, EnemyUnit enemyUnit)
			: base(unit, warField, enemyUnit)
		{
			// Passing null makes GetTargetArea return null, so SelectArea always returns the
			// current area for tactics built this way.
			TargetArea = GetTargetArea(warField, null);
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="targetArea">移動先を決定するのに必要なデータ。</param>
		public MoveTowardAreaTactic(IUnit unit, IWarField warField, IArea targetArea)
			: base(unit, warField, targetArea)
		{
		}

		/// <summary>
		/// 移動するエリアを選択します。
		/// </summary>
		/// <returns>エリアのインターフェイス。</returns>
		public override IArea SelectArea()
		{
			IUnit unit = this.unit;

			// Having no target, having no current area, or already standing on the target all
			// return the current area. When there is no current area, that means returning null.
			if (TargetArea == null || unit.CurrentArea == null || TargetArea == unit.CurrentArea)
			{
				return unit.CurrentArea;
			}

			List<IArea> path = pathFinder.FindShortestPath(unit.CurrentArea, TargetArea);
			// A path of zero or one entries returns null, not the current area.
			if (path.Count <= 1)
			{
				return null;
			}

			// Index 1 is one step along the returned path, so the unit advances a single area per
			// call.
			return path[1];
		}

		/// <summary>
		/// Returns null for a null ID. Otherwise it returns whatever GetAreaByID yields for the
		/// cast value.
		/// </summary>
		private IArea GetTargetArea(IWarField warField, uint? targetAreaID)
		{
			if (targetAreaID == null)
			{
				return null;
			}

			IArea targetArea = warField.GetAreaByID((uint)targetAreaID);
			return targetArea;
		}
	}
}
