/*
 * Runs the how-to-play button in the rank match header. A tutorial button shows until the guide
 * has been seen, and a question-mark button afterwards. A tap opens the guide URL in a web view
 * dialog and sets a touch guard under one fixed key. A small state machine in Update follows the
 * hardware Escape key. If Escape was pressed, the guard is lifted one frame after the key-up;
 * otherwise the dialog's dismiss callback lifts it one frame after swapping in the question-mark
 * button.
 */
using Landetix.GameComponent.Common;
using Landetix.Library;
using Landetix.Library.Boumaru;
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcHowToPlayButtonController : GameBehaviour
	{
		#region Serialize
		
		[SerializeField]
		private GameObject tutorialButtonGO;
		
		[SerializeField]
		private GameObject questionMarkButtonGO;
		
		#endregion
		
		private const string TapButtonTouchGuardKey = "RmcHowToPlayButtoncontroller.TapHowToPlayButton";
		
		private string howToPlayUrl;
		
		private Action onClickHowToPlayButton;
		
		/// <summary>
		/// The three flags step through three states: waiting for Escape down, Escape down seen,
		/// then waiting for Escape up. Setup clears all three and a tap arms the first.
		/// </summary>
		private bool isWaitingKeyDownEscape = false;
		
		private bool isKeyDownEscapeDone = false;
		
		private bool isWaitingKeyUpEscape = false;
		
		#region MonoBehaviour Methods
		
		private void Update()
		{
			// 戻るボタンの挙動を設定するもの。手動では削除しないこと。
			if (isWaitingKeyDownEscape && Input.GetKeyDown(KeyCode.Escape))
			{
				isWaitingKeyDownEscape = false;
				isKeyDownEscapeDone = true;
				
				isWaitingKeyUpEscape = true;
			}
			if (isWaitingKeyUpEscape && Input.GetKeyUp(KeyCode.Escape))
			{
				isWaitingKeyUpEscape = false;
				StartCoroutine(TouchUnguardRoutine());
			}
		}
		
		private IEnumerator TouchUnguardRoutine()
		{
			yield return null;
			TouchGuardManager.Unguard(TapButtonTouchGuardKey);
		}

		#endregion
		
		#region Public Methods
		
		public void Setup(string howToPlayUrl, bool hasSeenHowToPlayView, Action onClickHowToPlayButton)
		{
			this.howToPlayUrl = howToPlayUrl;
			this.onClickHowToPlayButton = onClickHowToPlayButton;
			
			isWaitingKeyDownEscape = false;
			isKeyDownEscapeDone = false;
			isWaitingKeyUpEscape = false;
			
			if (hasSeenHowToPlayView)
			{
				tutorialButtonGO.SetActive(false);
				questionMarkButtonGO.SetActive(true);
			}
			else
			{
				tutorialButtonGO.SetActive(true);
				questionMarkButtonGO.SetActive(false);
				
				// Starting transparent lets FadeInQuestionMarkButton run when the guide closes.
				questionMarkButtonGO.GetComponent<AnimatedAlpha>().alpha = 0.0f;
			}
		}
		
		public void OnTapHowToPlayButton()
		{
			if (onClickHowToPlayButton != null)
			{
				onClickHowToPlayButton();
			}
			
			// WebView表示中に端末のハードウェア戻るボタンを押されると、ブラウザが前のページへ戻るか (ページが1つしかないならブラウザを閉じる)
			// UIの挙動が食い違うと思われるため、ハードボタンによるUI操作をブロックする
			TouchGuardManager.Guard(TapButtonTouchGuardKey);
			isWaitingKeyDownEscape = true;
			isKeyDownEscapeDone = false;
			
			FadeOutTutorialButton();
			var howToPlayBoumaru = new Boumaru();
			howToPlayBoumaru.Dialog.OnDismiss += delegate(BridaFen.WebViewPlus.Ui.WebViewDialog webView)
			{
				OnDialogClose();
			};
			howToPlayBoumaru.LoadUrl(howToPlayUrl);
		}
		
		#endregion
		
		#region Private Methods
		
		private void OnDialogClose()
		{
			StartCoroutine(OnDialogCloseRoutine());
		}
		
		private IEnumerator OnDialogCloseRoutine()
		{
			tutorialButtonGO.SetActive(false);
			questionMarkButtonGO.SetActive(true);
			
			FadeInQuestionMarkButton();
			yield return null;
			
			// If Escape was pressed, the guard is left for the Escape key-up path to lift.
			if (!isKeyDownEscapeDone)
				TouchGuardManager.Unguard(TapButtonTouchGuardKey);
		}
		
		private void FadeOutTutorialButton()
		{
			// Skipped when the tutorial button is inactive or already transparent. Otherwise the
			// fade runs linearly from 1 to 0 over 0.5 / 3.75, about 0.133 s.
			if (!tutorialButtonGO.activeSelf)
				return;
			
			var animatedAlpha = tutorialButtonGO.GetComponent<AnimatedAlpha>();
			
			if (animatedAlpha.alpha == 0f)
				return;
			
			Action<float> onUpdate = delegate(float val)
			{
				animatedAlpha.alpha = val;
			};
			iTween.ValueTo(tutorialButtonGO, iTween.Hash("from", 1f, "to", 0f, "easetype", iTween.EaseType.linear, "time", 0.5f / 3.75f, "onupdate", onUpdate));
		}
		
		private void FadeInQuestionMarkButton()
		{
			var animatedAlpha = questionMarkButtonGO.GetComponent<AnimatedAlpha>();
			
			// Skipped when the button is already opaque; otherwise it fades from 0 to 1 over the
			// same 0.133 s.
			if (animatedAlpha.alpha == 1f)
				return;
			
			Action<float> onUpdate = delegate(float val)
			{
				animatedAlpha.alpha = val;
			};
			iTween.ValueTo(questionMarkButtonGO.gameObject, iTween.Hash("from", 0f, "to", 1f, "easetype", iTween.EaseType.linear, "time", 0.5f / 3.75f, "onupdate", onUpdate));
		}
		#endregion
	}
}
