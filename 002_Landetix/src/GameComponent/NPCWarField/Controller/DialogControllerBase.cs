/*
 * Base class for dialogs that run a coroutine-driven show or hide effect and then call a
 * caller-supplied callback once. Show and Hide store the callback and call Open or Close.
 * OpenEffect and CloseEffect start the subclass routines, and OnOpen and OnClose lift the touch
 * guard and fire the stored callback. The anchor offsets read in Start let subclasses stretch the
 * widget to its anchor target and later restore its layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	public abstract class DialogControllerBase : GameDialogBase
	{

		/// <summary>
		/// 表示時に実行される処理です。
		/// </summary>
		protected Action onOpened;

		/// <summary>
		/// 非表示時に実行される処理です。
		/// </summary>
		protected Action onClosed;

		/// <summary>
		/// オフセットの初期値を保持します。
		/// </summary>
		private List<int> initialOffsets;

		/// <summary>
		/// UIWidgetコンポーネントを保持します
		/// </summary>
		protected UIWidget UIWidget;

		/// <summary>
		/// Dialogが破棄された際に実行されます。
		/// </summary>
		protected event Action destroy = () => { };

		/// <summary>
		/// 初期化処理を実行します。
		/// </summary>
		protected virtual void Start()
		{
			this.UIWidget = this.GetComponent<UIWidget>();
			
			// Offsets are saved only when a UIWidget exists, and ResetOffset depends on this
			// branch having run. They are kept in the order left, right, bottom, top, which
			// matches the indices ResetOffset reads.
			if (this.UIWidget != null)
			{
				// 初期値を保持しておく。
				this.initialOffsets = new List<int>()
				{
					this.UIWidget.leftAnchor.absolute,
					this.UIWidget.rightAnchor.absolute,
					this.UIWidget.bottomAnchor.absolute,
					this.UIWidget.topAnchor.absolute,
				};
			}
			
		}
		
		/// <summary>
		/// 破棄時に実行される処理です。
		/// </summary>
		protected override void OnDestroy()
		{
			// The destroy event starts as an empty handler, so it can be invoked without a null
			// check; its subscribers run before the base class tears down.
			this.destroy();
			base.OnDestroy();
		}

		/// <summary>
		/// 非表示後に実行される処理です。
		/// </summary>
		protected override void OnClose()
		{
			// The touch guard taken under CloseTouchGuardKey is lifted before the stored callback
			// runs.
			TouchGuardManager.Unguard(this.CloseTouchGuardKey);

			if (this.onClosed != null)
			{
				// The field is cleared before the call, so the callback runs only once, and a
				// callback that calls Hide again can store a new one without it being wiped.
				var callback = this.onClosed;
				this.onClosed = null;
				callback();
			}
		}

		/// <summary>
		/// 非表示化のエフェクトを実行します。
		/// </summary>
		protected override void CloseEffect(Action callback)
		{
			if (callback == null)
			{
				// Null is swapped for a no-op so that subclass routines can call the callback
				// unconditionally.
				callback = () => { };
			}

			this.StartCoroutine(this.GetHideRoutine(callback));
		}
		
		/// <summary>
		/// 表示後に実行される処理です。
		/// </summary>
		protected override void OnOpen()
		{
			TouchGuardManager.Unguard(this.OpenTouchGuardKey);
			
			if (this.onOpened != null)
			{
				// Same pattern as OnClose: clearing the field first lets the callback call Show
				// again safely.
				var callback = this.onOpened;
				this.onOpened = null;
				callback();
			}
		}
		
		/// <summary>
		/// 表示化のエフェクトを実行します。
		/// </summary>
		protected override void OpenEffect(Action callback)
		{
			if (callback == null)
			{
				callback = () => { };
			}
			
			this.StartCoroutine(this.GetShowRoutine(callback));
		}

		/// <summary>
		/// 表示化のルーチンを取得します。
		/// </summary>
		protected abstract IEnumerator GetShowRoutine(Action callback);
		
		/// <summary>
		/// 非表示化のルーチンを取得します。
		/// </summary>
		protected abstract IEnumerator GetHideRoutine(Action callback);

		/// <summary>
		/// 外部から要求される表示メソッド。表示後に実行される処理を渡します。
		/// </summary>
		public void Show(Action callback)
		{
			this.onOpened = callback;
			this.Open();
		}

		/// <summary>
		/// 外部から要求される非表示メソッド。非表示後に実行される処理を渡します。
		/// </summary>
		public void Hide(Action callback)
		{
			this.onClosed = callback;
			this.Close();
		}
		
		/// <summary>
		/// オフセットを削除します。
		/// </summary>
		protected void RemoveOffset()
		{
			// Relative values of 0 and 1 with an absolute offset of 0 pin each edge exactly to the
			// anchor target's edge, so the widget fills the target.
			this.UIWidget.leftAnchor.Set(0, 0);
			this.UIWidget.rightAnchor.Set(1, 0);
			this.UIWidget.bottomAnchor.Set(0, 0);
			this.UIWidget.topAnchor.Set(1, 0);
		}
		
		/// <summary>
		/// オフセットを初期値に戻します。
		/// </summary>
		protected void ResetOffset()
		{
			// Example: with a saved left offset of 20, the left edge returns to 20 units to the
			// right of the target's left edge.
			this.UIWidget.leftAnchor.Set(0, this.initialOffsets[0]);
			this.UIWidget.rightAnchor.Set(1, this.initialOffsets[1]);
			this.UIWidget.bottomAnchor.Set(0, this.initialOffsets[2]);
			this.UIWidget.topAnchor.Set(1, this.initialOffsets[3]);
		}

		/// <summary>
		/// 表示化アニメーションを実行します。
		/// </summary>
		protected abstract IEnumerator PlayShow();
		
		/// <summary>
		/// 非表示化アニメーションを実行します。
		/// </summary>
		protected abstract IEnumerator PlayHide();
	}
}
