/*
 * Runs a dialog where the player types a comment for a bulletin-board thread and posts it.
 * Initialize must supply the profile, the thread and a UnicodeSupportChecker before the comment
 * button does anything. While the player types, OnChange strips characters the label's font can't
 * draw. On submit, blank or unsupported text raises an alert, and any other text goes to
 * BbsComCaller, whose outcome callbacks forward to the public actions.
 */
using System;
using TeldaRel;
using TeldaRel.Localize;
using Landetix.Dao.MutableDao;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Profile;
using UnityEngine;

namespace Landetix.GameComponent.Bbs
{
	public class BbsCommentDialog : GameDialogBase
	{
		[SerializeField]
		private UIInput uiInput;
		
		private UnicodeSupportChecker unicodeSupportChecker;
		
		private ProfileUserModel profileUserModel;
		
		private BbsThreadDataEntry bbsThreadData;
		
		/// <summary>
		/// Set by cancel or Back so that OnCommentButtonClick does nothing once the dialog has
		/// begun closing.
		/// </summary>
		private bool isClosing;
      
		/// <summary>
		/// Each outcome action defaults to an empty delegate; the null checks before each call
		/// still cover a caller assigning null.
		/// </summary>
		public Action OnCancelAction = () => {};
		
		public Action OnCommentSuccessAction = () => {};
		
		public Action OnMaxCommentsAction = () => {};
		
		public Action OnThreadNotFoundCallback = () => {};
		
		public Action OnThreadReadNotAllowedCallback = () => {};

		public void Initialize(ProfileUserModel profileUserModel, BbsThreadDataEntry bbsThreadData, UnicodeSupportChecker unicodeSupportChecker)
		{
			this.profileUserModel = profileUserModel;
			this.bbsThreadData = bbsThreadData;
			this.unicodeSupportChecker = unicodeSupportChecker;
		}

		public void OnChange()
		{
			// Rewrites the input's value on every change, so characters the label can't show never
			// stay in the field.
			this.uiInput.value = this.TrimSurrogateString(this.uiInput.value);
		}

		/// <summary>
		/// Builds a new string from the characters kept. Any surrogate char is dropped, so a
		/// character stored as a surrogate pair disappears whole, and so is any char the label's
		/// TrueType font lacks. A char whose string equals Environment.NewLine is kept regardless.
		/// For example, 'a', a surrogate pair, 'b' gives "ab".
		/// </summary>
		private string TrimSurrogateString(string utf8String)
		{
			char[] chars = utf8String.ToCharArray();
			string trimmed = string.Empty;
			for (int i = 0; i < chars.Length; i++)
			{
				char c = chars[i];
				if (c.ToString() == Environment.NewLine || (!char.IsSurrogate(c) && this.uiInput.label.trueTypeFont.HasCharacter(c)))
				{
					trimmed += c.ToString();
				}
			}
			return trimmed;
		}

		public void OnCancelButtonClick()
		{
			// Disabling the input's collider stops it receiving further touches while the dialog
			// closes.
			uiInput.GetComponent<Collider>().enabled = false;
			this.isClosing = true;
			if (this.OnCancelAction != null)
			{
				this.OnCancelAction();
			}
			this.Close();
		}

		/// <summary>
		/// Does the same as OnCancelButtonClick but leaves closing to the base Back instead of
		/// calling Close.
		/// </summary>
		public override void Back()
		{
			uiInput.GetComponent<Collider>().enabled = false;
			this.isClosing = true;
			if (this.OnCancelAction != null)
			{
				this.OnCancelAction();
			}
			base.Back();
		}

		public void OnCommentButtonClick()
		{
			if (this.uiInput == null || this.unicodeSupportChecker == null || this.isClosing)
			{
				return;
			}

			// Whitespace-only text counts as empty: half-width spaces, full-width spaces and
			// newlines are removed only for this check, and the unstripped value is what gets
			// posted.
			string strippedText = this.uiInput.value;
			strippedText = strippedText.Replace(" ", string.Empty);
			strippedText = strippedText.Replace("　", string.Empty);
			strippedText = strippedText.Replace(Environment.NewLine, string.Empty);
			if (string.IsNullOrEmpty(this.uiInput.value) || string.IsNullOrEmpty(strippedText))
			{
				// The alert is opened under this dialog's transform, then raised to the front so
				// it shows above the dialog.
				AlertDialog alertDialog = global::Landetix.GameComponent.Common.UI.AlertDialog.OpenOk(base.gameObject.transform, Text.Get("bbs.title", new object[0]), Text.Get("bbs.error.not_be_inputed", new object[0]), null, true, null, null, null, false);
				global::Landetix.GameComponent.Common.UI.UIMisc.ToForefront(alertDialog.gameObject, false);
			}
			else if (this.unicodeSupportChecker.HasUnsupportedString(this.uiInput.value))
			{
				AlertDialog alertDialog = global::Landetix.GameComponent.Common.UI.AlertDialog.OpenOk(base.gameObject.transform, Text.Get("bbs.title", new object[0]), Text.Get("bbs.error.contains_incorrect_word", new object[0]), null, true, null, null, null, false);
				global::Landetix.GameComponent.Common.UI.UIMisc.ToForefront(alertDialog.gameObject, false);
			}
			else
			{
				// Success, thread-not-found and read-not-allowed each run their action and close
				// the dialog; the max-comments outcome only runs its action, leaving the dialog
				// open with the typed text.
				TeldaRel.Singleton<BbsComCaller>.Instance.CreateThreadComment(this.bbsThreadData.ThreadID, this.bbsThreadData.ThreadOwnerID, uiInput.value, (int)this.profileUserModel.PlayerID, delegate()
				{
					if (this.OnCommentSuccessAction != null)
					{
						this.OnCommentSuccessAction();
					}
					this.Close();
				}, delegate()
				{
					if (this.OnMaxCommentsAction != null)
					{
						this.OnMaxCommentsAction();
					}
				}, delegate()
				{
					if (this.OnThreadNotFoundCallback != null)
					{
						this.OnThreadNotFoundCallback();
					}
					this.Close();
				}, delegate()
				{
					if (this.OnThreadReadNotAllowedCallback != null)
					{
						this.OnThreadReadNotAllowedCallback();
					}
					this.Close();
				}, base.gameObject.transform);
			}
		}

		protected override void Awake()
		{
			base.Awake();
			// The dialog starts fully transparent; an AnimatedAlpha must be on this object or this
			// line throws.
			base.GetComponent<AnimatedAlpha>().alpha = 0f;
		}
	}
}
