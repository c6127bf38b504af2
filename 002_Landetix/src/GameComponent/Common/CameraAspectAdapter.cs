/*
 * Keeps the camera's view consistent across screen shapes in two ways. Just before each cull, the
 * vertical field of view is scaled by the screen's height/width divided by a base height/width
 * from ScreenSetting. It is restored after rendering, so the stored fieldOfView never keeps the
 * correction. Separately, Update letterboxes or pillarboxes the viewport rect when the
 * width/height ratio falls outside [minAspectRatio, maxAspectRatio], but only while both
 * enableViewPortRect and enableAspectRatioRange are set.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common
{
    /// <summary>
    /// 指定されたアスペクト比に応じてViewPortRectを調整し、
    /// カメラのアスペクト比の変化による視野範囲の変更を防ぎます。
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class CameraAspectAdapter : Landetix.GameBehaviour
    {
        private Camera thisCameraCache;
        private Camera thisCamera
        {
            get
            {
                if (thisCameraCache == null)
                {
                    thisCameraCache = GetComponent<Camera>();
                }
                return thisCameraCache;
            }
        }

        /// <summary>
        /// Both limits are width/height ratios; the defaults are 9:16 (0.5625) and 3:4.5 (about
        /// 0.667).
        /// </summary>
        [SerializeField]
        public float minAspectRatio = 9.0f / 16.0f;
        [SerializeField]
        public float maxAspectRatio = 3.0f / 4.5f;

        [SerializeField]
        public bool enableAspectRatioRange = true;
        [SerializeField]
        public bool enableViewPortRect = true;

        /// <summary>
        /// Cache for AspectRatioRate; the -1 values make the first read compute it.
        /// </summary>
        private float lastAspectRatioForFov = -1.0f;
        private float aspectRatioRate = -1.0f;

        private float lastAspectRatioForRect = -1.0f;

        /// <summary>
        /// FOV saved in OnPreCull and put back in OnPostRender; -1 means there is nothing to
        /// restore.
        /// </summary>
        private float fovWithoutCorrection = -1.0f;

        private float AspectRatioRate
        {
            get
            {
                float currentRatio = (float)Screen.height / Screen.width;
                if (aspectRatioRate < 0.0f || currentRatio != lastAspectRatioForFov)
                {
                    float baseRatio = TeldaRel.CameraController.ScreenSetting.BaseHeight / TeldaRel.CameraController.ScreenSetting.BaseWidth;

                    if (enableAspectRatioRange)
                    {
                        // The bounds are inverted because this ratio is height/width, so with the
                        // defaults the clamp range is 1.5 to about 1.778.
                        currentRatio = Mathf.Clamp(currentRatio, 1.0f / maxAspectRatio, 1.0f / minAspectRatio);
                    }

                    aspectRatioRate = currentRatio / baseRatio;
                    lastAspectRatioForFov = currentRatio;
                }

                return aspectRatioRate;
            }
        }

        void OnPreCull()
        {
            fovWithoutCorrection = GetComponent<Camera>().fieldOfView;
            // Restoring in OnPostRender is what keeps this multiply from compounding frame after
            // frame.
            GetComponent<Camera>().fieldOfView *= AspectRatioRate;
        }

        void OnPostRender()
        {
            if (fovWithoutCorrection > 0.0f)
            {
                GetComponent<Camera>().fieldOfView = fovWithoutCorrection;
                fovWithoutCorrection = -1.0f;
            }
        }

        void Update()
        {
            if (enableViewPortRect && enableAspectRatioRange)
            {
                SetViewportRect();
            }
        }

        private void SetViewportRect()
        {
            float currentRatio = (float)Screen.width / Screen.height;
            if (lastAspectRatioForRect == currentRatio)
            {
                return;
            }

            Rect rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
            if (currentRatio > maxAspectRatio)
            {
                // 横長すぎ
                float width = maxAspectRatio / currentRatio;
                // Example: a 1920x1080 screen gives 1.778 > 0.667, so width = 0.667 / 1.778 =
                // 0.375 and xMin = 0.3125, a centred vertical strip.
                float xMin = (1.0f - width) * 0.5f;
                rect = new Rect(xMin, 0.0f, width, 1.0f);
            }
            else if (currentRatio < minAspectRatio)
            {
                // 縦長すぎ
                float height = currentRatio / minAspectRatio;
                // Example: a 1080x2340 screen gives 0.4615 < 0.5625, so height ≈ 0.821 and yMin ≈
                // 0.090, a centred horizontal band.
                float yMin = (1.0f - height) * 0.5f;
                rect = new Rect(0.0f, yMin, 1.0f, height);
            }
            else
            {
                // no normalization
            }

            thisCamera.rect = rect;
            lastAspectRatioForRect = currentRatio;
        }
    }
}
