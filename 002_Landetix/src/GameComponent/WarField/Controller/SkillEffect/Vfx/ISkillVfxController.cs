/*
 * Adds a parameterless Initialize to the particle effect contract for skill visuals.
 */
using Landetix.GameComponent.WarField.Controller.ParticleEffect;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect.Vfx {
    public interface ISkillVfxController : IParticleEffectController {
        void Initialize();
    }
}
