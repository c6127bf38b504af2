/*
 * Enemy-side computer player that sets up its win conditions once initialized and allows itself
 * one action per turn. PostInitialize assembles the conditions and runs the enemy deck's own
 * post-initialization. Each turn start resets the action count after the base turn-start routine
 * has finished.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.NPCWarField.Model.Command;
using Landetix.GameComponent.NPCWarField.Model.Deck;
using Landetix.GameComponent.NPCWarField.Model.Unit;
using Landetix.GameComponent.NPCWarField.Model.WinCondition;
using TeldaRel;

namespace Landetix.GameComponent.NPCWarField.Model.Player
{
	public class Enemy : NonUserBase
	{
		
		#region public method
		
		public override void PostInitialize(IWarField warField)
		{
			base.PostInitialize (warField);

			this.ResetActionCountPerTurn ();
			
			IWinCondition defeatAll = new DefeatAll (this, this.WarField);
			
			// Each inner list is one group given to CompositeCondition. Defeating all is always
			// present, and occupying the objective area is added as its own group only when this
			// side has an objective area.
			List<List<IWinCondition>> conditions = new List<List<IWinCondition>> { new List<IWinCondition> {defeatAll} };
			
			IArea objectiveArea = this.WarField.GetObjectiveAreaBySide (this.Side);
		
			if (objectiveArea != null)
			{
				// 目的地にコンが存在する場合は、敵AIの勝利条件にコンを所有するのを追加


				IWinCondition occupyObjectiveArea = new OccupyObjectiveArea(this, this.WarField);

				conditions.Add (new List<IWinCondition>{occupyObjectiveArea});
			}
			
			IWinCondition winCondition = new CompositeCondition(this, this.WarField, conditions);
			
			this.WinCondition = winCondition;

			(this.Deck as global::Landetix.GameComponent.NPCWarField.Model.Deck.Enemy).PostInitialize (warField, this);
		}
		
		public override IEnumerator ProcessBeginningOfTurn()
		{
			var baseRoutine = base.ProcessBeginningOfTurn ();
			while (baseRoutine.MoveNext ())
			{
				yield return null;
			}

			this.ResetActionCountPerTurn ();
		}
		
		#endregion
		
		#region private method
		
		protected override void ResetActionCountPerTurn ()
		{
			ActionCountPerTurn = 1;
		}
		
		#endregion
	}
}
