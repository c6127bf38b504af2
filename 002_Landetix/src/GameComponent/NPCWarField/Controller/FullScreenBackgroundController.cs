/*
 * Drives a full-screen backdrop made of two textures: a blurred snapshot of the screen, and a
 * tinted overlay drawn one depth above it. PrepareTexture captures the screen, blurs it through a
 * temporary camera over several frames and keeps the result as the backdrop. ClearTexture and
 * OnDestroy release that texture. UpdateColor fades both textures by VisibleRate, and Start sizes
 * both to the UI camera once.
 */
using System;
using System.Collections;
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.NPCWarField.Helper;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// フルスクリーンにおける背景画像を管理するコントローラクラスです。
	/// </summary>
	public class FullScreenBackgroundController : GameBehaviour
	{

		/// <summary>
		/// 画面の見え具合係数。1.0 で通常表示、0.0 で完全非表示となります。
		/// </summary>
		[SerializeField]
		public float VisibleRate;

		[SerializeField]
		private Color color;

		private UITexture overlayUITexture;
		private UITexture blurUITexture;
		private GameObject blurCameraPrefab;
		/// <summary>
		/// Scratch render target that is kept across calls and reused by every PrepareTexture run.
		/// </summary>
		private RenderTexture workRenderTexture;
		/// <summary>
		/// The texture currently shown as the backdrop. This object owns it and releases it before
		/// replacing it.
		/// </summary>
		private RenderTexture backgroundRenderTexture;

		private void Start()
		{
			this.Initialize();
		}

		private void Update()
		{

		}

		/// <summary>
		/// 初期化を行います。
		/// </summary>
		private void Initialize()
		{
			// Guard so that the setup runs only once, even if Initialize is reached again.
			if (this.overlayUITexture != null)
			{
				return;
			}
			this.overlayUITexture = this.GetComponent<UITexture>();

			var overlayTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>("Textures/WarField/Background/UIBackgroundOverlay.png");
			var maskTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>("Textures/WarField/Background/UIBackgroundOverlay_mask.png");
			this.overlayUITexture.material.SetTexture("_MainTex", overlayTexture);
			this.overlayUITexture.material.SetTexture("_MaskTex", maskTexture);
			this.overlayUITexture.enabled = true;
			// The overlay starts fully transparent; UpdateColor later gives it a visible colour.
			this.overlayUITexture.color = Color.clear;
			
			this.blurUITexture = this.transform.parent.FindChild("BlurTexture").GetComponent<UITexture>();
			this.blurUITexture.enabled = true;

			// 初期サイズをカメラから計算する。
			var uiRoot = this.GetComponentInParent<UIRoot>();
			var camera = uiRoot.GetComponentInChildren<Camera>();

			// h : orthographicSize = m : camera.size (w : orthographicSize = w' : camera.size)
			float cameraHeight = uiRoot.manualHeight * camera.orthographicSize;
			// Example: a manualHeight of 640 and an orthographicSize of 1 give a height of 640,
			// and an aspect of 1.5 then gives a width of 960.
			float cameraWidth = cameraHeight * camera.aspect;
			this.overlayUITexture.SetRect(0, 0, cameraWidth, cameraHeight);
			this.overlayUITexture.SetAnchor(uiRoot.gameObject);
			this.overlayUITexture.leftAnchor.Set(0, 0);
			this.overlayUITexture.rightAnchor.Set(1, 0);
			this.overlayUITexture.bottomAnchor.Set(0, 0);
			this.overlayUITexture.topAnchor.Set(1, 0);

			// カメラの表示領域の割合から、幅と高さをそれぞれ計算して設定する。
			this.blurUITexture.width = (int)(cameraWidth / camera.rect.width);
			// Dividing by the viewport fraction makes the blur texture cover the full screen: a
			// camera rect width of 0.5 turns a width of 960 into 1920, and the height is scaled
			// the same way.
			this.blurUITexture.height = (int)(cameraHeight / camera.rect.height);
			
			this.blurCameraPrefab = Resources.Load("Prefabs/NPCWarField/BlurCamera") as GameObject;
		}

		/// <summary>
		/// 背景カラーを更新します。
		/// </summary>
		public void UpdateColor(Color colorMult)
		{
			// VisibleRate scales all four colour components: at 0.5 the overlay gets half the
			// configured colour, alpha included, and the blur is drawn at half brightness and half
			// alpha. MarkAsChanged makes NGUI rebuild the widgets with the new colour.
			this.overlayUITexture.color = this.color * this.VisibleRate;
			this.overlayUITexture.MarkAsChanged();
			this.blurUITexture.color = Color.white * this.VisibleRate;
			this.blurUITexture.MarkAsChanged();
		}

		/// <summary>
		/// 背景テクスチャをクリアします。
		/// </summary>
		public void ClearTexture()
		{
			this.blurUITexture.mainTexture = null;
			this.ReleaseBackgroundTexture();
		}

		/// <summary>
		/// 背景テクスチャを準備します。
		/// </summary>
		public IEnumerator PrepareTexture(Action callback)
		{
			// フレームの描画完了を待つ。
			yield return new WaitForEndOfFrame();
			
			// 現在のスクリーンショットを保存する。
			int ssWidth = Screen.width;
			int ssHeight = Screen.height;
			var ssRect = new Rect(0, 0, ssWidth, ssHeight);
			var ssTexture = new Texture2D(ssWidth, ssHeight, TextureFormat.RGB24, false);
			// Because this runs after WaitForEndOfFrame, ReadPixels copies the finished frame from
			// the screen buffer; Apply then uploads it so that it can be sampled.
			ssTexture.ReadPixels(ssRect, 0, 0);
			ssTexture.Apply();

			// 背景用の RenderTexture を用意する。
			var blurCameraGameObject = GameObject.Instantiate(this.blurCameraPrefab) as GameObject;
			var uiRoot = this.GetComponentInParent<UIRoot>();
			var uiCamera = uiRoot.GetComponentInChildren<Camera>();
			// The blur camera gets the same parent as the UI root, and the settings below copy the
			// UI camera so the snapshot maps one to one onto the render texture.
			blurCameraGameObject.transform.parent = uiRoot.transform.parent;

			var blurUIRoot = blurCameraGameObject.GetComponent<UIRoot>();
			var blurCamera = blurCameraGameObject.GetComponentInChildren<Camera>();
			var blurUITexture = blurCameraGameObject.GetComponentInChildren<UITexture>();
			blurUIRoot.manualHeight = uiRoot.manualHeight;
			blurCamera.orthographicSize = uiCamera.orthographicSize;
			blurCamera.rect = new Rect(0, 0, 1, 1);
			blurCamera.fieldOfView = uiCamera.fieldOfView;

			var rt1 = new RenderTexture(Screen.width, Screen.height, 0);
			// The first pass renders the blurred snapshot into rt1.
			blurCamera.targetTexture = rt1;
			
			blurUITexture.SetRect(0, 0, ssWidth, ssHeight);
			blurUITexture.SetAnchor(blurUIRoot.gameObject);
			blurUITexture.leftAnchor.Set(0, 0);
			blurUITexture.rightAnchor.Set(1, 0);
			blurUITexture.bottomAnchor.Set(0, 0);
			blurUITexture.topAnchor.Set(1, 0);

			var blurMaterial = new Material(Shader.Find("Custom/SimpleBlur"));
			blurMaterial.hideFlags = HideFlags.HideAndDontSave;
			blurMaterial.SetFloat("_Distance", 0.0025f);
			blurUITexture.material = blurMaterial;

			// スクショを表示させた RenderTexture で描画する。
			blurUITexture.mainTexture = ssTexture;
			// Each end-of-frame wait lets the blur camera render once, so the three passes take
			// three frames: snapshot to rt1, rt1 to rt2, then rt2 back to rt1.
			yield return new WaitForEndOfFrame();

			// 作業用 RenderTexture を用意する。
			if (this.workRenderTexture == null)
			{
				this.workRenderTexture = new RenderTexture(Screen.width, Screen.height, 0);
			}
			var rt2 = this.workRenderTexture;

			// 2枚目 => ぼかし1回め => rt2 に描画。
			blurUITexture.mainTexture = blurCamera.targetTexture;
			blurCamera.targetTexture = rt2;
			yield return new WaitForEndOfFrame();

			// rt2 => ぼかし2回め => rt1 に描画。
			rt1 = blurUITexture.mainTexture as RenderTexture;
			// rt1 is read back from the widget because it is no longer the camera's target. The
			// two textures swap roles, so rt2's image is blurred again into rt1.
			blurUITexture.mainTexture = blurCamera.targetTexture;
			blurCamera.targetTexture = rt1;
			yield return new WaitForEndOfFrame();
			
			// The previous backdrop is released before rt1 takes its place, so only one backdrop
			// texture is alive at a time.
			this.ReleaseBackgroundTexture();
			this.backgroundRenderTexture = rt1;
			this.blurUITexture.mainTexture = rt1;
			// rt1 is detached from the camera before the camera is destroyed, which leaves it in
			// use only as the backdrop's texture.
			blurCamera.targetTexture = null;

			// ぼかし用カメラは役割を終えたので削除する。
			GameObject.Destroy(blurCameraGameObject);

			// The snapshot is no longer sampled, because the widget now shows rt2, so it can be
			// destroyed.
			GameObject.Destroy(ssTexture);

			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// 基準となる奥行き描画順を指定します。
		/// </summary>
		public void SetBaseDepth(int depth)
		{
			this.blurUITexture.depth = depth;
			// The overlay sits one depth above the blur, so it is drawn over it.
			this.overlayUITexture.depth = depth + 1;
		}

		private void ReleaseBackgroundTexture()
		{
			if (this.backgroundRenderTexture != null)
			{
				// Release frees the texture's GPU memory and Destroy removes the object. The field
				// is then nulled so that a second call does nothing.
				this.backgroundRenderTexture.Release();
				GameObject.Destroy(this.backgroundRenderTexture);
				this.backgroundRenderTexture = null;
			}
		}

		void OnDestroy()
		{
			this.ReleaseBackgroundTexture();
			this.blurUITexture = null;
			this.overlayUITexture = null;
		}
	}
}
