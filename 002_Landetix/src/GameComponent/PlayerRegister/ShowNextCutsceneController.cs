/*
 * Shows a one-message cutscene with typewriter text and a next arrow. Initialize zeroes alpha,
 * hides the text and hooks the typewriter's onFinished. Display fades in, activates the label and
 * waits for the finish flag, then plays ShowNextArrow and runs the callback. A tap while text is
 * still typing finishes it; a tap afterwards raises PushNext.
 */
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.PlayerRegister{
	public class ShowNextCutsceneController : GameBehaviour {
		string text;
		[SerializeField]
		UILabel textLabel;
		[SerializeField]
		UILabel alertLabel;
		TypewriterEffect typeWriterEffect;
		Animation anim;
		bool isFinishTypewriter;
		/// <summary>
		/// Set false after the first PushNext and reset nowhere here, so PushNext fires once per
		/// instance.
		/// </summary>
		private bool canTap = true;
		public System.Action PushNext = ()=>{};

		// Use this for initialization
		void Start () {
		}
		
		// Update is called once per frame
		void Update () {
		
		}
		
		public void Initialize(string text){
			TweenAlpha.Begin(gameObject, 0f, 0f);
			TweenAlpha.Begin(alertLabel.gameObject, 0f, 0f);
			textLabel.gameObject.SetActive(false);
			
			this.text = text;
			textLabel.text = this.text;
			typeWriterEffect = textLabel.gameObject.GetComponent<TypewriterEffect>();
			typeWriterEffect.onFinished.Add(new EventDelegate(OnFinishTypeWriterEffect));
			isFinishTypewriter = false;
			
			anim = GetComponent<Animation>();
		}

		public void OnClick()
		{
			if (!canTap)
			{
				return;
			}
			
			// Taps before Display activates the label are ignored.
			if(!textLabel.gameObject.activeInHierarchy){
				return;
			}

			if (!isFinishTypewriter)
			{
				typeWriterEffect.Finish ();
				return;
			}
			else{
				canTap = false;
				PushNext();
			}
		}
		
		public void Display(System.Action callback = null)
		{
			StartCoroutine(DisplayEnumerator(callback));
		}
		
		private IEnumerator DisplayEnumerator(System.Action callback = null){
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
			// Activating the label lets the typewriter run; the loop below waits for
			// OnFinishTypeWriterEffect.
			textLabel.gameObject.SetActive(true);
			
			while(!isFinishTypewriter){
				yield return null;
			}
			
			anim.Play("ShowNextArrow");
			while(anim.isPlaying){
				yield return null;
			}

			if (callback != null)
			{
				callback();
			}
		}
		
		/// <summary>
		/// Fades the alert label in over 0.1 s and releases the wait in DisplayEnumerator.
		/// </summary>
		private void OnFinishTypeWriterEffect(){
			TweenAlpha.Begin(alertLabel.gameObject, 0.1f, 1f);
			isFinishTypewriter = true;
		}
		
		public void Hide(System.Action callback = null)
		{
			StartCoroutine(HideEnumerator(callback));
		}
		
		private IEnumerator HideEnumerator(System.Action callback = null)
		{
			// Fades to fully transparent, then runs the callback.
			TweenAlpha tweenAlpha = TweenAlpha.Begin(gameObject, 0.5f, 0f);
			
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
			
			if (callback != null)
			{
				callback();
			}
		}
	}
}
