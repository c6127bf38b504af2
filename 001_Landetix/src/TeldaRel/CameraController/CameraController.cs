using UnityEngine;

namespace TeldaRel.CameraController
{
    /// <summary>
    /// Keeps an orthographic camera showing the whole base screen width: on a screen taller than
    /// the base (ScreenSetting), the camera's size grows from BaseOrthoGraphicSize by as much.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class CameraController : MonoBehaviour
    {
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
