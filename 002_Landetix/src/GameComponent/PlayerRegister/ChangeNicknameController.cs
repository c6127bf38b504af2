/*
 * Runs the nickname-change panel that sits on an InputNameController on the same GameObject.
 * Initialize wires that controller's InputNickname and CloseEnd events and hides the panel, and
 * Show then registers it with HistoryManager and plays the open clip. An unchanged name just
 * closes the panel; a new name opens a yes/no alert whose Yes path writes userModel.Name,
 * increments the monthly change count and waits for the UpdateDirtyDao transaction before closing.
 * Every close hands an animation coroutine to InputNameController.Close, whose CloseEnd leads to
 * OnCloseEnd, Confirm and an optional Destroy. Each animation coroutine holds touchGuardKey while
 * its clip plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Scene;

namespace Landetix.GameComponent.PlayerRegister
{
	/// <summary>
	/// RequireComponent guarantees that GetComponent&lt;InputNameController&gt; in Initialize finds
	/// a component.
	/// </summary>
	[RequireComponent(typeof(InputNameController))]
	public class ChangeNicknameController : GameBehaviour, IBackKeyAcceptable
	{
		private InputNameController inputNameController;
		private Landetix.Model.UserModel userModel;
		private bool destroyOnClose;
		/// <summary>
		/// One key is shared by the three animation coroutines and the save wait, and each of them
		/// pairs one Guard with one Unguard.
		/// </summary>
		private string touchGuardKey = "ChangeNicknameController.touchGuardKey";
		/// <summary>
		/// CloseStart fires at the start of the cancel and confirm clips, not the open clip.
		/// Confirm fires after every close, including cancel and the unchanged-name path.
		/// </summary>
		public System.Action CloseStart = ()=>{};
		public System.Action Confirm = ()=>{};
		[SerializeField] private string openAnimation = "OpenProfileChangeName";
		[SerializeField] private string cancelAnimation = "CancelProfileChangeName";
		[SerializeField] private string confirmAnimation = "ComfirmProfileChangeName";
		[SerializeField] private UILabel noticeText;
		/// <summary>
		/// When false, Show does not push onto HistoryManager and Back does nothing.
		/// </summary>
		[SerializeField] private bool hasCancel = true;

		/// <summary>
		/// Must run before Show, which uses inputNameController. Each call subscribes the event
		/// handlers again.
		/// </summary>
		public void Initialize (Landetix.Model.UserModel userModel, bool destroyOnClose, GameObject parent, bool hasChangeNicknameLimitationNotice) {
			this.userModel = userModel;

			inputNameController = GetComponent<InputNameController>();
			inputNameController.Initialize(userModel.Name, hasChangeNicknameLimitationNotice);

			// This sets alpha to 1 straight away, overriding the 0.01 that
			// InputNameController.Initialize just applied to this same GameObject.
			TweenAlpha.Begin(gameObject, 0.0f, 1.0f);

			gameObject.SetActive(false);

			inputNameController.InputNickname += OnInputNickname;
			inputNameController.CloseEnd += OnCloseEnd;

			this.destroyOnClose = destroyOnClose;

			if(parent != null){
				gameObject.GetComponent<UIWidget>().SetAnchor(parent.transform);
			}
		}

		public void Initialize(Landetix.Model.UserModel userModel, GameObject parent, bool hasChangeNicknameLimitationNotice){
			Initialize(userModel, false, parent, hasChangeNicknameLimitationNotice);
		}

		/// <summary>
		/// The cancel path later pops this entry, and the confirm paths remove it.
		/// </summary>
		public void Show()
		{
			if(hasCancel)
			{
				HistoryManager.PushBackableElem(this);
			}
			
			gameObject.SetActive(true);
			inputNameController.Open(GetOpenAnimationEnumerator());
		}

		public void OnClickCancel()
		{
			// The pop runs as the callback after the cancel clip, while touches are still guarded.
			inputNameController.Close(GetCancelAnimationEnumerator(() => HistoryManager.PopBackableElem()));
		}
		
		public void Back()
		{
			if(hasCancel)
			{
				OnClickCancel();
			}
		}

		private void Start () {
		}
		
		/// <summary>
		/// The notice is rebuilt each frame: while the field is focused it shows both texts; when
		/// unfocused with an empty nickname it shows only the second; otherwise the last text
		/// stays.
		/// </summary>
		private void Update () {	
			string noticeString = string.Empty;

			if(inputNameController.Input.isSelected){
				noticeString = TeldaRel.Localize.Text.Get("player_register.over_text_length");
				noticeString += "\n";
				noticeString += TeldaRel.Localize.Text.Get("player_register.kishuizon");
				
				noticeText.text = noticeString;
			}else{
				if(string.IsNullOrEmpty(inputNameController.Nickname)){
					noticeString = TeldaRel.Localize.Text.Get("player_register.kishuizon");
					noticeText.text = noticeString;
				}
			}
		}

		private void OnInputNickname(string name)
		{
			// For the current name there is no dialog and no save, but CloseEnd still leads to
			// Confirm.
			if(userModel.Name == name){
				inputNameController.Close(GetConfirmAnimationEnumerator(() => HistoryManager.RemoveBackableElem(this)));
			}else{
				ShowConfirmDialog(name);
			}
		}
		
		private void ShowConfirmDialog(string nickname) {
			// Yes saves the name and then closes; No closes with the confirm clip and leaves the
			// name unchanged.
			Landetix.GameComponent.Common.UI.AlertDialog.OpenYesNo(transform, string.Empty, TeldaRel.Localize.Text.Get("player_register.change_nickname_confirm_text", nickname), () =>
			{
				// The model is changed before the transaction starts.
				userModel.Name = nickname;
				
				Landetix.Dao.PlayerData.UserSettingDataEntry userSettingDataEntry = Landetix.Model.UserSetting.UserSetting.GetOrCreateUserSettingDaoEntry();
				userSettingDataEntry.IncreaseChangedNicknameCountDuringMonth(DateUtil.UnixTime());
				
				StartCoroutine(GetWaitingUpdateDirtyDaoEnumerator());
			}, () => inputNameController.Close(GetConfirmAnimationEnumerator(() => HistoryManager.RemoveBackableElem(this))), true);
		}
		
		private IEnumerator GetWaitingUpdateDirtyDaoEnumerator() {
			// Touches stay blocked until the request reports IsDone; the close then runs whatever
			// the outcome.
			Landetix.GameComponent.Common.TouchGuardManager.Guard(touchGuardKey);
			
			TeldaRel.Transaction.ITransactionRequest transactionRequest = TeldaRel.Transaction.HeapManager.UpdateDirtyDao();
			while(!transactionRequest.IsDone){
				yield return null;
			}
			
			Landetix.GameComponent.Common.TouchGuardManager.Unguard(touchGuardKey);
			
			inputNameController.Close(GetConfirmAnimationEnumerator(() => HistoryManager.RemoveBackableElem(this)));
		}

		private void OnCloseEnd()
		{
			Confirm();

			if (destroyOnClose)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}

		/// <summary>
		/// Guards touches, plays the named clip and polls IsPlaying each frame, then runs the
		/// callback before Unguard, so the callback runs while still guarded.
		/// </summary>
		private IEnumerator GetOpenAnimationEnumerator(System.Action callback = null){
			Landetix.GameComponent.Common.TouchGuardManager.Guard(touchGuardKey);
			
			GetComponent<Animation>().Play(openAnimation);
			while(GetComponent<Animation>().IsPlaying(openAnimation)){
				yield return null;
			}

			if (callback != null)
			{
				callback();
			}
			
			Landetix.GameComponent.Common.TouchGuardManager.Unguard(touchGuardKey);
		}

		/// <summary>
		/// Same as the open coroutine, but CloseStart runs before the clip.
		/// </summary>
		private IEnumerator GetCancelAnimationEnumerator(System.Action callback = null){
			Landetix.GameComponent.Common.TouchGuardManager.Guard(touchGuardKey);
			
			CloseStart();
			GetComponent<Animation>().Play(cancelAnimation);
			while(GetComponent<Animation>().IsPlaying(cancelAnimation)){
				yield return null;
			}

			if (callback != null)
			{
				callback();
			}
			
			Landetix.GameComponent.Common.TouchGuardManager.Unguard(touchGuardKey);
		}

		private IEnumerator GetConfirmAnimationEnumerator(System.Action callback = null){
			Landetix.GameComponent.Common.TouchGuardManager.Guard(touchGuardKey);
			
			CloseStart();
			GetComponent<Animation>().Play(confirmAnimation);
			while(GetComponent<Animation>().IsPlaying(confirmAnimation)){
				yield return null;
			}

			if (callback != null)
			{
				callback();
			}
			
			Landetix.GameComponent.Common.TouchGuardManager.Unguard(touchGuardKey);
		}
	}
}
