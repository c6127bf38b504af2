/*
 * Area highlight effect that picks one of two prefabs by area type and treats its Ground_Glow01
 * child as the looping part, so play-with-callback fires immediately.
 */
using System.Collections.Generic;

namespace Landetix.GameComponent.NPCWarField.Controller.ParticleEffect {
    public class SelectableAreaEffectController : ParticleEffectControllerBase {
        private string effectPrefabPath;
        public SelectableAreaEffectController() {

        }

        /// <summary>
        /// With the loop starting at 0, PlayLoopPart plays from the beginning and
        /// PlayWithoutLoopPart stops after a zero-second wait.
        /// </summary>
        protected override float LoopPartStartAt {
            get {
                return 0;
            }
        }

        protected override string EffectPrefabPath {
            get {
                return effectPrefabPath;
            }
        }

        protected override List<string> LoopParticleRelativePaths {
            get {
                return new List<string>() {
                    "Ground_Glow01"
                };
            }
        }

        /// <summary>
        /// Type 0 picks the first prefab, and every other value picks the second; the path must be
        /// set before base.Initialize reads it.
        /// </summary>
        public void Initialize(uint areaType) {
            if(areaType == 0) {
                effectPrefabPath = "Prefabs/WarField/Effects/fx_corps_move_blue01";
            } else {
                effectPrefabPath = "Prefabs/WarField/Effects/fx_corps_move_blue02";
            }
            base.Initialize();
        }

    }
}
