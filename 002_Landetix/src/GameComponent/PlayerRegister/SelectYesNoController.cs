/*
 * Shows a two-button confirmation dialog with typewriter text. Initialize makes the dialog nearly
 * transparent, hides the label and both buttons, and wraps each action so that a tap first takes a
 * touch guard. Open fades in and then activates the label, and OnTextShown reveals the buttons.
 * Close fades out, raises CloseEnd, releases the guard and runs the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.PlayerRegister{
	public class SelectYesNoController : GameBehaviour {
		string text;
		string rightButtonText;
		string leftButtonText;
		[SerializeField] Button leftButton;
		[SerializeField] Button rightButton;
		[SerializeField] UILabel textLabel;
		TypewriterEffect typeWriterEffect;
		private string touchGuardKey = "SelectYesNoController.TouchGuardKey";
		public event System.Action CloseEnd = ()=>{};
		
		/// <summary>
		/// Both wrappers use one key, which only Close or CloseImmediately releases, so after a tap
		/// touches stay blocked until the dialog closes.
		/// </summary>
		public void Initialize(string text, string rightButtonText, System.Action rightButtonAction, string leftButtonText, System.Action leftButtonAction) {
			TweenAlpha.Begin(gameObject, 0f, 0.01f);

			textLabel.gameObject.SetActive(false);
			
			this.rightButtonText = rightButtonText;
			this.leftButtonText = leftButtonText;
			this.text = text;
			
			rightButton.Initialize(this.rightButtonText, () => {
				Landetix.GameComponent.Common.TouchGuardManager.Guard(touchGuardKey);
				rightButtonAction();
			});
			rightButton.Hide();

			leftButton.Initialize(this.leftButtonText, () => {
				Landetix.GameComponent.Common.TouchGuardManager.Guard(touchGuardKey);
				leftButtonAction();
			});
			leftButton.Hide();

			textLabel.text = this.text;
			typeWriterEffect = textLabel.gameObject.GetComponent<TypewriterEffect>();
		}

		/// <summary>
		/// Reveals both buttons that Initialize hid.
		/// </summary>
		public void OnTextShown(){
			leftButton.StartToShow();
			rightButton.StartToShow();
		}

		public void Open(){
			// Stops any running open or close before fading in.
			StopAllCoroutines();
			StartCoroutine(OpenCoroutine());
		}

		public void OnClick(){
			typeWriterEffect.Finish();
		}

		public void OpenImmediately()
		{
			TweenAlpha.Begin(gameObject, 0f, 1f);
			StartCoroutine(SetActiveText());
		}
		
		/// <summary>
		/// The label is activated one frame later.
		/// </summary>
		private IEnumerator SetActiveText(){
			yield return null;
			textLabel.gameObject.SetActive(true);
		}
		
		public void Close(System.Action callback = null){
			StartCoroutine(CloseCoroutine(callback));
		}

		public void CloseImmediately()
		{
			TweenAlpha.Begin(gameObject, 0f, 0.01f);
			CloseEnd();
			Landetix.GameComponent.Common.TouchGuardManager.Unguard(touchGuardKey);
		}

		private void Start () {
		}
		
		private void Update () {
		}

		private IEnumerator OpenCoroutine () {
			TweenAlpha tweenAlpha = TweenAlpha.Begin(gameObject, 0.5f, 1f);
			
			int waitCount = 0;
			int waitedCount = 0;
			
			
			waitCount++;
			tweenAlpha.AddOnFinished(
				delegate () {
					waitedCount++;
				}
			);
			
			while(waitCount > waitedCount) {
				yield return 0;
			}

			textLabel.gameObject.SetActive(true);
		}

		/// <summary>
		/// CloseEnd runs before Unguard and the callback. Destroy called from a CloseEnd handler is
		/// deferred to the end of the frame, so the callback still runs.
		/// </summary>
		private IEnumerator CloseCoroutine (System.Action callback = null) {
			TweenAlpha tweenAlpha = TweenAlpha.Begin(gameObject, 0.5f, 0.01f);

			int waitCount = 0;
			int waitedCount = 0;


			waitCount++;
			tweenAlpha.AddOnFinished(
				delegate () {
					waitedCount++;
				}
			);
			
			while(waitCount > waitedCount) {
				yield return 0;
			}
			
			CloseEnd();
			Landetix.GameComponent.Common.TouchGuardManager.Unguard(touchGuardKey);
			if (callback != null) {
				callback();
			}
		}

		void OnDestroy(){
			Destroy(leftButton.gameObject);
			Destroy(rightButton.gameObject);
		}
	}
}
