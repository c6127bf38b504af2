/*
 * Wraps a dialog's show and hide animations with a shared full-screen backdrop and with HUD and
 * footer handling. Showing can hide the HUD and footer in parallel, wait for both, prepare the
 * blurred backdrop and start its fade-in, and then run the subclass's PlayShow. Hiding runs the
 * same steps in reverse. Six flags choose which of these steps run, and the backdrop work is
 * delegated to the FullScreenBackgroundController found under the backdrop object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.NPCWarField.Model;
using TeldaRel;
using TeldaRel.Localize;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.NPCWarField.Helper;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// フルスクリーンで表示されるダイアログコントローラの抽象クラスです。
	/// </summary>
	public abstract class FullScreenDialogController : DialogControllerBase
	{
		/// <summary>
		/// Optional in the inspector; when it is left empty, Start uses the FullScreenBackground
		/// child of the UI root.
		/// </summary>
		[SerializeField]
		protected GameObject FullScreenBackgroundGameObject;
		
		private Animation fullScreenBackgroundAnimation;
		private FullScreenBackgroundController backgroundController;
		protected UIRootController UIRootController;

		/// <summary>
		/// Passed to the backdrop's UpdateColor each time the colour is refreshed.
		/// </summary>
		[SerializeField]
		protected Color backgroundColorMult = new Color(1f, 1f, 1f, 1f);

		/// <summary>
		/// 表示時に背景を表示するかどうかを取得または設定をします。
		/// </summary>
		public bool ShowBackgroundOnShow
		{
			get;
			set;
		}
		/// <summary>
		/// 非表示時に背景を非表示にするかどうかを取得または設定をします。
		/// </summary>
		public bool HideBackgroundOnHide
		{
			get;
			set;
		}

		/// <summary>
		/// 表示時にハッドを非表示にするかどうかを指示します
		/// </summary>
		public bool HideHudBeforeShow
		{
			get;
			set;
		}

		/// <summary>
		/// 非表示時にハッドを表示化するかどうかを取得、設定をします
		/// </summary>
		public bool ShowHudAfterHide
		{
			get; set;
		}

		/// <summary>
		/// 表示時にフッターを非表示化するかどうかを取得、設定をします
		/// </summary>
		public bool HideFooterBeforeShow
		{
			get; set;
		}

		/// <summary>
		/// 非表示時にフッターを表示化するかどうかを取得、設定をします
		/// </summary>
		public bool ShowFooterAfterHide
		{
			get; set;
		}
		
		/// <summary>
		/// 初期化処理を実行します。
		/// </summary>
		protected override void Start()
		{
			base.Start();
			
			var uiRoot = this.GetComponentInParent<UIRoot>();
			this.UIRootController = uiRoot.GetComponent<UIRootController>();

			if (this.FullScreenBackgroundGameObject == null)
			{
				var fullScreenBackground = uiRoot.transform.Find("FullScreenBackground");
				this.FullScreenBackgroundGameObject = fullScreenBackground.gameObject;
			}
			this.fullScreenBackgroundAnimation = this.FullScreenBackgroundGameObject.GetComponent<Animation>();
			// Once makes each backdrop clip stop at its end, so isPlaying turns false and the
			// polling loops below can finish.
			this.fullScreenBackgroundAnimation.wrapMode = WrapMode.Once;
			var background = this.FullScreenBackgroundGameObject.transform.FindChild("Background");
			this.backgroundController = background.GetComponent<FullScreenBackgroundController>();

			// Every flag is reset here, so a value set before Start runs is overwritten; set the
			// flags after Start.
			this.ShowBackgroundOnShow = false;
			this.HideBackgroundOnHide = false;
			this.HideHudBeforeShow = false;
			this.ShowHudAfterHide = false;
			this.HideFooterBeforeShow = false;
			this.ShowFooterAfterHide = false;
		}

		/// <summary>
		/// 基準となる奥行き描画順を指定します。
		/// </summary>
		public virtual void SetBaseDepth(int depth)
		{
			this.backgroundController.SetBaseDepth(depth);
		}
		
		/// <summary>
		/// 表示化（Show）のルーチンを取得します。
		/// </summary>
		protected override IEnumerator GetShowRoutine(Action callback)
		{
			// Counts the outstanding HUD and footer callbacks, so both hides run at the same time
			// and the routine resumes only after both have called back. With both flags set, the
			// count goes from 0 to 2 and back to 0, and it relies on each callback actually being
			// invoked.
			int waitCount = 0;
			if (this.HideHudBeforeShow)
			{
				++waitCount;
				this.UIRootController.HideHud(() => { --waitCount; });
			}

			// Footer の隠蔽も、一緒に行えるようにしておく
			if (this.HideFooterBeforeShow)
			{
				++waitCount;
				this.UIRootController.HideButtons(() => { --waitCount; });
			}

			// Hud と Footer の隠蔽が完了するのを待つ。
			while (waitCount > 0)
			{
				yield return null;
			}

			// Only the backdrop's preparation is awaited; its fade-in keeps running while PlayShow
			// starts.
			if (this.ShowBackgroundOnShow)
			{
				bool preparingBackground = true;
				this.ShowBackground(
					() =>
					{
						preparingBackground = false;
					},
					null
				);

				while (preparingBackground)
				{
					yield return null;
				}
			}

			// Yielding the started coroutine suspends this routine until PlayShow finishes.
			yield return this.StartCoroutine(PlayShow());

			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// 非表示化（Hide）のルーチンを取得します。
		/// </summary>
		protected override IEnumerator GetHideRoutine(Action callback)
		{
			// The backdrop fade-out is started but not awaited, so it runs alongside PlayHide.
			if (this.HideBackgroundOnHide)
			{
				this.HideBackground(null);	
			}
			
			yield return this.StartCoroutine(PlayHide());
			
			// 非表示後に Hud を再表示する。
			int waitCount = 0;
			// Uses the same counter as showing: the HUD and footer reappear together, and the
			// callback waits for both.
			if (this.ShowHudAfterHide)
			{
				++waitCount;
				this.UIRootController.ShowHud(() => { --waitCount; });
			}
			
			// フッターも非表示後に再表示する。
			if (this.ShowFooterAfterHide)
			{
				++waitCount;
				this.UIRootController.ShowButtons(() => { --waitCount; });
			}
			
			// Hud と Footer の再表示の完了を待つ。
			while (waitCount > 0)
			{
				yield return null;
			}

			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// 背景画像を読み込んで表示のアニメーションを再生します
		/// </summary>
		/// <param name="onPrepared">背景の準備完了後に実行する処理</param>
		/// <param name="callback">再生完了後に実行する処理</param>
		protected virtual void ShowBackground(Action onPrepared, Action callback)
		{
			this.StartCoroutine(GetShowBackgroundRoutine(onPrepared, callback));
		}

		/// <summary>
		/// 背景画像を読み込んで表示のアニメーションを再生するルーチンを返します。
		/// </summary>
		/// <param name="onPrepared">背景の準備完了後に実行する処理</param>
		/// <param name="callback">再生完了後に実行する処理</param>
		protected virtual IEnumerator GetShowBackgroundRoutine(Action onPrepared, Action callback)
		{
			var backgroundPrepared = false;
			// PrepareTexture runs as its own coroutine and signals through the flag, which this
			// loop polls once per frame.
			this.StartCoroutine(this.backgroundController.PrepareTexture(
				() =>
				{
					backgroundPrepared = true;
				}
			));

			while (!backgroundPrepared)
			{
				yield return null;
			}

			if (onPrepared != null)
			{
				onPrepared();
			}

			this.fullScreenBackgroundAnimation.Play("FullScreenBackgroundShow");
			// The colour is reapplied every frame while the clip plays and once more after it
			// ends, so the final values are set even on the frame the clip stops.
			while(this.fullScreenBackgroundAnimation.isPlaying)
			{
				this.UpdateBackgroundColor();
				yield return null;
			}
			this.UpdateBackgroundColor();

			if(callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// 背景画像の非表示のアニメーションを再生します
		/// </summary>
		/// <param name="callback">再生完了後に実行する処理</param>
		protected virtual void HideBackground(Action callback)
		{
			this.StartCoroutine(GetHideBackgroundRoutine(callback));
		}

		/// <summary>
		/// 背景画像の非表示のアニメーションを再生するルーチンを返します
		/// </summary>
		/// <param name="callback">再生完了後に実行する処理</param>
		protected virtual IEnumerator GetHideBackgroundRoutine(Action callback)
		{
			this.fullScreenBackgroundAnimation.Play("FullScreenBackgroundHide");
			while(this.fullScreenBackgroundAnimation.isPlaying)
			{
				this.UpdateBackgroundColor();
				yield return null;
			}
			// The backdrop texture is released only after the last colour update, so the blurred
			// image stays visible until the fade-out ends.
			this.UpdateBackgroundColor();
			// 背景テクスチャをクリアしておく。
			this.backgroundController.ClearTexture();

			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// 背景の colorMult を呼び出して色を更新します。
		/// </summary>
		private void UpdateBackgroundColor()
		{
			this.backgroundController.UpdateColor(backgroundColorMult);
		}
	}
}
