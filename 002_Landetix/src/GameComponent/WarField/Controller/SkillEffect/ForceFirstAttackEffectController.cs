/*
 * Presents the force-first-attack skill. InitializeSkillEffect gives the effect model routine
 * builders. PreInvoke pops each affected unit and calls back once every pop has finished. The
 * before-add routine starts the continual vfx and sound without waiting, and the per-unit routine
 * does nothing. The base class shows the cut-in at begin-invoke and destroys this component at
 * end-invoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using Landetix.GameComponent.WarField.Controller.SkillEffect.Vfx;
using TeldaRel.DeAL;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect
{
	public class ForceFirstAttackEffectController : SkillEffectControllerBase
	{
		private ForceFirstAttackEffect skillEffect = null;
		
		protected override GameObject CutInPrafab
		{
			get
			{
				return Resources.Load<GameObject>("Prefabs/WarField/WarFieldSkill/ForceFirstAttackCutIn");
			}
		}
		
		protected override void InitializeSkillEffect(ISkillEffect skillEffect)
		{
			this.skillEffect = skillEffect as ForceFirstAttackEffect;
			this.skillEffect.OnBeforeAddEffectRoutineBuilder = () => GetBeforeAddEffectRoutine();
			this.skillEffect.OnAddEffectRoutineBuilder = (unit) => GetAddEffectRoutine(unit);
		}
		
		public override void PreInvoke(Action callback)
		{
			StartCoroutine(GetPreInvokeRoutine(callback));
		}
		
		private IEnumerator GetPreInvokeRoutine(Action callback)
		{
			var units = skillEffect.EffectedUnits;
			// Raised before each Pop and lowered by its callback; with an empty unit list the
			// callback runs inside PreInvoke itself.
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
		
		private IEnumerator GetBeforeAddEffectRoutine()
		{
			// Ends right after starting the effect, so the model goes on while vfx and sound play.
			EmitContinualEffect(skillEffect, "WarField3DSE", "FirstAttack");
			yield break;
		}
		
		private IEnumerator GetAddEffectRoutine(IUnit unit)
		{
			yield break;
		}
	}
}
