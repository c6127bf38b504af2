/*
 * Presents an extra-move-count skill effect. InitializeSkillEffect hands the effect model two
 * routine builders to call later. PreInvoke pops every affected unit and calls back once all pops
 * have finished. The before-add routine shows switches on the unit buttons, starts the continual
 * effect and sound, and waits for the switches. The per-unit add routine finishes at once.
 */
using System;
using System.Collections;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using Landetix.GameComponent.WarField.Controller.SkillEffect.Vfx;
using TeldaRel.DeAL;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect
{
	public class AddUnitExtraMoveCountEffectController : SkillEffectControllerBase
	{
		/// <summary>
		/// Typed view of the effect given to InitializeSkillEffect; the as-cast yields null for any
		/// other effect type.
		/// </summary>
		private AddUnitExtraMoveCountEffect skillEffect = null;

		protected override GameObject CutInPrafab
		{
			get
			{
				return Resources.Load<GameObject>("Prefabs/WarField/WarFieldSkill/AddUnitExtraMoveCountCutIn");
			}
		}

		protected override void InitializeSkillEffect(ISkillEffect skillEffect)
		{
			this.skillEffect = skillEffect as AddUnitExtraMoveCountEffect;
			// Builders are stored rather than routines, so each call makes a fresh iterator for
			// the model to run.
			this.skillEffect.OnBeforeAddExtraMoveCountRoutineBuilder = () => GetBeforeAddExtraMoveCountRoutine();
			this.skillEffect.OnAddExtraMoveCountRoutineBuilder = (unit) => GetAddExtraMoveCountRoutine(unit);
		}
		
		public override void PreInvoke(Action callback)
		{
			StartCoroutine(GetPreInvokeRoutine(callback));
		}
		
		private IEnumerator GetPreInvokeRoutine(Action callback)
		{
			var units = skillEffect.EffectedUnits;
			// Shared with the Pop callbacks: raised before each Pop starts and lowered when it
			// ends, so the loop waits for every unit; with no units the callback runs inside
			// PreInvoke itself.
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
		
		
		private IEnumerator GetBeforeAddExtraMoveCountRoutine()
		{
			int waitCount = 0;
			var currentUnit = WarFieldController.WarField.GetCurrentPlayer().Deck.CurrentUnit;
			foreach(IUnit unit in skillEffect.EffectedUnits)
			{
				// The current unit of the current player's deck gets no switch.
				if(currentUnit != unit)
				{
					// Only units with a button controller show a switch, so only those are counted.
					var buttonController = WarFieldController.UIRootController.GetUnitButtonControllerByUnit(unit);
					if(null != buttonController)
					{
						++waitCount;
						buttonController.ShowSwitch(() => --waitCount);
					}
				}
			}
			// Started before the wait, so the effect and sound overlap the switch animations.
			EmitContinualEffect(skillEffect, "WarField3DSE", "QuickMove");
			while(0 < waitCount)
			{
				yield return null;
			}
		}
		
		private IEnumerator GetAddExtraMoveCountRoutine(IUnit unit)
		{
			yield break;
		}
	}
}
