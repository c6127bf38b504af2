using System;
using System.Collections;
using Landetix.GameComponent.Common.Sound;
using TeldaRel;
using TeldaRel.Scene;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// Base of the game's dialogs. Open: touches are guarded, PrepareOpen, the dialog goes on the
	/// back key history, the open effect (the open animation) plays, then OnOpen lifts the guard and
	/// raises OnDialogOpened. Close runs the same way back through PrepareClose, the close effect and
	/// OnClose, which raises OnDialogClosed. The back key cancels the dialog, which closes it.
	/// </summary>
	public class GameDialogBase : GameBehaviour, IBackKeyAcceptable
	{
		[SerializeField]
		private string openAnimationName = "Open";

		[SerializeField]
		private string closeAnimationName = "Close";

		/// <summary> When set, the close plays the open animation backwards. </summary>
		[SerializeField]
		private bool playBackwardsOpenAnimationForClose = false;

		[SerializeField]
		private bool destroyOnClose = false;

		[SerializeField]
		private bool isStackOnBackKeyHistory = true;

		public Action OnDialogOpened;

		public Action OnDialogClosed;

		/// <summary> Called once when the running open animation ends. </summary>
		protected Action OnOpenAnimationFinish;

		/// <summary> Called once when the running close animation ends. </summary>
		protected Action OnCloseAnimationFinish;

		public bool IsOpen { get; protected set; }

		/// <summary> When set, the dialog opens without playing its open animation. </summary>
		public bool DontPlayOpenAnimation { get; set; }

		/// <summary> When set, the dialog closes without playing its close animation. </summary>
		public bool DontPlayCloseAnimation { get; set; }

		public string OpenAnimationName
		{
			get { return openAnimationName; }
			set { openAnimationName = value; }
		}

		public string CloseAnimationName
		{
			get { return closeAnimationName; }
			set { closeAnimationName = value; }
		}

		public bool PlayBackwardsOpenAnimationForClose
		{
			get { return playBackwardsOpenAnimationForClose; }
			set { playBackwardsOpenAnimationForClose = value; }
		}

		/// <summary> When set, the dialog's object is destroyed once it has closed. </summary>
		public bool DestroyOnClose
		{
			get { return destroyOnClose; }
			set { destroyOnClose = value; }
		}

		/// <summary> When set (the default), the open dialog goes on the back key history, so the back key cancels it. </summary>
		public bool IsStackOnBackKeyHistory
		{
			get { return isStackOnBackKeyHistory; }
			set { isStackOnBackKeyHistory = value; }
		}

		/// <summary> The clip of the open animation; null when the dialog has none. </summary>
		public AnimationClip OpenDialogAnimationClip
		{
			get
			{
				Animation anim = GetComponent<Animation>();
				return anim != null ? anim.GetClip(openAnimationName) : null;
			}
		}

		protected string OpenTouchGuardKey
		{
			get { return GetType().Name + GetInstanceID() + ".Open"; }
		}

		protected string CloseTouchGuardKey
		{
			get { return GetType().Name + GetInstanceID() + ".Close"; }
		}

		protected string LateOpenTouchGuardKey
		{
			get { return GetType().Name + GetInstanceID() + ".LateOpen"; }
		}

		/// <summary> Stretches the dialog's root widget over the target, so it follows the target's size. </summary>
		public virtual void SetAnchor(Transform target)
		{
			UIRect rect = GetComponent<UIRect>();
			if (rect != null)
			{
				rect.SetAnchor(target);
			}
		}

		protected virtual void Awake()
		{
		}

		protected virtual void OnDestroy()
		{
			// A dialog destroyed while open or closing leaves no guard or history entry behind.
			TouchGuardManager.UnguardAllIfNecessary(OpenTouchGuardKey);
			TouchGuardManager.UnguardAllIfNecessary(CloseTouchGuardKey);
			TouchGuardManager.UnguardAllIfNecessary(LateOpenTouchGuardKey);
			HistoryManager.RemoveBackableElem(this);
			NotifyDestroyed();
		}

		public virtual void Open()
		{
			if (IsOpen)
			{
				return;
			}
			IsOpen = true;
			gameObject.SetActive(true);
			TouchGuardManager.Guard(OpenTouchGuardKey);
			PrepareOpen();
			OpenEffect(OnOpen);
		}

		/// <summary> Opens the dialog a frame later, touches guarded meanwhile; the wait runs on the given behaviour, or on the dialog. </summary>
		public virtual void LateOpen(MonoBehaviour mono = null)
		{
			(mono != null ? mono : this).StartCoroutine(LateOpenCoroutine());
		}

		private IEnumerator LateOpenCoroutine()
		{
			TouchGuardManager.Guard(LateOpenTouchGuardKey);
			yield return null;
			Open();
			TouchGuardManager.Unguard(LateOpenTouchGuardKey);
		}

		public virtual void Close()
		{
			CloseImpl(true);
		}

		/// <summary> Closes the dialog, with its close effect or at once. </summary>
		protected void CloseImpl(bool playEffect)
		{
			if (!IsOpen)
			{
				return;
			}
			IsOpen = false;
			TouchGuardManager.Guard(CloseTouchGuardKey);
			PrepareClose();
			if (playEffect && gameObject.activeInHierarchy)
			{
				CloseEffect(OnClose);
			}
			else
			{
				OnClose();
			}
		}

		public virtual void Back()
		{
			Cancel();
		}

		public virtual void Cancel()
		{
			OnCancel();
		}

		protected virtual void OnCancel()
		{
			Close();
		}

		/// <summary> The common UI sounds of opening and closing; null plays none. </summary>
		public string SeOnOpen = "OpenWindow";

		public string SeOnClose = "CloseWindow";

		/// <summary> Plays the sound of a window opening. </summary>
		protected void PlaySEOnOpen()
		{
			if (SeOnOpen != null)
			{
				Singleton<DeALAudio>.Instance.Play("CommonUISE", SeOnOpen);
			}
		}

		/// <summary> Plays the sound of a window closing. </summary>
		protected void PlaySEOnClose()
		{
			if (SeOnClose != null)
			{
				Singleton<DeALAudio>.Instance.Play("CommonUISE", SeOnClose);
			}
		}

		protected virtual void PrepareOpen()
		{
			if (isStackOnBackKeyHistory)
			{
				HistoryManager.PushBackableElem(this);
			}
		}

		protected virtual void OpenEffect(Action callback)
		{
			OnOpenAnimationFinish = callback;
			StartCoroutine("PlayOpenAnimation");
		}

		protected virtual void OnOpen()
		{
			TouchGuardManager.Unguard(OpenTouchGuardKey);
			if (OnDialogOpened != null)
			{
				OnDialogOpened();
			}
		}

		protected virtual void PrepareClose()
		{
			HistoryManager.RemoveBackableElem(this);
		}

		protected virtual void CloseEffect(Action callback)
		{
			OnCloseAnimationFinish = callback;
			StartCoroutine("PlayCloseAnimation");
		}

		protected virtual void OnClose()
		{
			TouchGuardManager.Unguard(CloseTouchGuardKey);
			gameObject.SetActive(false);
			if (OnDialogClosed != null)
			{
				OnDialogClosed();
			}
			if (destroyOnClose)
			{
				Destroy(gameObject);
			}
		}

		protected virtual IEnumerator PlayOpenAnimation()
		{
			if (!DontPlayOpenAnimation)
			{
				yield return PlayAnimation(openAnimationName, false);
			}
			FinishAnimation(ref OnOpenAnimationFinish);
		}

		protected virtual IEnumerator PlayCloseAnimation()
		{
			if (!DontPlayCloseAnimation)
			{
				yield return playBackwardsOpenAnimationForClose ? PlayAnimation(openAnimationName, true) : PlayAnimation(closeAnimationName, false);
			}
			while (CheckOtherFinishAnimationPlaying())
			{
				yield return null;
			}
			FinishAnimation(ref OnCloseAnimationFinish);
		}

		/// <summary> True while another animation of the dialog still runs; the close finishes only after it. </summary>
		protected virtual bool CheckOtherFinishAnimationPlaying()
		{
			return false;
		}

		private static void FinishAnimation(ref Action onFinish)
		{
			Action callback = onFinish;
			onFinish = null;
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary> Plays the named clip of the dialog's Animation and waits for its end; none: no wait. </summary>
		private IEnumerator PlayAnimation(string animationName, bool backwards)
		{
			Animation anim = GetComponent<Animation>();
			if (anim == null || string.IsNullOrEmpty(animationName) || anim[animationName] == null)
			{
				yield break;
			}
			AnimationState state = anim[animationName];
			state.normalizedTime = backwards ? 1f : 0f;
			state.speed = backwards ? -1f : 1f;
			anim.Play(animationName);
			while (anim.IsPlaying(animationName))
			{
				yield return null;
			}
		}
	}
}
