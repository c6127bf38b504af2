/*
 * Turns a skill effect model into its matching controller component. A static table, filled once
 * by the type initializer, maps each effect's runtime type to a controller type. Each call adds
 * that component to the war field controller's GameObject and initializes it with that controller
 * and the effect before handing it back.
 */
using System;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect
{

	public class SkillEffectControllerFactory
	{
		private WarFieldController warFieldController;
		/// <summary>
		/// Keys are exact runtime types, so a subclass of a listed effect does not match its
		/// parent's entry.
		/// </summary>
		private static Dictionary<Type, Type> typeBySkillEffectType;

		public SkillEffectControllerFactory (WarFieldController warFieldController)
		{
			this.warFieldController = warFieldController;
		}

		static SkillEffectControllerFactory ()
		{
			typeBySkillEffectType = new Dictionary<Type, Type> () {
				{typeof(RecoverUnitLifeEffect), typeof(RecoverUnitLifeEffectController)},
				{typeof(ForceFirstAttackEffect), typeof(ForceFirstAttackEffectController)},
				{typeof(AddUnitExtraMoveCountEffect), typeof(AddUnitExtraMoveCountEffectController)},
				{typeof(StickOpponentUnitEffect), typeof(StickOpponentUnitEffectController)},
			};
		}

		public ISkillEffectController CreateSkillEffect (ISkillEffect skillEffect)
		{
			// The indexer throws KeyNotFoundException for an effect type missing from the table,
			// unlike the vfx lookup, which returns null.
			var controllerType = typeBySkillEffectType [skillEffect.GetType ()];
			// AddComponent adds a fresh component on every call, so two calls for the same effect
			// give two controllers.
			var controllerComponent = this.warFieldController.gameObject.AddComponent (controllerType) as ISkillEffectController;

			controllerComponent.Initialize (this.warFieldController, skillEffect);

			return controllerComponent;
		}
	}
}
