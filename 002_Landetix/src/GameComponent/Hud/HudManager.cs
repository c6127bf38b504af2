/*
 * Lazily built singleton that owns the HUD. Every static accessor calls Initialize, and only the
 * first call loads the UIHud prefab from Resources, finds the Header, Footer, HudFilter and
 * camera, marks the HUD DontDestroyOnLoad and hides the header and footer. Geometry updates on the
 * HUD panel re-run ResetAnchors. The Show/Hide wrappers null-check Header or Footer, while the
 * lock/unlock wrappers call Footer directly. Destroying the manager also destroys the HUD object.
 */
using UnityEngine;
using System;
using TeldaRel;

namespace Landetix.GameComponent.Hud
{
/// <summary>
/// HUD のコントロールを行う。
/// </summary>
public class HudManager : Singleton<HudManager> {
		/// <summary>
		/// ヘッダ情報
		/// </summary>
        private Header header;
		/// <summary>
		/// フッタ情報
		/// </summary>
        private Footer footer;
        /// <summary>
		/// フィルター 
		/// </summary>
		private HudFilter filter;
        /// <summary>
		/// パネル
		/// </summary>
        private UIPanel panel;
        /// <summary>
		/// HUD 本体
		/// </summary>
        private GameObject hudObject;
        /// <summary>
		/// HUD カメラ
		/// </summary>
        private Camera hudCamera;

        /// <summary>
		/// 初期化したかどうか
		/// </summary>
        private bool isInitialized = false;

		/// <summary>
		/// ヘッダー
		/// </summary>
        public static Header Header
        {
            get {
                // Reading any of these properties builds the HUD on first use, so even a plain
                // query has that side effect.
                Instance.Initialize();
                return Instance.header;
            }
        }

		/// <summary>
		/// フッター
		/// </summary>
        public static Footer Footer
        {
            get {
                Instance.Initialize();
                return Instance.footer;
            }
        }

		/// <summary>
		/// フィルター 
		/// </summary>
		public static HudFilter Filter
		{
			get {
				Instance.Initialize();
        		return Instance.filter;
        	}
        }

        public static Camera HudCamera
        {
            get {
                Instance.Initialize();
                return Instance.hudCamera;
            }
        }

        /// <summary>
        /// 初期化したかどうか
        /// </summary>
        public static bool IsInitialized() {
            // Checks IsInstanceExist before touching Instance, so this query short-circuits when
            // no instance exists.
            return IsInstanceExist && Instance.isInitialized;
        }

        private void Start () {

		}

		/// <summary>
		/// 初期化
		/// </summary>
        private void Initialize() {
            // すでに作られていたらスキップ
            if(hudObject != null) {
                // Guarded by hudObject, so once the HUD exists every further accessor call returns
                // here immediately.
                return;
            }

			// 生成
            UnityEngine.Object res = UnityEngine.Resources.Load("Prefabs/Hud/UIHud", typeof(GameObject));
            // Spawns the prefab at the origin with no rotation; the lookups below all search this
            // one instance.
            hudObject = Instantiate(res, Vector3.zero, Quaternion.identity) as GameObject;

            
            header = hudObject.GetComponentInChildren<Header>();
            // The header and footer both start in NonCity mode until a Show call passes another
            // mode.
            header.Initialize(HudMode.NonCity);

            footer = hudObject.GetComponentInChildren<Footer>();
            footer.Initialize(HudMode.NonCity);

            panel = hudObject.GetComponent<UIPanel>();
			// Anchors are re-checked whenever the panel rebuilds its geometry.
			panel.onGeometryUpdated += () =>
			{
				ResetAnchors();
			};
            
            // The HUD camera is the first Camera found under the instance.
            hudCamera = hudObject.GetComponentInChildren<Camera>();

			// もう消さない
			GameObject.DontDestroyOnLoad(hudObject);

            // WORKAROUND  初期状態で表示されてしまう
            header.gameObject.SetActive(false);
            // Both stay hidden until ShowHeader or ShowFooter is called.
            footer.gameObject.SetActive(false);

            // The filter is looked up last, after the header and footer have been hidden.
            filter = hudObject.GetComponentInChildren<HudFilter>();

			// 初期化完了
            isInitialized = true;
		}

