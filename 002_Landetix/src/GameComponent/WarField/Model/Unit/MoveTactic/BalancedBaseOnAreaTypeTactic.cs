/*
 * Supplies the balanced move rates for the area-type tactic. The base SelectArea first claims an
 * adjacent area of nonzero type held by another side. Only when no such area exists does it roll
 * against the rate returned here, stepping toward the closest opponent area on success and staying
 * otherwise.
 */
using System.Collections.Generic;

using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
	public class BalancedBaseOnAreaTypeTactic : MoveBaseOnAreaTypeTacticBase
	{
		/// <summary>
		/// Move chance per area type, shared by every instance of this class. Each rate is higher
		/// than the matching entry in PassiveBaseOnAreaTypeTactic.
		/// </summary>
		protected static Dictionary<uint, float> MoveRateByAreaType =
			new Dictionary<uint, float>()
			{
				{ 0, 0.8f },
				{ 1, 0.3f },
				{ 2, 0.3f },
				{ 3, 0.5f }
			};
		
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="warFieldEventMaster">移動先を決定するのに必要なデータ。</param>
		public BalancedBaseOnAreaTypeTactic(IUnit unit, IWarField warField, Landetix.Dao.MasterData.WarFieldEventMasterEntry warFieldEventMaster)
			: base(unit, warField, warFieldEventMaster)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="enemyUnit">移動先を決定するのに必要なデータ。</param>
		public BalancedBaseOnAreaTypeTactic(IUnit unit, IWarField warField, EnemyUnit enemyUnit)
			: base(unit, warField, enemyUnit)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="targetArea">移動先を決定するのに必要なデータ。</param>
		public BalancedBaseOnAreaTypeTactic(IUnit unit, IWarField warField, IArea targetArea)
			: base(unit, warField, targetArea)
		{
		}

		protected override float CalcCurrentMoveRate()
		{
			// CurrentArea is non-null here because the base SelectArea returns early on a null
			// area before calling this method.
			IArea currentArea = unit.CurrentArea;
			// A type missing from the table gives 0, which can never beat the roll. For example, a
			// unit standing on type 1 gets 0.3, so a roll below 0.3 (about 30%) makes it advance.
			return MoveRateByAreaType.ContainsKey(currentArea.AreaType) ? MoveRateByAreaType[currentArea.AreaType] : 0.0f;
		}
	}
}
