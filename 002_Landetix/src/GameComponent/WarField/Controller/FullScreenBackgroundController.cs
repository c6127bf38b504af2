/*
 * Manages a full-screen backdrop made of a tinted overlay texture and a blurred capture of the
 * screen, and fades both in and out. Initialize runs once: it loads the overlay and mask textures
 * into the overlay material, sizes both widgets to the UI root and loads the blur camera prefab.
 * PrepareTexture captures the screen and blurs it through a temporary camera over several frames,
 * leaving the result on the blur widget. Show and Hide play fade clips and apply VisibleRate to
 * both widgets' colours every frame, raising BeforeShow and AfterHide around the fades.
 */
using System;
using System.Collections;
using Landetix.GameComponent.Common;
using UnityEngine;
using Landetix.GameComponent.NPCWarField.Helper;
using Landetix.GameComponent.WarField.Helper;

namespace Landetix.GameComponent.WarField.Controller
{
    public class FullScreenBackgroundController : GameBehaviour
    {
        #region event

        // 表示処理開始時
        public event Action BeforeShow = () => { };

        // 非表示処理完了時
        public event Action AfterHide = () => { };

        #endregion

        #region inspector公開フィールド

        [SerializeField] private UITexture overlayUITexture;
        [SerializeField] private UITexture blurUITexture;

        /// <summary>
        /// UpdateColor multiplies the overlay colour and the blur widget's white by this value, so
        /// 0 makes both transparent and 1 gives full colour.
        /// </summary>
        [SerializeField] public float VisibleRate;

        [SerializeField] private Color color;

        [SerializeField] private Animation selfAnimation;

        #endregion

        #region フィールド

        /// <summary>
        /// Starts true so the first Show fades in; it is flipped before each fade, so a repeated
        /// Show or Hide during a fade returns at once and runs its callback immediately.
        /// </summary>
        private bool isHidden = true;

        // 非表示されているかどうか
        public bool IsHidden
        {
            get { return isHidden; }
        }

        private GameObject blurCameraPrefab;
        private RenderTexture workRenderTexture;
        private bool isInitialized;

        #endregion

        #region Setup

        private void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Guard so Start and ReInitialize do not set up twice; ReInitialize clears it first.
            if (isInitialized) return;
            isInitialized = true;

            isHidden = true;

            var overlayTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>("Textures/WarField/Background/UIBackgroundOverlay.png");
            var overlayMaskTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>("Textures/WarField/Background/UIBackgroundOverlay_mask.png");
            overlayUITexture.material.SetTexture("_MainTex", overlayTexture);
            overlayUITexture.material.SetTexture("_MaskTex", overlayMaskTexture);

            overlayUITexture.enabled = true;
            // The overlay starts transparent until UpdateColor applies VisibleRate.
            overlayUITexture.color = Color.clear;

            blurUITexture.enabled = true;

            var uiRoot = GetComponentInParent<UIRoot>();
            var uiCamera = uiRoot.GetComponentInChildren<Camera>();

            // For example, manualHeight 640 with orthographicSize 1 gives a height of 640, and an
            // aspect of 1.5 gives a width of 960.
            var height = uiRoot.manualHeight * uiCamera.orthographicSize;
            var width = height*uiCamera.aspect;

            overlayUITexture.SetRect(0f, 0f, width, height);
            overlayUITexture.SetAnchor(uiRoot.gameObject);
            overlayUITexture.leftAnchor.Set(0f, 0);
            overlayUITexture.rightAnchor.Set(1f, 0);
            overlayUITexture.bottomAnchor.Set(0f, 0);
            overlayUITexture.topAnchor.Set(1f, 0);

            // Divided by the camera's viewport fraction, so a camera with rect width 0.5 turns a
            // width of 960 into 1920.
            blurUITexture.width = (int)(width/uiCamera.rect.width);
            blurUITexture.height = (int) (height/uiCamera.rect.height);

            blurCameraPrefab = Resources.Load("Prefabs/WarField/BlurCamera") as GameObject;

            selfAnimation.wrapMode = WrapMode.Once;
        }

        /// <summary>
        /// リソースを破棄して再初期化する。
        /// </summary>
        public void ReInitialize()
        {
            isInitialized = false;
            // Frees both cached textures, then reruns the whole setup with the guard cleared.
            CachedResourceManager.Instance.ResourceCache.DisposeResource("Textures/WarField/Background/UIBackgroundOverlay.png");
            CachedResourceManager.Instance.ResourceCache.DisposeResource("Textures/WarField/Background/UIBackgroundOverlay_mask.png");
            Initialize();
        }

        /// <summary>
        /// テクスチャを破棄する。
        /// </summary>
        public void ClearTexture()
        {
            blurUITexture.mainTexture = null;
        }
        #endregion

        #region テクスチャ作成

