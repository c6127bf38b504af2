/*
 * Abstract base for the area-type tactics. Each concrete subclass supplies only
 * CalcCurrentMoveRate, and SelectArea applies a fixed order of choices. First it grabs a
 * neighbouring area of nonzero type not owned by the unit's side. Otherwise it rolls against the
 * subclass rate to step toward the closest opponent area, and if neither applies it stays in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
	public abstract class MoveBaseOnAreaTypeTacticBase : MoveTowardOpponentTacticBase
	{
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="warFieldEventMaster">移動先を決定するのに必要なデータ。</param>
		public MoveBaseOnAreaTypeTacticBase(IUnit unit, IWarField warField, Landetix.Dao.MasterData.WarFieldEventMasterEntry warFieldEventMaster)
			: base(unit, warField, warFieldEventMaster)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="enemyUnit">移動先を決定するのに必要なデータ。</param>
		public MoveBaseOnAreaTypeTacticBase(IUnit unit, IWarField warField, EnemyUnit enemyUnit)
			: base(unit, warField, enemyUnit)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="targetArea">移動先を決定するのに必要なデータ。</param>
		public MoveBaseOnAreaTypeTacticBase(IUnit unit, IWarField warField, IArea targetArea)
			: base(unit, warField, targetArea)
		{
		}

		/// <summary>
		/// 現在の移動率を計算します。
		/// </summary>
		/// <returns>計算した値。</returns>
		protected abstract float CalcCurrentMoveRate();

		/// <summary>
		/// 移動するエリアを選択します。
		/// </summary>
		/// <returns>エリアのインターフェイス。</returns>
		public override IArea SelectArea()
		{
			// A unit with no area yields null rather than its current area, so callers must handle
			// a null result.
			if (unit.CurrentArea == null)
			{
				return null;
			}

			List<IArea> connectedAreas = unit.CurrentArea.ConnectedAreas;
			// An isolated area leaves nowhere to go, so the unit stays.
			if (connectedAreas.Count == 0)
			{
				return unit.CurrentArea;
			}

			List<IArea> occupationTargetAreas = new List<IArea>();
			connectedAreas.ForEach((area) =>
			{
				// Type-0 areas are never occupation targets. Any area whose owner differs from the
				// unit's side qualifies, including unowned ones if their owner value differs.
				if (area.AreaType != 0 && area.CurrentOwnerSide != unit.Side)
				{
					occupationTargetAreas.Add(area);
				}
			});

			if (occupationTargetAreas.Count > 0)
			{
				// The integer Range excludes its upper bound, so each target is picked with equal
				// chance.
				return occupationTargetAreas[UnityEngine.Random.Range(0, occupationTargetAreas.Count)];
			}

			// The float Range includes both ends. A rate of 0.8 makes a roll below 0.8 advance
			// about 80% of the time, and a rate of 0 never advances.
			float rate   = CalcCurrentMoveRate();
			float random = UnityEngine.Random.Range(0.0f, 1.0f);
			if (random < rate)
			{
				IArea targetArea = SelectClosestOpponentArea();
				// When the helper finds no opponent area, the failed search falls through to
				// staying.
				if (targetArea != null)
				{
					return targetArea;
				}
			}

			return unit.CurrentArea;
		}
	}
}
