/*
 * Finds or makes the vfx component for a skill effect on a given root object. An existing
 * component of that type is reused, so Initialize runs only for a newly added one.
 */
using System;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect.Vfx
{
	public class SkillVfxControllerFactory
	{

		public SkillVfxControllerFactory ()
		{
		}

		public ISkillVfxController GetOrCreateVfx (ISkillEffect skillEffect, GameObject rootGameObject)
		{
			var controllerType = SkillVfxControllerType.GetTypeBySkillEffect (skillEffect);
			// Effects with no vfx mapping get null, so callers must check.
			if (controllerType == null) {
				return null;
			}
			return GetOrCreateVfx (controllerType, rootGameObject);
		}

		public ISkillVfxController GetOrCreateVfx (Type type, GameObject rootGameObject)
		{
			// Any component of the type on the root is reused, whatever effect it was made for.
			var vfx = rootGameObject.GetComponent (type) as ISkillVfxController;

			if (vfx == null) {
				vfx = rootGameObject.AddComponent (type) as ISkillVfxController;
				vfx.Initialize ();
			}
			return vfx;
		}
	}
}
