/*
 * Steers a unit toward the opposing side's key unit. Enemy-side units always prioritize unit IDs 1
 * and 2. Units of any other side target the opponent's first living, placed main unit. With no
 * such unit, they head for the closest opponent area instead. Missing opponents or failed searches
 * leave the unit in its current area.
 */
using System.Collections.Generic;

using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
	public class MoveTowardMainOpponentUnitTactic : MoveTowardOpponentTacticBase
	{
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="warFieldEventMaster">移動先を決定するのに必要なデータ。</param>
		public MoveTowardMainOpponentUnitTactic(IUnit unit, IWarField warField, Landetix.Dao.MasterData.WarFieldEventMasterEntry warFieldEventMaster)
			: base(unit, warField, warFieldEventMaster)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="enemyUnit">移動先を決定するのに必要なデータ。</param>
		public MoveTowardMainOpponentUnitTactic(IUnit unit, IWarField warField, EnemyUnit enemyUnit)
			: base(unit, warField, enemyUnit)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="unit">移動する対象。</param>
		/// <param name="warField">戦場のインターフェイス。</param>
		/// <param name="targetArea">移動先を決定するのに必要なデータ。</param>
		public MoveTowardMainOpponentUnitTactic(IUnit unit, IWarField warField, IArea targetArea)
			: base(unit, warField, targetArea)
		{
		}
		
		public override IArea SelectArea()
		{
			// Only the Enemy side targets User. A unit of any other side value targets Enemy.
			uint targetSide = unit.Side == Side.Enemy ? Side.User : Side.Enemy;

			// When no opponent player of that side is registered, the unit stays.
			IPlayer opponentPlayer = opponentPlayers.Find((player) => { return player.Side == targetSide; });
			if (opponentPlayer == null)
			{
				return unit.CurrentArea;
			}
			
			List<byte> prioritizedUnitIDs = null;
			if(unit.Side == Side.Enemy)
			{
				prioritizedUnitIDs = new List<byte>(){1, 2};
			}else
			{
				prioritizedUnitIDs = new List<byte>();
				
				// Inside this predicate, "unit" is the lambda parameter, a candidate from the
				// opponent's deck, not the moving unit. The main unit must be alive and placed on
				// an area to count.
				IUnit opponentMain = opponentPlayer.Deck.Units.Find((IUnit unit)=>
				{
					if(unit.IsAlive() && 						
						unit.CurrentArea != null && 
						unit.IsMainUnit)
							return true;
					return false;
				});
				
				if(opponentMain != null)
				{
					// At most one ID is added, so the list holds zero or one entries for non-Enemy
					// units.
					prioritizedUnitIDs.Add(opponentMain.UnitID);			
				}
			}
			
			// An empty list occurs only for non-Enemy units when no qualifying main unit exists.
			// Those units fall back to the nearest opponent area.
			if(prioritizedUnitIDs.Count == 0)
			{
				IArea area = SelectClosestOpponentArea();
				if(area != null)
					return area;
				return unit.CurrentArea;
			}
			
			IArea target = SelectAreaByPrioritizedUnitIDs(prioritizedUnitIDs);
			// A null search result falls back to staying rather than returning null.
			if(target == null)
				target = unit.CurrentArea;			
				
			return target;
		}
		 
	}
}
