/*
 * Exposes the PvP UI root camera and dialog panel, and shows or hides the UI by enabling or
 * disabling that camera.
 */
using Landetix.GameComponent.Pvp.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpUIRootController : GameBehaviour
    {
        [SerializeField]
        private Camera uiRootCamera;
        [SerializeField]
        private UIPanel dialogPanel;

        private bool visible;

        public Camera UIRootCamera { get { return uiRootCamera; } }
        public UIPanel DialogPanel { get { return dialogPanel; } }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                uiRootCamera.enabled = value;
            }
        }

        /// <summary>
        /// Turns the camera off without touching visible, which already defaults to false.
        /// </summary>
        public void Initialize()
        {
            uiRootCamera.enabled = false;
        }
    }
}
