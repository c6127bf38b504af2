/*
 * Maps skill effect model types to the vfx controller types that show them. The table is built
 * once, and lookups by an effect's exact runtime type return null when it is absent.
 */
using System;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Skill.Effect;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect.Vfx
{
	public class SkillVfxControllerType
	{
		private static Dictionary<Type, Type> typeBySkillEffectType;

		public SkillVfxControllerType ()
		{
		}

		static SkillVfxControllerType ()
		{
			typeBySkillEffectType = new Dictionary<Type, Type> () {
				{typeof(RecoverUnitLifeEffect), typeof(RecoverUnitLifeVfxController)},
				{typeof(ForceFirstAttackEffect), typeof(ForceFirstAttackVfxController)},
				{typeof(AddUnitExtraMoveCountEffect), typeof(AddUnitExtraMoveCountVfxController)},
				{typeof(StickOpponentUnitEffect), typeof(StickOpponentUnitVfxController)},
			};
		}

		/// <summary>
		/// For example, a StickOpponentUnitEffect gives StickOpponentUnitVfxController. An effect
		/// type missing from the table gives null rather than an exception.
		/// </summary>
		public static Type GetTypeBySkillEffect (ISkillEffect skillEffect)
		{
			var type = skillEffect.GetType ();

			if (!typeBySkillEffectType.ContainsKey (type)) {
				return null;	// effect do not neccesarity needs vfx
			}

			return typeBySkillEffectType [type];
		}
	}
}
