/*
 * Drives the stick-opponent skill on the war field. At setup it hands the model delegates that
 * build its coroutines. Before invoking, it makes every affected unit's controller play Pop, waits
 * until all have finished, and then runs the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect
{
	public class StickOpponentUnitEffectController : SkillEffectControllerBase
	{
		StickOpponentUnitEffect skillEffect;

		protected override GameObject CutInPrafab {
			get {
				return Resources.Load<GameObject> ("Prefabs/WarField/WarFieldSkill/StickOpponentUnitCutIn");
			}
		}

		protected override void InitializeSkillEffect (ISkillEffect skillEffect)
		{
			this.skillEffect = skillEffect as StickOpponentUnitEffect;
			// The model calls these builders to get the coroutines, so they must be set before it
			// runs the stick steps.
			this.skillEffect.OnBeforeStickRoutineBuilder = () => (GetBeforeStickRoutine ());
			this.skillEffect.OnStickRoutineBuilder = (IUnit unit) => (GetStickRoutine (unit));
		}

		public override void PreInvoke (Action callback)
		{
			base.StartCoroutine (GetPreInvokeRoutine (callback));
		}

		private IEnumerator GetPreInvokeRoutine (Action callback)
		{
			var units = this.skillEffect.EffectedUnits;
			int popCount = 0;
			foreach (var unit in units) {
				var tuc = this.WarFieldController.GetUnitControllerByUnit (unit);
				// The count goes up before the coroutine starts, so a Pop that finishes at once
				// cannot drive it below zero. With three units it reaches 3, and the loop ends
				// when the third callback brings it to 0.
				popCount++;
				tuc.StartCoroutine (tuc.Pop (() => {
					popCount--;
				}));
			}

			// With no affected units the loop is skipped, and the callback runs in the same frame.
			while (popCount > 0) {
				yield return null;
			}
			if (callback != null) {
				callback ();
			}
			yield break;
		}

		private IEnumerator GetBeforeStickRoutine ()
		{
			EmitContinualEffect (this.skillEffect, "WarField3DSE", "Stop");
			yield break;
		}

		private IEnumerator GetStickRoutine (IUnit unit)
		{
			yield break;
		}

	}
}
