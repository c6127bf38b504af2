/*
 * Keeps a button's widget and box collider in step: enabling it in the editor outside play mode
 * re-applies the snap flag, which turns on collider auto-resize and, when snapping, resizes the
 * collider and makes the widget pixel-perfect.
 */
using UnityEngine;
using Landetix.GameComponent.Common.Sound;
using TeldaRel;

namespace Landetix.GameComponent.Common.UI {
    [RequireComponent(typeof(BoxCollider))]
    public class UISimpleButton : GameButton {
        [SerializeField]
        private bool bSnap = false;

        protected override void OnEnable() {
            base.OnEnable();
            if(Application.isEditor && !Application.isPlaying) {
                Rebuild();
            }
        }

        public virtual void Rebuild() {
            ToggleSnap(bSnap, true);
        }

        private void ToggleSnap(bool inSnap, bool force = false) {
            // force bypasses the unchanged check, so Rebuild re-applies the current setting even
            // though bSnap already equals it.
            if(bSnap == inSnap && !force) return;
            bSnap = inSnap;
            var myWidget = Widget;
            myWidget.autoResizeBoxCollider = true;
            if(bSnap) {
                myWidget.ResizeCollider();
                Widget.MakePixelPerfect();
            }
        }
    }
}
