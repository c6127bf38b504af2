/*
 * Gives the shared skill vfx base the prefab, the loop start time and three looping particle child
 * paths for the extra-move-count effect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect.Vfx
{
	public class AddUnitExtraMoveCountVfxController : SkillVfxControllerBase
	{
		protected override float LoopPartStartAt {
			get {
				return 1.47f;
			}
		}

		protected override string EffectPrefabPath {
			get {
				return "Prefabs/WarField/Effects/fx_ui_plot_quick_move01";
			}
		}

		protected override List<string> LoopParticleRelativePaths {
			get {
				// A new list is built on every read of this property.
				return new List<string>{
					"ground_glow/Flare01_lp",
					"ground_glow/Sonic_ring01_lp",
					"ground_glow/Sonic_ring02_lp",
				};
			}
		}
	}
}
