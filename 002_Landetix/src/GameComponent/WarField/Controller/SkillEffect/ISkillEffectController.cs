/*
 * Binds a skill effect to the war field controller through Initialize, and has a PreInvoke step
 * taking an Action callback.
 */
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using System;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect {
    public interface ISkillEffectController {
        void Initialize(WarFieldController warFieldController, ISkillEffect skillEffect);

        void PreInvoke(Action callback);
    }
}
