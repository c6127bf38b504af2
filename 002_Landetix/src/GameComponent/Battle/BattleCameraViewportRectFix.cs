/*
 * Keeps the visible aspect between 9:16 and 2:3 by shrinking the camera viewport into centered
 * bars when the screen is wider or narrower than that range. For orthographic cameras with a
 * CameraController, it also rescales the orthographic size. It runs in the editor too, and
 * recalculates only when the screen's width-to-height ratio changes.
 */
using UnityEngine;
using TeldaRel;
using static TeldaRel.CameraController;


namespace Landetix.GameComponent.Battle {
    [RequireComponent(typeof(Camera))]
    [ExecuteInEditMode]
    public class BattleCameraViewportRectFix : GameBehaviour
    {
        public enum FixMode
        {
            Both,
            OnlyHeight,
            OnlyWidth,
            Dont
        }

        public const float minAspectRatio = 0.5625f; // 9/16
        public const float maxAspectRatio = (2.0f / 3.0f);	// 0.666
        /// <summary>
        /// Selects which limits apply: OnlyWidth limits wide screens, OnlyHeight limits narrow
        /// ones, Both limits both, and Dont keeps the full viewport and orthographic size.
        /// </summary>
        private FixMode fixMode = FixMode.Both;

        private Camera thisCameraCache;
        private Camera thisCamera
        {
            get
            {
                if (thisCameraCache == null)
                {
                    thisCameraCache = this.GetComponent<Camera>();
                }

                return thisCameraCache;
            }
        }

        /// <summary>
        /// -1 can never equal a real ratio, so the first call always computes the rect.
        /// </summary>
        private float preAspectRatio = -1f;

        private void Start()
        {
            this.SetViewportRect();
        }

        private void Update()
        {
            this.SetViewportRect();
        }

        /// <summary>
        /// The orthographic size sets half the visible height. Between 9:16 and the base aspect it
        /// grows by base/aspect so the base width still fits; for example, at 0.6 against a base of
        /// 0.625 it grows by about 1.04.
        /// </summary>
        private void SetOrthoGraphSizeForHeightFix()
        {
            CameraController cameraController = this.gameObject.GetComponent<CameraController>();

            if (cameraController == null)
            {
                return;
            }

            if (!this.thisCamera.orthographic)
            {
                return;
            }

            if (this.fixMode == FixMode.Dont)
            {
                return;
            }

            float aspectRatio = (float)Screen.width / (float)Screen.height;
            float baseAspectRatio = ScreenSetting.BaseWidth / ScreenSetting.BaseHeight;

            if (minAspectRatio <= aspectRatio && aspectRatio < baseAspectRatio)
            {
                this.thisCamera.orthographicSize = cameraController.BaseOrthoGraphicSize * (baseAspectRatio / aspectRatio);
            }
            else
                if (aspectRatio < minAspectRatio)
                {
                    // Below 9:16 with height fixing on, the viewport is already letterboxed to
                    // 9:16, so the size stops growing at base/min. OnlyWidth has no letterbox and
                    // keeps scaling by the real ratio.
                    if (this.fixMode == FixMode.Both || fixMode == FixMode.OnlyHeight)
                    {
                        this.thisCamera.orthographicSize = cameraController.BaseOrthoGraphicSize * (baseAspectRatio / minAspectRatio);
                    }
                    else
                        if (this.fixMode == FixMode.OnlyWidth)
                        {
                            this.thisCamera.orthographicSize = cameraController.BaseOrthoGraphicSize * (baseAspectRatio / aspectRatio);
                        }
                }
                else
                    if (baseAspectRatio <= aspectRatio)
                    {
                        this.thisCamera.orthographicSize = cameraController.BaseOrthoGraphicSize;
                    }
        }

        private void SetViewportRect()
        {
            float aspectRatio = (float)Screen.width / (float)Screen.height;

            if(this.preAspectRatio == aspectRatio)
            {
                return;
            }

            Rect rect = new Rect(0f, 0f, 1f, 1f);

            // Wider than 2:3 gets side bars. At 0.75, width = 0.667/0.75 ≈ 0.889 and startX ≈
            // 0.056, which centers the view.
            if (maxAspectRatio < aspectRatio)
            {
                if (fixMode == FixMode.OnlyWidth || fixMode == FixMode.Both)
                {
                    float width = maxAspectRatio / aspectRatio;
                    float startX = (1f - width) * 0.5f;

                    rect = new Rect(startX, 0f, width, 1f);
                }
            }
            else
                if (aspectRatio < minAspectRatio)
                {
                    // Narrower than 9:16 gets top and bottom bars. At 0.5, height = 0.5/0.5625 ≈
                    // 0.889 and startY ≈ 0.056.
                    if (fixMode == FixMode.OnlyHeight || fixMode == FixMode.Both)
                    {
                        float height = aspectRatio / minAspectRatio;
                        float startY = (1f - height) * 0.5f;

                        rect = new Rect(0f, startY, 1f, height);
                    }
                }

            this.thisCamera.rect = rect;
            this.preAspectRatio = aspectRatio;
            // Runs after the rect is set, and only when the ratio has changed.
            this.SetOrthoGraphSizeForHeightFix();
        }
    }
}
