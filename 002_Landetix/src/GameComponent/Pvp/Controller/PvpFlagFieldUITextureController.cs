/*
 * Shows a texture on this object's UITexture and, on first request, makes it touchable: a
 * BoxCollider is sized to the texture's width and height, and a UITouchEventHandler is added. Each
 * accessor looks up its component lazily and caches it, so callers only need SetFlagFieldTexture
 * or TouchEventHandler.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    [RequireComponent(typeof(UITexture))]

    public class PvpFlagFieldUITextureController : GameBehaviour
    {
        [SerializeField]
        private UITexture flagFieldViewer;

        [SerializeField]
        private BoxCollider boxCollider;
        private UITouchEventHandler touchEventHandler;

		/// <summary>
		/// When the serialized field is unset, falls back to the UITexture on this object and logs
		/// an error if that lookup also returns null.
		/// </summary>
		private UITexture FlagFieldViewer
        {
		    get
            {
                if (flagFieldViewer == null)
	            {
                    flagFieldViewer = GetComponent<UITexture>();
                    if (null == flagFieldViewer)
			        {
                        Debug.LogError("failed tyo GetComponent<UITexture>()");
			        }
	            }
			    return flagFieldViewer;
            }
		}

        /// <summary>
        /// A new BoxCollider is added only while the field is null; after that the same collider is
        /// reused.
        /// </summary>
        private BoxCollider ThisBoxCollider
        {
            get
            {
                if (boxCollider == null)
                {
                    boxCollider = this.gameObject.AddComponent<BoxCollider>();
                }
                return boxCollider;
            }
        }

        public void SetFlagFieldTexture(Texture texture)
        {
            FlagFieldViewer.mainTexture = texture;
        }

        public UITouchEventHandler TouchEventHandler
        {
            get
            {
                // The handler is built on the first read only, so later reads return the same
                // component and do not resize the collider again.
                if (touchEventHandler == null)
                {
                    touchEventHandler = CreateTouchEvnetHander();
                }
                return touchEventHandler;
            }
        }

        /// <summary>
        /// The collider is sized before the handler component is added. Example: a 200 by 100
        /// texture gives a collider of size (200, 100, 0).
        /// </summary>
        private UITouchEventHandler CreateTouchEvnetHander()
        {
            FlagFieldViewer.autoResizeBoxCollider = true;

            var scale = new Vector3();  
            scale.x = FlagFieldViewer.width;
            scale.y = FlagFieldViewer.height;
            scale.z = 0;
            ThisBoxCollider.size = scale;

            return gameObject.AddComponent<UITouchEventHandler>();
        }
    }
}
