/*
 * Controls a particle effect in parts. It can play fully, play only the loop with an optional
 * start duration, play without the loop with an optional stop duration, or stop over a duration
 * with a callback.
 */
using System;

namespace Landetix.GameComponent.WarField.Controller.ParticleEffect {
    public interface IParticleEffectController {
        void Play(Action callback);

        void PlayLoopPart(float? startDuration);

        void PlayWithoutLoopPart(float? stopDuration, Action callback);

        void Stop(float duration, Action callback);
    }
}
