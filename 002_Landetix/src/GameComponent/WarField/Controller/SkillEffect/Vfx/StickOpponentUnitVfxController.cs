/*
 * Gives the shared skill vfx base the prefab, a loop start of 1.12 and two looping particle child
 * paths for the stick-opponent effect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect.Vfx
{
	public class StickOpponentUnitVfxController : SkillVfxControllerBase
	{
		protected override float LoopPartStartAt {
			get {
				return 1.12f;
			}
		}

		protected override string EffectPrefabPath {
			get {
				return "Prefabs/WarField/Effects/fx_ui_plot_stop01";
			}
		}

		protected override List<string> LoopParticleRelativePaths {
			get {
				return new List<string>{
					"ground_glow/Biri_par01_lp",
					"ground_glow/Yellow_par01_lp"
				};
			}
		}
	}
}