        /// <summary>
        /// ぼかした背景を生成する。
        /// 生成後はコールバックが通知される。
        ///</summary>
        public IEnumerator PrepareTexture(Action callback)
        {
            // Waits until rendering has finished so ReadPixels copies the completed frame.
            yield return new WaitForEndOfFrame();

            var width = Screen.width;
            var height = Screen.height;

            // スクリーンショット保存のためのテクスチャを作成
            var ssTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
            ssTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            ssTexture.Apply();

            // ぼかしのためのカメラを作成
            var blurCameraGameObject = Instantiate(blurCameraPrefab) as GameObject;
            var uiRoot = GetComponentInParent<UIRoot>();
            var uiCamera = uiRoot.GetComponentInChildren<Camera>();
            // Placed beside the UI root and given the same height and orthographic size so the
            // capture is drawn at the same scale.
            blurCameraGameObject.transform.parent = uiRoot.transform.parent;
            var blurUIRoot = blurCameraGameObject.GetComponent<UIRoot>();
            var blurCamera = blurCameraGameObject.GetComponentInChildren<Camera>();
            var blurUITexture = blurCameraGameObject.GetComponentInChildren<UITexture>();
            blurUIRoot.manualHeight = uiRoot.manualHeight;
            blurCamera.orthographicSize = uiCamera.orthographicSize;
            blurCamera.rect = new Rect(0f, 0f, 1f, 1f);
            blurCamera.fieldOfView = uiCamera.fieldOfView;
            var rt = new RenderTexture(Screen.width, Screen.height, 0);
            blurCamera.targetTexture = rt;
            blurUITexture.SetRect(0f, 0f, width, height);

            blurUITexture.SetAnchor(blurUIRoot.gameObject);
            blurUITexture.leftAnchor.Set(0f, 0);
            blurUITexture.rightAnchor.Set(1f, 0);
            blurUITexture.bottomAnchor.Set(0f, 0);
            blurUITexture.topAnchor.Set(1f, 0);

            // シェーダによるぼかし処理
            var blurMat = new Material(Shader.Find("Custom/SimpleBlur"));
            blurMat.hideFlags = HideFlags.HideAndDontSave;
            blurMat.SetFloat("_Distance", 0.0025f);
            blurUITexture.material = blurMat;

            blurUITexture.mainTexture = ssTexture;

            // During the frame awaited here, the blur camera draws the screenshot through the blur
            // material into its first render texture.
            yield return new WaitForEndOfFrame();

            if (workRenderTexture == null)
            {
                workRenderTexture = new RenderTexture(Screen.width, Screen.height, 0);
            }

            // From here two render textures alternate: the previous frame's output is shown to the
            // blur camera while it renders into the other, so each frame blurs the last result
            // again.
            rt = workRenderTexture;

            blurUITexture.material = blurMat;
            blurUITexture.mainTexture = blurCamera.targetTexture;
            blurCamera.targetTexture = rt;

            yield return new WaitForEndOfFrame();

            // Swaps again: the texture just rendered becomes the input, and the older one becomes
            // the target for the last pass.
            rt = blurUITexture.mainTexture as RenderTexture;
            blurUITexture.material = blurMat;
            blurUITexture.mainTexture = blurCamera.targetTexture;
            blurCamera.targetTexture = rt;

            yield return new WaitForEndOfFrame();

            blurUITexture.material = blurMat;
            // Assigns the field, not the local blur widget of the same name; rt now holds the
            // result of the final pass.
            this.blurUITexture.mainTexture = rt;

            // Detaches the textures before destroying the temporary material, widget, camera
            // object and screenshot; the result texture stays alive for display.
            blurCamera.targetTexture = null;
            blurUITexture.material = null;
            blurUITexture.mainTexture = null;
            DestroyImmediate(blurMat);
            DestroyImmediate(blurUITexture);
            DestroyImmediate(blurCameraGameObject);
            DestroyImmediate(ssTexture);

            // Releases assets no longer referenced once the temporary objects are gone.
            Resources.UnloadUnusedAssets();

            if (callback != null) callback();
        }

        #endregion

        #region 描写設定
        /// <summary>
        /// ベースdepthを設定する。
        /// </summary>
        public void SetBaseDepth(int depth)
        {
            blurUITexture.depth = depth;
            // The overlay is drawn one depth above the blur so the tint sits on top of it.
            overlayUITexture.depth = depth + 1;
        }
        #endregion

        #region Appear / Hide

        /// <summary>
        /// UIウィジェットを表示する。
        /// </summary>
        public void Show(Action callback)
        {
            StartCoroutine(ShowRoutine(callback));
        }

        private IEnumerator ShowRoutine(Action callback)
        {
            if (!this.isHidden)
            {
                if (callback != null) callback();
                yield break;
            }            
            
            this.isHidden = false;

            BeforeShow();

            selfAnimation.Play("FullScreenBackgroundVisibleRateFadeIn");
            // Colour is refreshed every frame while the clip plays and once more afterwards, so
            // the final VisibleRate is applied.
            while (selfAnimation.isPlaying)
            {
                UpdateColor();
                yield return null;
            }
            UpdateColor();

            if (callback != null) callback();
        }

        /// <summary>
        /// UIウィジェットを非表示にする。
        /// </summary>
        public void Hide(Action callback)
        {
            StartCoroutine(HideRoutine(callback));
        }

        private IEnumerator HideRoutine(Action callback)
        {
            if (this.isHidden)
            {
                if (callback != null) callback();
                yield break;
            }
            this.isHidden = true;

            selfAnimation.Play("FullScreenBackgroundVisibleRateFadeOut");
            while (selfAnimation.isPlaying)
            {
                UpdateColor();
                yield return null;
            }
            UpdateColor();

            // AfterHide is raised only after a real fade-out, not when Hide finds the backdrop
            // already hidden.
            AfterHide();
            if (callback != null) callback();
        }
        #endregion

        private void UpdateColor()
        {
            overlayUITexture.color = color * VisibleRate;
            overlayUITexture.MarkAsChanged();
            blurUITexture.color = Color.white * VisibleRate;
            blurUITexture.MarkAsChanged();
        }
    }
}
