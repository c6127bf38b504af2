/*
 * Wraps the full-screen dialog's show and hide in a modal mask taken from the backdrop object. In
 * showing, the mask is enabled before anything else. In hiding, it is disabled only after the
 * whole hide, including the HUD and footer, has finished.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// フルスクリーンで表示されるモーダルコントローラの抽象クラスです。
	/// </summary>
	public abstract class FullScreenModalController : FullScreenDialogController
	{
		#region Instance fields

		[SerializeField]
		private BasicDialogAnimationController basicDialogAnimationController;

		private ModalMaskController fullScreenModalMaskController;

		#endregion

		#region Instance properties
		
		/// <summary>
		/// 基本的なダイアログのアニメーションを制御するコントローラを取得します。
		/// </summary>
		public BasicDialogAnimationController BasicDialogAnimationController
		{
			get
			{
				return this.basicDialogAnimationController;
			}
		}
		
		/// <summary>
		/// ダイアログトランジションの挙動を取得または設定します。
		/// </summary>
		public DialogTransitionMode DialogTransitionMode
		{
			get;
			set;
		}

		#endregion

		#region Instance methods

		protected override void Start()
		{
			base.Start();

			this.fullScreenModalMaskController = this.FullScreenBackgroundGameObject.GetComponent<ModalMaskController>();

			// Start resets the transition mode to Normal, so any earlier assignment is
			// overwritten.
			this.DialogTransitionMode = DialogTransitionMode.Normal;
		}

		public override void SetBaseDepth(int depth)
		{
			base.SetBaseDepth(depth);
			// The mask takes the same depth as the blur texture, which is one below the overlay.
			this.fullScreenModalMaskController.GetComponent<UIWidget>().depth = depth;
		}

		protected override IEnumerator GetShowRoutine(Action callback)
		{
			// Enabling the mask first keeps it active through the HUD hiding, the backdrop
			// preparation and PlayShow.
			this.fullScreenModalMaskController.Enable = true;
			
			var baseRoutineCompleted = false;
			// Yielding the started base routine waits for it to end; the flag records that its
			// callback ran.
			yield return this.StartCoroutine(base.GetShowRoutine(
				() =>
				{
					baseRoutineCompleted = true;
				}
			));
			
			while (!baseRoutineCompleted)
			{
				yield return null;
			}

			if (callback != null)
			{
				callback();
			}
		}

		protected override IEnumerator GetHideRoutine(Action callback)
		{
			var baseRoutineCompleted = false;
			yield return this.StartCoroutine(base.GetHideRoutine(
				() =>
				{
					baseRoutineCompleted = true;
				}
			));
			
			while (!baseRoutineCompleted)
			{
				yield return null;
			}
			
			// The mask is disabled only once the base hide, including the HUD and footer
			// reappearing, is complete.
			this.fullScreenModalMaskController.Enable = false;
			
			if (callback != null)
			{
				callback();
			}
		}

		#endregion
	}
}
