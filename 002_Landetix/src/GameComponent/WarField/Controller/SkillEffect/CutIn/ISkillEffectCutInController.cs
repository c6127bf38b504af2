/*
 * Adds an Initialize overload taking a character ID and a resource cache, beside the inherited one
 * that takes only a skip flag.
 */
using Landetix.Library.Resource;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect.CutIn {
    public interface ISkillEffectCutInController : ICutInController {
        void Initialize(uint characterID, IResourceCache resourceCache);
    }
}
