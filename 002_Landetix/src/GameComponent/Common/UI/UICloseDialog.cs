/*
 * Turns an NGUI panel into a dialog that opens itself on Start and can be closed by a back button
 * or, optionally, by clicking outside it. Start finds or adopts a UIRoot, brings the dialog to the
 * front, wires the back button to Close, builds the input-blocking collider and then opens the
 * dialog. Overrides of the base class's open and close steps call the protected hooks in order:
 * OnPreDialogOpen, OnDialogOpen (deferred), then OnDialogOpenAnimationFinish plus its event lists
 * on open; OnPreDialogClose, then OnDialogCloseAnimationFinish, OnDialogClose and its event lists
 * on close. While opening, a coroutine invalidates the panel every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	[RequireComponent(typeof(UIPanel))]
	public class UICloseDialog : GameDialogBase
	{
		const int DepthMarginFromForefront = 10;

		[SerializeField] UIButton backButton;
		[SerializeField] bool destroyOnClose = false;
		[SerializeField] bool blockInput = true;

		[SerializeField] bool closeOnClickOutOfArea = false;

		EventDelegate onBackButtonClickEvent;
		EventDelegate onClickOutOfArea;
		UIWidget inputBlockWidget;

		[SerializeField]
		public List<EventDelegate> OnDialogOpenAnimationFinishEvent = new List<EventDelegate>();

		[SerializeField]
		public List<EventDelegate> OnDialogCloseEvent = new List<EventDelegate>();

		public Action OnDialogOpenAnimationFinishAction;
		public Action OnDialogCloseAction;

		public UIButton BackButton { get { return backButton; } }

		public bool DestroyOnClose
		{
			get { return destroyOnClose; }
			set { destroyOnClose = value; }
		}

		public bool BlockInput
		{
			get { return blockInput; }
			set
			{
				// The guard is rebuilt only on a real change and only in play mode; in the editor
				// the serialized value is just stored, and Start builds the guard from it.
				if (blockInput != value)
				{
					blockInput = value;
					if (Application.isPlaying)
					{
						SetupInputGuardCollision();
					}
				}
			}
		}

		public bool CloseOnClickOutOfArea
		{
			get { return closeOnClickOutOfArea; }
			set
			{
				if (closeOnClickOutOfArea != value)
				{
					closeOnClickOutOfArea = value;
					if (Application.isPlaying)
					{
						SetupInputGuardCollision();
					}
				}
			}
		}

		/// <summary>
		/// GetComponent runs on every access; RequireComponent keeps the UIPanel present.
		/// </summary>
		public UIPanel Panel { get { return GetComponent<UIPanel>(); } }

		virtual protected void OnInitialize() { }

		virtual protected void OnFinalize() { }

		virtual protected void OnPreDialogOpen() { }

		virtual protected void OnDialogOpen() { }

		virtual protected void OnDialogOpenAnimationFinish() { }

		virtual protected void OnPreDialogClose() { }

		virtual protected void OnDialogClose() { }

		virtual protected void OnDialogCloseAnimationFinish() { }

		private void Start()
		{
			// The root is looked up by ancestry first, then by layer, then by the name "2DUI".
			UIRoot root = UIMisc.GetUIRoot(gameObject);
			if (root == null)
			{
				root = UIMisc.GetUIRoot(gameObject.layer);
				if (root == null)
				{
					root = UIMisc.GetUIRoot("2DUI");
					// When the dialog falls back to the named root, it takes that root's layer.
					gameObject.layer = root.gameObject.layer;
				}

				// The dialog is reparented only when it was not already under a root.
				transform.parent = root.transform;
			}

			UIMisc.ToForefront(gameObject, false);

			if (backButton != null)
			{
				// The delegate is kept in a field so OnDestroy can remove that same instance from
				// the button.
				onBackButtonClickEvent = new EventDelegate(this, "Close");
				backButton.onClick.Add(onBackButtonClickEvent);
			}

			SetupInputGuardCollision();

			OnInitialize();

			// A dialog that was already opened before Start is not opened a second time.
			if (!IsOpen)
			{
				Open();
			}
		}

		protected override void OnDestroy()
		{
			OnFinalize();

			if (backButton != null)
			{
				backButton.onClick.Remove(onBackButtonClickEvent);
			}

			base.OnDestroy();
		}

		protected override void PrepareOpen()
		{
			base.PrepareOpen();

			// The short Invoke defers PostPrepareOpen until after this call returns, so
			// OnPreDialogOpen runs before OnDialogOpen.
			Invoke("PostPrepareOpen", 0.0001f);

			OnPreDialogOpen();
		}

		void PostPrepareOpen()
		{
			// The coroutine is started by name so that StopCoroutine("InternalRefreshPanel") in
			// OnOpen can end it.
			StartCoroutine("InternalRefreshPanel");

			OnDialogOpen();
		}

		protected override void OnOpen()
		{
			base.OnOpen();

			OnDialogOpenAnimationFinish();
			EventDelegate.Execute(OnDialogOpenAnimationFinishEvent);
			if (OnDialogOpenAnimationFinishAction != null)
			{
				OnDialogOpenAnimationFinishAction();
			}

			StopCoroutine("InternalRefreshPanel");
		}

		protected override void PrepareClose()
		{
			base.PrepareClose();

			OnPreDialogClose();
		}

		protected override void OnClose()
		{
			// Callbacks run before the optional Destroy, so they still see a live object.
			OnDialogCloseAnimationFinish();

			TouchGuardManager.Unguard(CloseTouchGuardKey);

			OnDialogClose();
			EventDelegate.Execute(OnDialogCloseEvent);
			if (OnDialogCloseAction != null)
			{
				OnDialogCloseAction();
			}

			if (destroyOnClose)
			{
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// The loop never exits by itself; it ends only through StopCoroutine in OnOpen or when the
		/// object stops running coroutines.
		/// </summary>
		IEnumerator InternalRefreshPanel()
		{
			while (true)
			{
				Panel.Invalidate(true);
				yield return null;
			}
		}

		/// <summary>
		/// Creates, shows or hides a child widget anchored to the whole UIRoot with a collider,
		/// which swallows clicks outside the dialog and optionally calls Close. The child is reused
		/// across calls.
		/// </summary>
		void SetupInputGuardCollision()
		{
			//入力をブロックしない かつ 外枠クリックでも動作しない場合
			if (blockInput == false && closeOnClickOutOfArea == false)
			{
				//now, needless
				if (inputBlockWidget != null)
				{
					// The widget is deactivated rather than destroyed, so a later call can
					// reactivate it.
					inputBlockWidget.gameObject.SetActive(false);
				}
			}
			else
			{
				if (inputBlockWidget == null)
				{
					inputBlockWidget = NGUITools.AddChild<UIWidget>(gameObject);
					if (inputBlockWidget == null)
					{
						Debug.LogWarning("failed to add uiwidget component.");
						return;
					}

					inputBlockWidget.gameObject.name = "_InputBlockCollider";
					UIMisc.ToBackground(inputBlockWidget.gameObject);

					UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
					// Zero offsets on every side stretch the widget exactly over the root's rect.
					inputBlockWidget.SetAnchor(root.gameObject, 0, 0, 0, 0);

					NGUITools.AddWidgetCollider(inputBlockWidget.gameObject);
					// If the collider could not be added, the child is destroyed and the field is
					// cleared, so the next call tries to create it again.
					if (inputBlockWidget.GetComponent<Collider>() == null)
					{
						Debug.LogWarning("failed to create collisiion component");
						Destroy(inputBlockWidget.gameObject);
						inputBlockWidget = null;
						return;
					}
				}

				inputBlockWidget.gameObject.SetActive(true);

				//onClickOutOfArea eventを使うなら使いまわせるようにOnlyCreateする
				if (onClickOutOfArea == null)
				{
					// A single delegate instance is created so that later Contains and Remove
					// calls match it when the setting is toggled.
					onClickOutOfArea = new EventDelegate(this, "Close");
				}


				if (closeOnClickOutOfArea)
				{
					var trigger = inputBlockWidget.GetComponent<UIEventTrigger>();
					if (trigger == null)
					{
						trigger = inputBlockWidget.gameObject.AddComponent<UIEventTrigger>();
					}

					// The Contains check prevents duplicate Close registrations when this runs
					// from both Start and the setters.
					if (!trigger.onClick.Contains(onClickOutOfArea))
					{
						trigger.onClick.Add(onClickOutOfArea);
					}
				}
				else
				{
					//外枠onclickによるCloseを利用しない
					var trigger = inputBlockWidget.GetComponent<UIEventTrigger>();
					if (trigger != null)
					{
						trigger.onClick.Remove(onClickOutOfArea);
					}
				}
			}
		}

	}

}
