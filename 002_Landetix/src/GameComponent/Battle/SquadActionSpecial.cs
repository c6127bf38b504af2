/*
 * Plays a special action. It waits until the owner squad is idle and creates the starter prefab.
 * It shows the squad's blink and plays, then waits until playback ends or the screen is pressed.
 * After that it waits until the squad is idle, hides the blink and disposes the starter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{
	public class SquadActionSpecial : SquadActionBase
	{
		private Landetix.Model.Battle.BattleSpecialActionModel specialActionModel;

		public SquadActionSpecial(SquadActionInfo squadActionInfo, Landetix.Model.Battle.BattleSpecialActionModel specialActionModel)
			: base(squadActionInfo)
		{
			this.specialActionModel = specialActionModel;
		}

		public override IEnumerator ActionCoroutine()
		{
			BattleSquad instigator = squadActionInfo.OwnerSquad;

			while (instigator.IsSquadDoingSomething())
			{
				yield return null;
			}
			
			BattleSpecialActionStarter specialActionStarter =
				BattleMainSceneRoot.CreateBattleSpecialActionObject(squadActionInfo.SpecialActionPrefabPath);
			// A missing prefab is logged as plain info and the action ends with nothing played.
			if(specialActionStarter == null)
			{
				Debug.Log("SpecialActionPrefab is missing: " + squadActionInfo.SpecialActionPrefabPath);
				yield break;
			}
			specialActionStarter.Instigator = instigator;
			specialActionStarter.SpecialActionModel = this.specialActionModel;

			// A null model ends the action before the blink is shown or playback starts.
			if (this.specialActionModel == null)
			{
				Debug.LogError(
					string.Format("Error executing the special action! CharaName: {0}, PositionIndex: {1}",
						this.squadActionInfo.OwnerChara.GetName(),
						this.squadActionInfo.OwnerChara.GetPositionIndex()));
				yield break;
			}
			specialActionStarter.Instigator.ShowSpecialActionBlink();

			//攻撃SEの設定
			instigator.AttackSE = null;

			specialActionStarter.Play();

			// A press only ends this wait; the next loop still waits for the squad to go idle,
			// updating the attack speed-up each frame.
			while (specialActionStarter.IsPlaying && !BattleTapSpeedupUtil.IsScreenPressed)
			{
				yield return null;
			}

			while (instigator.IsSquadDoingSomething())
			{
				instigator.UpdateAttackSpeedup();
				yield return null;
			}		

			specialActionStarter.Instigator.HideSpecialActionBlink();

			//攻撃SEの設定
			instigator.AttackSE = null;

			specialActionStarter.Dispose();
		}
	}
}
