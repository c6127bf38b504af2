/*
 * Gives the shared skill vfx base the prefab for the life-recovery effect, with a loop start of 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect.Vfx
{
	public class RecoverUnitLifeVfxController : SkillVfxControllerBase
	{
		protected override float LoopPartStartAt {
			get {
				return 0f;
			}
		}

		protected override string EffectPrefabPath {
			get {
				return "Prefabs/WarField/Effects/fx_ui_plot_recovery01";
			}
		}

		protected override List<string> LoopParticleRelativePaths {
			get {
				// No child particles are listed as looping parts for this effect.
				return new List<string> ();
			}
		}
	}
}
