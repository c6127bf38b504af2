/*
 * Keeps the UIWidget on the same object sized to its panel every frame, in edit mode as well.
 * Width and Height come from the parent UIPanel. In Enable mode they are scaled by the UI camera's
 * orthographic size, and width also by the viewport's width-to-height ratio; in Disable mode the
 * panel size is used as it is. The panel and camera are found lazily and cached, and without a
 * panel the widget's own size is returned, so the widget keeps the size it has.
 */
using Landetix;
using Landetix.GameComponent.Common;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// バトルのユーザーインタフェースのパネルです。
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(UIWidget))]
    public class BattleUIPanelFix : GameBehaviour
    {
        /// <summary>
        /// フィックスの状態。
        /// </summary>
        private enum FixMode
        {
            /// <summary>
            /// フィックスする
            /// </summary>
            Enable = 0,

            /// <summary>
            /// フィックスしない
            /// </summary>
            Disable,
        }

        /// <summary>
        /// フィックスモード。
        /// </summary>
        [SerializeField]
        private FixMode fixMode = FixMode.Enable;

        /// <summary>
        /// バトルのユーザーインタフェースウィジットのキャッシュ。
        /// </summary>
        private UIWidget uiWidgetCache;
        /// <summary>
        /// バトルのユーザーインタフェースのパネルのキャッシュ。
        /// </summary>
        private UIPanel uiPanelCache;
        /// <summary>
        /// バトルのユーザーインタフェース用のカメラキャッシュ。
        /// </summary>
        private Camera thisCameraCache;

        /// <summary>
        /// バトルのユーザーインタフェースウィジットを取得します。
        /// </summary>
        private UIWidget uiWidget
        {
            get
            {
                if (this.uiWidgetCache == null)
                {
                    this.uiWidgetCache = this.GetComponent<UIWidget>();
                }
                return this.uiWidgetCache;
            }
        }

        /// <summary>
        /// バトルのユーザーインタフェースの親パネルを取得します。
        /// </summary>
        private UIPanel uiPanel
        {
            get
            {
                if (this.uiPanelCache == null)
                {
                    // Tries the widget's own panel, then UIPanel.Find from this transform on this
                    // object's layer; while both give null, the search repeats on every access.
                    UIPanel panel = this.uiWidget.panel;
                    if (panel == null)
                    {
                        panel = UIPanel.Find(this.gameObject.transform, true, this.gameObject.layer);
                    }
                    this.uiPanelCache = panel;
                }

                return this.uiPanelCache;
            }
        }

        /// <summary>
        /// バトルのユーザーインタフェースカメラを取得します。
        /// </summary>
        private Camera ThisCamera
        {
            get
            {
                // Looks for a UICamera anywhere under the panel's root and takes its Camera; until
                // one is found, each access searches again and the viewport and size properties
                // fall back to 1.
                if (this.thisCameraCache == null && this.uiPanel != null)
                {
                    UICamera camera = this.uiPanel.root.GetComponentInChildren<UICamera>();
                    if (camera != null)
                    {
                        this.thisCameraCache = camera.GetComponent<Camera>();
                    }
                }

                return this.thisCameraCache;
            }
        }

        /// <summary>
        /// ビューポートの矩形幅。
        /// </summary>
        private float ViewportRectWidth
        {
            get
            {
                if (this.ThisCamera != null)
                {
                    return this.ThisCamera.rect.width;
                }

                // 1 is the neutral value: with no camera, both the Enable-mode width and height
                // reduce to the panel size multiplied by 1.
                return 1.0f;
            }
        }

        /// <summary>
        /// ビューポートの矩形高さ。
        /// </summary>
        private float ViewportRectHeight
        {
            get
            {
                if (this.ThisCamera != null)
                {
                    return this.ThisCamera.rect.height;
                }

                return 1.0f;
            }
        }

        /// <summary>
        /// カメラの正射率。
        /// </summary>
        private float OrthographicSize
        {
            get
            {
                if (this.ThisCamera != null)
                {
                    return this.ThisCamera.orthographicSize;
                }

                return 1.0f;
            }
        }
        
        /// <summary>
        /// 幅。
        /// </summary>
        public float Width        
        {
            get
            {
                if (this.uiPanel == null)
                {
                    return this.uiWidget.width;
                }

                if (this.fixMode == FixMode.Disable)
                {
                    return this.uiPanel.width;
                }

                // Scales by viewport width over height and by the orthographic size; for example,
                // panel width 1000, a viewport 0.5 wide and 1 high, and size 1 give 500.
                return this.uiPanel.width * this.ViewportRectWidth * this.OrthographicSize / this.ViewportRectHeight;
            }
        }

        /// <summary>
        /// 高さ。
        /// </summary>
        public float Height
        {
            get
            {
                if (this.uiPanel == null)
                {
                    return this.uiWidget.height;
                }

                if (this.fixMode == FixMode.Disable)
                {
                    return this.uiPanel.height;
                }

                // Height ignores the viewport rect and is scaled only by the orthographic size;
                // for example, height 600 with size 2 gives 1200.
                return this.uiPanel.height * this.OrthographicSize;
            }
        }

        /// <summary>
        /// アルファ値。
        /// </summary>
        public float Alpha 
        {
            get 
            {
                return this.uiWidget.alpha;
            }

            set
            {
                this.uiWidget.alpha = value;
            }
        }
        
        /// <summary>
        /// 開始します。
        /// </summary>
        void Start()
        {
            // Sized once at start so the widget is right before the first Update.
            this.SetWidgetSize();
        }

        /// <summary>
        /// 更新します。
        /// </summary>
        void Update()
        {
            // Runs every frame, so changes in panel size, camera rect or orthographic size are
            // picked up without any separate notification.
            this.SetWidgetSize();
        }
        
        /// <summary>
        /// ウィジット幅を設定します。
        /// </summary>
        private void SetWidgetSize()
        {
            // Cast to int for the integer widget size, which truncates, so 499.9 becomes 499.
            this.uiWidget.width = (int)this.Width;
            this.uiWidget.height = (int)this.Height;
        }
    }
}