		/// <summary>
		/// アンカーのリセット	
		/// </summary>
        public static void ResetAnchors()
        {
            // Uses Instance without Initialize, so before the HUD is built panel is still null and
            // the method returns.
            var hudManager = HudManager.Instance;

			// Anchors are reset only when the panel exists and has no anchorCamera; otherwise
			// nothing happens.
			if(hudManager.panel == null) return;
            else if(hudManager.panel.anchorCamera == null)
            {
                hudManager.panel.ResetAnchors();
            }
        }

		#region -- 表示制御
		/// <summary>
		/// Header 周りの制御
		/// </summary>
		public static void ShowHeader(HudMode mode){if(Header!=null){Header.Show(mode);}}
		/// <summary>
		/// The optional callback and the guard flag are passed straight through to Header.Hide.
		/// </summary>
		public static void HideHeader(Action callback = null, bool isGuardOperation = false) {if(Header!=null){Header.Hide(callback, isGuardOperation);}}

		/// <summary>
		/// Footer 周りの制御
		/// </summary>
		public static void ShowFooter(HudMode mode, bool isForceTweenItems = false) {if(Footer!=null){Footer.Show(mode, isForceTweenItems);}}
		/// <summary>
		/// The callback and the tween flag are passed straight through to Footer.Hide.
		/// </summary>
		public static void HideFooter(Action callback = null, bool isForceTweenItems = false) {if(Footer!=null){Footer.Hide(callback, isForceTweenItems);}}

        /// <summary>
        /// すべて操作不能
        /// </summary>
		public static void LockAllFooterButtons()
		{
            // Unlike the Show/Hide wrappers, these lock and unlock wrappers call Footer without a
            // null check.
            Footer.LockAllButtons();
		}

        /// <summary>
        /// コンフィグ操作不能
        /// </summary>
        public static void LockOptionButton()
        {
            Footer.LockOptionButton();
        }

        /// <summary>
        /// コンフィグ操作不能解除
        /// </summary>
        public static void UnlockOptionButton()
        {
            Footer.UnlockOptionButton();
        }

        /// <summary>
        /// すべて操作不能解除
        /// </summary>
		public static void UnlockAllFooterButtons()
		{
			Footer.UnlockAllButtons();
		}

        /// <summary>
        /// 城ボタンを操作不能
        /// </summary>
        public static void LockCastleButton()
        {
            Footer.LockCastleButton();
        }

        /// <summary>
        /// バトルボタンを操作不能
        /// </summary>
        public static void LockBattleButton()
        {
            Footer.LockBattleButton();
        }


        /// <summary>
		/// バトルボタンの操作の解除
		/// </summary>
        public static void UnlockBattleButton()
        {
            Footer.UnlockBattleButton();
        }

        /// <summary>
        /// 城ボタンの操作の解除
        /// </summary>
        public static void UnlockCastleButton()
        {
            Footer.UnlockCastleButton();
        }

		/// <summary>
		/// アクティブ化切り替え
		/// </summary>
		public static void SetCameraActive(bool isActive)
        {
            // Initialize runs first so that hudCamera is guaranteed to be assigned before it is
            // toggled.
            TeldaRel.Singleton<HudManager>.Instance.Initialize();
            TeldaRel.Singleton<HudManager>.Instance.hudCamera.gameObject.SetActive(isActive);
        }
        #endregion

		#region -- 後始末
		protected override void OnDestroy() {
			base.OnDestroy();

			// Also destroys the HUD object that DontDestroyOnLoad kept alive across scenes.
			if(hudObject!=null)	Destroy(hudObject);
		}
		#endregion
	}
}
