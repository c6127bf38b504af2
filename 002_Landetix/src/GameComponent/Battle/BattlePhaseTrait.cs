using System.Collections;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// End-of-turn phase, after "post_fight" has ended the turn: goes to "result" once the battle
	/// has its result, otherwise to "next_unit", which brings in the next enemy wave if there is
	/// one and starts the next turn.
	/// </summary>
	public class BattlePhaseTrait : BattlePhase
	{
		public BattlePhaseTrait() : base()
		{
			this.stateName = "phase_trait";
		}

		protected override IEnumerator Coroutine()
		{
			if (BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsAvailableResult())
			{
				yield return SwitchPhaseRoutine("result");
				yield break;
			}

			yield return SwitchPhaseRoutine("next_unit");
		}
	}
}
