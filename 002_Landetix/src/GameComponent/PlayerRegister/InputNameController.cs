/*
 * Provides the name-entry widget used by both the registration and the nickname-change flows.
 * Initialize fills the field with a localized placeholder or the existing name, hooks the field
 * and the confirm button, and leaves the object almost transparent until Open. OnChangeValue and
 * Update keep nickname in step with the UIInput and clean what is typed. SelectConfirm runs local
 * checks and then a server NG-word validation, and only a pass raises InputNickname. Close runs
 * the caller's coroutine, then raises CloseEnd, which owners use to destroy the widget or move on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.PlayerRegister{
	[RequireComponent(typeof(Landetix.GameComponent.Common.UI.UnicodeSupportChecker))]
	public class InputNameController : GameBehaviour {
		[SerializeField] private Button button;
		[SerializeField] private UIInput input;
		[SerializeField] private UILabel noticeLabel;
		[SerializeField] private Color defaultTextColor;
		/// <summary>
		/// True while the field holds the placeholder text; OnChangeValue and Update recompute it
		/// by comparing the field with the localized default.
		/// </summary>
		private bool isDefaultText;
		/// <summary>
		/// True while noticeLabel shows the limitation notice rather than an error. SelectConfirm
		/// goes on past that notice but stops when an error notice is up.
		/// </summary>
		private bool isLimitationNotice = false;
		/// <summary>
		/// The name as typed. OnChangeValue skips placeholder text, so the placeholder does not
		/// become the name.
		/// </summary>
		private string nickname = string.Empty;
		private Landetix.GameComponent.Common.UI.UnicodeSupportChecker unicodeSupportChecker;
		/// <summary>
		/// Held during server validation; Close releases it if it is still held.
		/// </summary>
		private string key = "InputNameController.NgWordCheck";

		private bool hasChangeNicknameLimitationNotice = false;

		/// <summary>
		/// Accepted names are limited to 8 chars. Raw input is cut to 50, so a 60-char paste
		/// becomes 50 chars and is then still rejected at confirm.
		/// </summary>
		int maxNameLength = 8;
		int maxInputLength = 50;

		public event System.Action<string> InputNickname = (a) => {};
		public event System.Action CloseEnd = ()=>{};

		public UIInput Input{
			get{
				return input;
			}
		}

		public string Nickname{
			get{
				return nickname;
			}
		}

		/// <summary>
		/// Each call adds another onSelect handler.
		/// </summary>
		public void Initialize(string initialName, bool hasChangeNicknameLimitationNotice = false){
			this.hasChangeNicknameLimitationNotice = hasChangeNicknameLimitationNotice;
			SetChangeNicknameCountLimitationNotice();
			
			if(string.IsNullOrEmpty(initialName)){
				input.value = TeldaRel.Localize.Text.Get("player_register.default_text");
				input.label.color = defaultTextColor;
				isDefaultText = true;
			}else{
				input.value = TeldaRel.Localize.Text.Get("player_register.default_text");
				input.value = initialName;
				nickname = initialName;
				isDefaultText = false;
			}

			input.onSelect.Add(new EventDelegate(OnTapInputField));
			unicodeSupportChecker = gameObject.GetComponent<Landetix.GameComponent.Common.UI.UnicodeSupportChecker>();
			
			// Near-transparent alpha; Open fades to 1.
			TweenAlpha.Begin(gameObject, 0f, 0.01f);
			button.Initialize(TeldaRel.Localize.Text.Get("player_register.yes2"), SelectConfirm);
		}

		/// <summary>
		/// This sets isLimitationNotice and shows the label. A false flag picks the "_max" text,
		/// and a true flag picks the other text.
		/// </summary>
		public void SetChangeNicknameCountLimitationNotice()
		{
			Debug.LogWarning("hasChangeNicknameLimitationNotice:" + hasChangeNicknameLimitationNotice);

			isLimitationNotice = true;
			noticeLabel.gameObject.SetActive(true);
			if(!hasChangeNicknameLimitationNotice)
			{
				noticeLabel.text = TeldaRel.Localize.Text.Get("player_register.change_nickname_limitation_max");
			}else{
				noticeLabel.text = TeldaRel.Localize.Text.Get("player_register.change_nickname_limitation");
			}
		}

		/// <summary>
		/// Runs the caller's animation in place of the default fade.
		/// </summary>
		public void Open(IEnumerator openAnimationEnumerator){
			StartCoroutine(openAnimationEnumerator) ;
		}

		public void Open(){
			StartCoroutine(OpenCoroutine()) ;
		}

		public void Close(IEnumerator closeAnimationEnumerator){
			// Serialized, so CloseEnd fires only after the close animation has finished.
			StartCoroutine(Landetix.Library.Enumerator.GetSerialized(new List<IEnumerator>(){
				closeAnimationEnumerator,
				Landetix.Library.Enumerator.GetCallbackEnumerator(() => {
					CloseEnd();

					if (Landetix.GameComponent.Common.TouchGuardManager.ContainsTouchManagerKey(key))
					{
						Landetix.GameComponent.Common.TouchGuardManager.Unguard(key);
					}
				})
			}));
		}

		public void Close(){
			Close(CloseCoroutine());
		}

		/// <summary>
		/// Raises CloseEnd without waiting for any fade.
		/// </summary>
		public void CloseImmediately()
		{
			TweenAlpha.Begin(gameObject, 0f, 0.01f);
			CloseEnd();
		}

		public void OnChangeValue() {

			// The placeholder check runs on the raw value, before it is cut and stripped.
			isDefaultText = input.value == TeldaRel.Localize.Text.Get("player_register.default_text");

			if(input.value.Length > maxInputLength){
				input.value = input.value.Remove(maxInputLength);
			}

			// A character outside the BMP is stored as two surrogate chars, and both are dropped
			// before NGUI strips symbol markup.
			input.value = NGUIText.StripSymbols(TrimSurrogateString(input.value));

			// The placeholder never reaches nickname.
			if(!isDefaultText){
				nickname = input.value;
			}
		}

		/// <summary>
		/// Keeps each non-surrogate char that the label's TrueType font can draw, and builds the
		/// result one char at a time.
		/// </summary>
		private string TrimSurrogateString(string utf8String){
			char[] charArr = utf8String.ToCharArray();
			
			string resultString = string.Empty;
			foreach(char inputChar in charArr){
				if(char.IsSurrogate(inputChar)){
					continue;
				}else{
					if(input.label.trueTypeFont.HasCharacter(inputChar)){		
						resultString += inputChar.ToString();
					}
				}
			}
			return resultString;
		}

		/// <summary>
		/// A single tween is counted: the loop ends once OnFinished raises waitedCount to 1, after
		/// a 0.5 s fade to 0.01.
		/// </summary>
		private IEnumerator CloseCoroutine () {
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
		}


		private void Start () {
		}
		
		/// <summary>
		/// While focused, the notice is hidden and nickname gets the trimmed value, so surrounding
		/// spaces stay in the field but not in the name. When unfocused with an empty name, the
		/// placeholder comes back.
		/// </summary>
		private void Update () {
			
			isDefaultText = input.value == TeldaRel.Localize.Text.Get("player_register.default_text");

			if(input.isSelected){
				noticeLabel.gameObject.SetActive(false);
				nickname = input.value.Trim();
			}else{
				if(string.IsNullOrEmpty(nickname)){
					input.value = TeldaRel.Localize.Text.Get("player_register.default_text");
					input.label.color = defaultTextColor;
				}
			}

		}

		/// <summary>
		/// Focusing clears the placeholder when nickname is empty.
		/// </summary>
		private void OnTapInputField(){
			input.value = nickname;
		}

		private void SelectConfirm(){
			// While an error notice is visible the tap is consumed. The field has to be focused,
			// which hides the notice in Update, before another try.
			if(noticeLabel.gameObject.activeSelf && !isLimitationNotice){
				button.CanTap = true;
				return;
			}
			
			if(string.IsNullOrEmpty(nickname)){
				noticeLabel.text = TeldaRel.Localize.Text.Get("player_register.no_words");
				isLimitationNotice = false;
				noticeLabel.gameObject.SetActive(true);
				// Each rejection sets CanTap again so the button can be pressed after editing.
				button.CanTap = true;
				return;
			}

			// The length counts UTF-16 chars of the trimmed name: 9 is rejected, 8 passes.
			if(nickname.Length > maxNameLength){
				noticeLabel.text = TeldaRel.Localize.Text.Get("player_register.over_text_length");
				isLimitationNotice = false;
				noticeLabel.gameObject.SetActive(true);
				button.CanTap = true;
				return;
			}

			if(unicodeSupportChecker.HasUnsupportedString(nickname)){
				noticeLabel.text = TeldaRel.Localize.Text.Get("player_register.contains_ngwords");
				isLimitationNotice = false;
				noticeLabel.gameObject.SetActive(true);
				button.CanTap = true;
				return;
			}

			StartCoroutine(ConfirmNicknameEnumeartor());
		}
		
		/// <summary>
		/// The local dictionary shadows the field, hence this.nickname. On success the loading
		/// indicator closes and InputNickname fires; on failure the error shows and the button is
		/// re-enabled. The guard is released once IsDone, either way.
		/// </summary>
		private IEnumerator ConfirmNicknameEnumeartor(){
			Dictionary<string, string> nickname = new Dictionary<string, string>();
			nickname.Add("nickname", this.nickname);
			
			Landetix.GameComponent.Common.UI.LoadingIndicator loadingIndicator = Landetix.GameComponent.Common.UI.LoadingIndicator.Open(null, false, Landetix.GameComponent.Common.UI.LoadingIndicatorTextType.Communicating);
			Landetix.GameComponent.Common.TouchGuardManager.Guard(key);
			TeldaRel.IWaitObject validateObject = Landetix.TransactionObject.SakashoNgWordsTransaction.Validate(nickname, () => {
				Debug.Log("ok");
				loadingIndicator.Close();
				InputNickname(this.nickname);
			}, () => {
				noticeLabel.text = TeldaRel.Localize.Text.Get("player_register.contains_ngwords");
				noticeLabel.gameObject.SetActive(true);
				button.CanTap = true;
				loadingIndicator.Close();
			});
			
			while(!validateObject.IsDone){
				yield return null;
			}

			Landetix.GameComponent.Common.TouchGuardManager.Unguard(key);
			Debug.Log("IsDone");
		}
	}
}
