using UnityEngine;

namespace TeldaRel
{
    /// <summary>
    /// Keeps an orthographic camera showing the whole base screen width: on a screen taller than
    /// the base (ScreenSetting), the camera's size grows from BaseOrthoGraphicSize by as much.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class CameraController : MonoBehaviour
    {
        /// <summary> The screen size (portrait) that the game's layouts and cameras are made for. </summary>
        public static class ScreenSetting
        {
            public const float BaseWidth = 640f;

            public const float BaseHeight = 960f;
        }

        [SerializeField]
        private float baseOrthoGraphicSize;

        /// <summary> The camera's size on the base screen. </summary>
        public float BaseOrthoGraphicSize
        {
            get { return this.baseOrthoGraphicSize; }
            set
            {
                this.baseOrthoGraphicSize = value;
                this.Apply();
            }
        }

        private void Awake()
        {
            if (this.baseOrthoGraphicSize <= 0f)
            {
                this.baseOrthoGraphicSize = this.GetComponent<Camera>().orthographicSize;
            }
            this.Apply();
        }

        private void Apply()
        {
            float screenRatio = (float)Screen.height / Screen.width;
            float baseRatio = ScreenSetting.BaseHeight / ScreenSetting.BaseWidth;
            this.GetComponent<Camera>().orthographicSize = this.baseOrthoGraphicSize * Mathf.Max(1f, screenRatio / baseRatio);
        }
    }
}
