/*
 * Drives a two-sprite halo: Initialize stacks the sprite depths and puts the two clips on separate
 * animation layers, Show and StartAnimation start the clips, and EndAnimation hides the halo and
 * stops both.
 */
using UnityEngine;

namespace Landetix.GameComponent.CharacterTraitTransmission.Controller
{
    public class HaloController : GameBehaviour
    {
        [SerializeField]
        private UISprite flash1;
        [SerializeField]
        private UISprite flash2;

        public HaloController()
        {
        }

        public void Initialize(int baseDepth)
        {
            flash1.depth = baseDepth;
            // flash2 always draws one depth above flash1.
            flash2.depth = baseDepth + 1;

            // Separate layers let Play start one clip without stopping the other, since Play stops
            // only clips on the same layer.
            GetComponent<Animation>()["Rotation"].layer = 1;
            GetComponent<Animation>()["HaloShowing"].layer = 2;

        }

        public void Show()
        {
            GetComponent<Animation>().Play("HaloShowing");
        }

        public void StartAnimation()
        {
            GetComponent<Animation>().Play("Rotation");
        }

        public void EndAnimation()
        {
            GetComponent<AnimatedAlpha>().alpha = 0f;
            GetComponent<Animation>().Stop("HaloShowing");
            GetComponent<Animation>().Stop("Rotation");
        }
    }
}
