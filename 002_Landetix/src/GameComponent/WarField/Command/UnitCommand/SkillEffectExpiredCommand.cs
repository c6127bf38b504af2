/*
 * Removes expired skill effects from a unit's view. It clears the war-field skill icon from the
 * status bar, activates the unit's controller if needed, and removes each effect. It finishes only
 * after every removal has reported back.
 */
using System.Collections;
using System.Collections.Generic;

using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Skill.Effect;

namespace Landetix.GameComponent.WarField.Command.UnitCommand {
	/// <summary>
	/// ターンの経過によって Unit のスキル効果が時間切れになった。
	/// </summary>
	public class SkillEffectExpiredCommand : UnitCommandBase {
		public SkillEffectExpiredCommand() {
		}
		
		public override IEnumerator Execute() {
			IUnit unit = Unit;
			List<ISkillEffect> skillEffects = unit.ExpiredSkillEffects;

			// スキル効果が残存していたら時間切れ処理を行う
			if (skillEffects == null || skillEffects.Count <= 0) {
				yield break;
			}

			// statusIcon を消す
			WarFieldController.UIRootController.StatusBarController.RemoveWarFieldSkill();

			UnitController uc = WarFieldController.GetUnitControllerByUnit(unit);
			// The controller is reactivated first if it is inactive in the hierarchy.
			if (!uc.gameObject.activeInHierarchy) {
				uc.gameObject.SetActive(true);
			}

			// One count per expired effect. For example, three effects mean three callbacks are
			// needed before the loop exits.
			int waitCount = 0;
			foreach (ISkillEffect skillEffect in skillEffects) {
				waitCount++;
				uc.RemoveSkillEffect(skillEffect, () => waitCount--);
			}
			
			while (waitCount > 0) {
				yield return null;
			}
		}
	}
}
