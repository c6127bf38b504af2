/*
 * Lists dialog transition styles. Normal is first, so it is the default value 0.
 */
namespace Landetix.GameComponent.WarField.Controller {
    public enum DialogTransitionMode {
        Normal,
        SlideLeft,
        SlideRight,
    }
}
