/*
 * Moves a unit toward opponent units, trying unit IDs 1 and then 2. Each call first rolls a 30%
 * chance to stay in place. Otherwise the inherited prioritized search picks the area, and the unit
 * stays if that search finds nothing.
 */
using System;
using System.Collections.Generic;

using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
	public class MoveTowardFirstOpponentUnitTactic : MoveTowardOpponentTacticBase
	{
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="warFieldEventMaster">移動先を決定するのに必要なデータ。</param>
		public MoveTowardFirstOpponentUnitTactic(IUnit unit, IWarField warField, Landetix.Dao.MasterData.WarFieldEventMasterEntry warFieldEventMaster)
			: base(unit, warField, warFieldEventMaster)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="enemyUnit">移動先を決定するのに必要なデータ。</param>
		public MoveTowardFirstOpponentUnitTactic(IUnit unit, IWarField warField, EnemyUnit enemyUnit)
			: base(unit, warField, enemyUnit)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="targetArea">移動先を決定するのに必要なデータ。</param>
		public MoveTowardFirstOpponentUnitTactic(IUnit unit, IWarField warField, IArea targetArea)
			: base(unit, warField, targetArea)
		{
		}

		/// <summary>
		/// Shared by all instances. A roll below 0.3 on the inclusive 0–1 float range keeps the
		/// unit still, roughly 30% of calls.
		/// </summary>
		static float stayRate = 0.3f;
		public override IArea SelectArea()
		{	
			float random = UnityEngine.Random.Range(0.0f, 1.0f);
			if(random < stayRate)
				return unit.CurrentArea;
				
			// IDs are passed in the order 1 then 2. MoveTowardSecondOpponentUnitTactic passes the
			// same IDs in reverse.
			IArea target = SelectAreaByPrioritizedUnitIDs(new List<byte>(){1, 2});
			// A null result from the helper falls back to staying rather than returning null.
			if(target == null)
				target = unit.CurrentArea;			
				
			return target;
		}
		 
	}
}
