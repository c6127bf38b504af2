/*
 * Declares a cut-in with Initialize, whose skip flag defaults to false, Play with an Action
 * callback, and OnClickCutIn for clicks.
 */
using System;

namespace Landetix.GameComponent.WarField.Controller {
    public interface ICutInController {
        void Initialize(bool canSkip = false);

        void Play(Action callback);

        void OnClickCutIn();
    }
}
