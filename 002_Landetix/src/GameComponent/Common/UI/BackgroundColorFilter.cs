/*
 * Shows or hides a blurred background sprite and picks its sprite by filter type. The active flag
 * is applied to the sprite object in Awake and whenever the property is set. The getter reports
 * active only when a sprite is assigned, and with no sprite the setter forces the flag to false.
 * Setting the type swaps the sprite name for CITY or WARFIELD; Awake applies only the active flag,
 * not the type.
 */
using UnityEngine;

using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Common.UI
{
    public class BackgroundColorFilter : Landetix.GameBehaviour
    {
        [SerializeField]
        private UISprite bgColorFilter;
        [SerializeField]
        private BgFilterType bgColorFilterType;
        [SerializeField]
        private bool bgColorFilterActive = true;

        public bool BgColorFilterActive
        {
            get
            {
                // With no sprite assigned this is false even if the serialized flag is true.
                return bgColorFilter != null && bgColorFilterActive;
            }
            set
            {
                if (bgColorFilter != null)
                {
                    bgColorFilterActive = value;
                    bgColorFilter.gameObject.SetActive(value);
                }
                else
                {
                    bgColorFilterActive = false;
                }
            }
        }

        public BgFilterType BgColorFilterType
        {
            get
            {
                return bgColorFilterType;
            }
            set
            {
                bgColorFilterType = value;
                // The type is stored even without a sprite, but the sprite name changes only when
                // one is assigned.
                if (bgColorFilter != null)
                {
                    switch (bgColorFilterType)
                    {
                        case BgFilterType.CITY:
                            bgColorFilter.spriteName = "DomesticBlurredBG";
                            break;

                        case BgFilterType.WARFIELD:
                            bgColorFilter.spriteName = "blurredBG";
                            break;
                    }
                }
            }
        }

        public enum BgFilterType
        {
            CITY,
            WARFIELD,
        }

        void Awake()
        {
            // Applies the serialized flag at load, so the inspector value decides the starting
            // visibility.
            bgColorFilter.gameObject.SetActive(bgColorFilterActive);
        }

    }
}
