/*
 * Builds the prioritized action for a character's AI special action. CreateAction reads the
 * special action model, which must exist, computes priority from its InvokeTiming and wraps the
 * actual work in a delegate that runs later. When the delegate runs and an abnormal state disables
 * the character, it returns the abnormal state's special action or null. Otherwise
 * InvokeSpecialAction returns a BattleAction that carries only the special action model, with no
 * damage infos.
 */
using System;

namespace Landetix.Model.Battle
{
	public class BattleActionCreatorAISpecial:BattleActionCreatorBase
	{
		public BattleActionCreatorAISpecial( BattleActionOrganizer organizer):base(organizer)
		{
		}

		/// <summary>
		/// Throws before the priority is calculated if the character has no AI special action.
		/// </summary>
		public override PrioritizeAction CreateAction(DeploymentInfo act, bool isAttackingSide, OneTurnCharaOrder attackerUnit, OneTurnCharaOrder defenderUnit)
		{
			var actChara = act.Chara;

			var specialActionModel = actChara.GetAISpecialAction ();
			if (specialActionModel == null) {
				throw new Exception ("specialActionModel is null.");
			}
			var priority = ActionPriorityCalcurator.CalcPriority ((int)specialActionModel.InvokeTiming, isAttackingSide, act.PositionIndex, actChara);
			// The delegate is only stored here; its checks and the action are evaluated when the
			// organizer invokes it. The isSkill flag is false.
			var priorityAction = new PrioritizeAction (priority, delegate(ActionOptionParameter actionOptionParameter) {
				BattleSpecialActionModel abnormalSpecialActionModel;
				// The disable check takes the shared Rand, so whether the character acts can
				// depend on a random draw made at execution time.
				if(actChara.IsDisableActionByAbnormalState( out abnormalSpecialActionModel, Rand)){
					if(abnormalSpecialActionModel != null){
						return InvokeAbnormalStateSpecialAction( actChara, abnormalSpecialActionModel);
					}
					return null;
				}
				return InvokeSpecialAction (actChara,specialActionModel);

			}, false, actChara);

			return priorityAction;
		}

		// special actionの実行
		// AbnormalStateSpecialActionの場合はBattleActionCreatorBase.InvokeAbnormalStateSpecialActionを使用してください
		private BattleAction InvokeSpecialAction( BattleChara actingChara, BattleSpecialActionModel specialActionModel )
		{
			// Returns null whenever the result callback reports true, before any action is
			// created.
			if (CheckAvailableResultCallback ()) {
				return null;
			}
			if (!actingChara.IsAlive ()) {
				return null;
			}
			if (specialActionModel == null) {
				throw new Exception ("specialActionModel is null.");
			}
			BattleAction normalAttackAction = new BattleAction (actingChara);

			normalAttackAction.SetSpecialActionModel (specialActionModel);

			// The logged ID is read again from the character, not from the model parameter.
			global::Debug.Log ("\tspecial action invoked: id:"+ actingChara.GetAISpecialAction().ID);
			return normalAttackAction;
		}
	}
}
