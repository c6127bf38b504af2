/*
 * Gives the shared skill vfx base the prefab, a loop start of 1 and three looping particle child
 * paths for the first-attack effect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect.Vfx
{
	public class ForceFirstAttackVfxController : SkillVfxControllerBase
	{
		protected override float LoopPartStartAt {
			get {
				return 1f;
			}
		}

		protected override string EffectPrefabPath {
			get {
				return "Prefabs/WarField/Effects/fx_ui_plot_first_attack01";
			}
		}

		protected override List<string> LoopParticleRelativePaths {
			get {
				return new List<string>{
					"ground_glow/Flare01_lp",
					"ground_glow/Flare02_lp",
					"ground_glow/Forcus_par01_lp",
				};
			}
		}
	}
}
