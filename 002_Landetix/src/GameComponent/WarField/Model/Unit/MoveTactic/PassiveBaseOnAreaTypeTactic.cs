/*
 * Supplies the passive move rates for the area-type tactic. The base SelectArea still claims an
 * adjacent area of nonzero type held by another side first. Only when none exists does it roll
 * against these lower rates to decide whether to step toward the closest opponent area.
 */
using System.Collections.Generic;

using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
	public class PassiveBaseOnAreaTypeTactic : MoveBaseOnAreaTypeTacticBase
	{
		/// <summary>
		/// Move chance per area type, shared by every instance of this class. Each rate is lower
		/// than the matching entry in BalancedBaseOnAreaTypeTactic.
		/// </summary>
		protected static Dictionary<uint, float> MoveRateByAreaType =
			new Dictionary<uint, float>()
			{
				{ 0, 0.5f },
				{ 1, 0.1f },
				{ 2, 0.1f },
				{ 3, 0.3f }
			};
		
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="warFieldEventMaster">移動先を決定するのに必要なデータ。</param>
		public PassiveBaseOnAreaTypeTactic(IUnit unit, IWarField warField, Landetix.Dao.MasterData.WarFieldEventMasterEntry warFieldEventMaster)
			: base(unit, warField, warFieldEventMaster)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="enemyUnit">移動先を決定するのに必要なデータ。</param>
		public PassiveBaseOnAreaTypeTactic(IUnit unit, IWarField warField, EnemyUnit enemyUnit)
			: base(unit, warField, enemyUnit)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="targetArea">移動先を決定するのに必要なデータ。</param>
		public PassiveBaseOnAreaTypeTactic(IUnit unit, IWarField warField, IArea targetArea)
			: base(unit, warField, targetArea)
		{
		}

		protected override float CalcCurrentMoveRate()
		{
			// CurrentArea is non-null here because the base SelectArea returns before calling this
			// method when the area is null.
			IArea currentArea = unit.CurrentArea;
			// A type missing from the table gives 0, so the unit never advances. For example, a
			// unit on type 3 gets 0.3 and advances on about 30% of rolls, compared with 50% under
			// the balanced table.
			return MoveRateByAreaType.ContainsKey(currentArea.AreaType) ? MoveRateByAreaType[currentArea.AreaType] : 0.0f;
		}
	}
}
