/*
 * Presents the unit-life recovery skill. PreInvoke pops every affected unit and calls back after
 * all pops end. The before-recover routine plays a recovery vfx on each affected unit's status
 * icon, plays the sound once, waits two seconds, then refreshes the character icons and the
 * low-life alert. The per-unit routine asks the unit's controller to show its new life.
 */
using System;
using System.Collections;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using Landetix.GameComponent.WarField.Controller.SkillEffect.Vfx;
using Landetix.GameComponent.Common.Sound;
using TeldaRel.DeAL;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect
{
	public class RecoverUnitLifeEffectController : SkillEffectControllerBase
	{
		private RecoverUnitLifeEffect skillEffect = null;
		
		protected override GameObject CutInPrafab
		{
			get
			{
				return Resources.Load<GameObject>("Prefabs/WarField/WarFieldSkill/RecoverUnitLifeCutIn");
			}
		}

		protected override void InitializeSkillEffect(ISkillEffect skillEffect)
		{
			this.skillEffect = skillEffect as RecoverUnitLifeEffect;
			this.skillEffect.OnBeforeRecoverRoutineBuilder = () => GetBeforeRecoverRoutine();
			this.skillEffect.OnRecoverRoutineBuilder = (unit) => GetRecoverRoutine(unit);
		}

		public override void PreInvoke(Action callback)
		{
			StartCoroutine(GetPreInvokeRoutine(callback));
		}
		
		private IEnumerator GetPreInvokeRoutine(Action callback)
		{
			var units = skillEffect.EffectedUnits;
			int popCount = 0;
			foreach(var unit in units)
			{
				var tuc = WarFieldController.GetUnitControllerByUnit(unit);
				++popCount;
				tuc.StartCoroutine(tuc.Pop(() => --popCount));
			}
			while(0 < popCount)
			{
				yield return null;
			}
			if(null != callback)
			{
				callback();
			}
		}
		
		private IEnumerator GetBeforeRecoverRoutine()
		{
			var vfxControllerFactory = new SkillVfxControllerFactory();
			int effectCount = 0;
			foreach(var unit in skillEffect.EffectedUnits)
			{
				var uc = WarFieldController.GetUnitControllerByUnit(unit);
				// The vfx is looked up by controller type, not by skill effect as in
				// EmitContinualEffect.
				ISkillVfxController vfxController = vfxControllerFactory.GetOrCreateVfx(
					typeof(RecoverUnitLifeVfxController),
					uc.StatusIcon
				);
				++effectCount;
				vfxController.Play(() =>
				{
					// Each vfx component destroys itself when its play ends.
					Destroy(vfxController as RecoverUnitLifeVfxController);
					--effectCount;
				});
			}
			// Played once, however many units are affected.
			TeldaRel.Singleton<DeALAudio>.Instance.Play(
				"WarField3DSE",
				"RecoverUnitLife"
			);
			// Fixed two-second pause through the base Wait; its callback drops the counter to
			// zero.
			int waitCount = 1;
			StartCoroutine(Wait(2.0f, () => --waitCount));
			while(0 < waitCount)
			{
				yield return null;
			}
			// Runs after the pause, so icons and the alert show the recovered state.
			WarFieldController.UIRootController.UpdateUnitCharacterIcons(null);
			WarFieldController.UIRootController.UpdateLowLifeAlertStatus();
		}
		
		private IEnumerator GetRecoverRoutine(IUnit unit)
		{
			var uc = WarFieldController.GetUnitControllerByUnit(unit);
			bool isUnitEffectCompleted = true;
			// The target life is the unit's LastTotalRemainingLife.
			uc.ChangeLife(unit.LastTotalRemainingLife(), false, () => isUnitEffectCompleted = true);
			while(!isUnitEffectCompleted)
			{
				yield return null;
			}
		}
	}
}
