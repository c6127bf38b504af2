/*
 * Every LateUpdate, in edit mode too, copies the two public gradient colours onto the sibling
 * UILabel, so whatever changes the fields is reflected on the label.
 */
using UnityEngine;
using Landetix;

namespace Landetix.GameComponent.Common.UI
{
    [ExecuteInEditMode]
    public class AnimatedLabelGradientColor : GameBehaviour
    {
        UILabel label;
        public Color gradientTopColor = Color.white;
        public Color gradientBottomColor = Color.white;

        void OnEnable()
        {
            // The label is looked up on each enable, and LateUpdate is called at once so the
            // colours apply on the first frame.
            label = GetComponent<UILabel>();
            LateUpdate();
        }

        void LateUpdate()
        {
            if (label != null)
            {
                label.gradientTop = gradientTopColor;
                label.gradientBottom = gradientBottomColor;
            }
        }
    }
}
