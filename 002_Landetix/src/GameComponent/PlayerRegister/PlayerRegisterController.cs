/*
 * Runs the first-time name registration sequence. Initialize blocks both TouchManager and NGUI
 * input, and Play loads the yes/no prefab and shows an intro cutscene; NGUI input is released when
 * the cutscene finishes displaying. Tapping next hides the cutscene and opens an
 * InputNameController. A submitted name closes that input and opens a confirmation dialog. No
 * rebuilds the input with that name; Yes stores the name, closes the dialog with EndAll,
 * re-enables TouchManager and calls the Play callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.PlayerRegister{
	public class PlayerRegisterController : GameBehaviour {

		SelectYesNoController confirmNicknameController;
		InputNameController inputNameController;
		ShowNextCutsceneController showNextCutSceneController;
		GameObject nextCutSceneGO;
		System.Action callback;
		Landetix.Model.UserModel userModel;
		/// <summary>
		/// Holds the last submitted name, which is used to refill the input after No.
		/// </summary>
		string nickname;
		GameObject yesNoDialogPrefab;
		private string nguiGuardKey = "PlayerRegisterController.GuardNGUI";
		private string key = "PlayerRegisterController.GuardTouchManager";
		
		/// <summary>
		/// Passed as the close callback on Yes.
		/// </summary>
		public System.Action EndAll = ()=>{};

		// Use this for initialization
		void Start () {
		}
		
		// Update is called once per frame
		void Update () {
		}

		/// <summary>
		/// Must precede Play; ConfirmNickname writes to userModel.
		/// </summary>
		public void Initialize(Landetix.Model.UserModel userModel){
			this.userModel = userModel;
			TurnOffTouchManager();

			Landetix.GameComponent.Common.TouchGuardManager.GuardNGUI(nguiGuardKey);
		}

		public void Play(System.Action callback) {
			this.callback = callback;
			// Empty, so the first input dialog shows the placeholder.
			nickname = string.Empty;
			
			yesNoDialogPrefab = Resources.Load<GameObject>("Prefabs/PlayerRegister/PlayerRegisterYesNo");

			BuildShowNextCutScene();
		}

		private void BuildShowNextCutScene(){
			GameObject playerRegisterAlertPrefab = Resources.Load<GameObject>("Prefabs/PlayerRegister/PlayerRegisterAlert");
			
			//load
			GameObject nextCutSceneGO = NGUITools.AddChild(gameObject, playerRegisterAlertPrefab);
			showNextCutSceneController = nextCutSceneGO.GetComponent<ShowNextCutsceneController>();
			showNextCutSceneController.Initialize(TeldaRel.Localize.Text.Get("player_register.tell_me_your_name"));
			
			//表示
			showNextCutSceneController.Display(() => Landetix.GameComponent.Common.TouchGuardManager.UnguardNGUI(nguiGuardKey));

			showNextCutSceneController.PushNext += () => {
				// The alert is destroyed after its fade, but SelectInput starts at once without
				// waiting for it.
				showNextCutSceneController.Hide(() => Destroy(nextCutSceneGO));
				SelectInput();
			};
		}

		private void SelectInput(){
			BuildInputNameDialog();

			inputNameController.Open();
		}

		private void BuildInputNameDialog(){
			GameObject inputNameDialog = Resources.Load<GameObject>("Prefabs/PlayerRegister/InputName");

			//build
			GameObject inputNameGO = NGUITools.AddChild(gameObject, inputNameDialog);
			inputNameController = inputNameGO.GetComponent<InputNameController>();
			// Each build adds a new child, which its own CloseEnd destroys.
			inputNameController.Initialize(nickname, false);

			inputNameController.InputNickname += OnInputNickname;
			inputNameController.CloseEnd += () => Destroy(inputNameGO);
		}


		private void OnInputNickname(string nickname){
			StartCoroutine(ShowConfirmNicknameDialogEnumerator(nickname));
		}

		private IEnumerator ShowConfirmNicknameDialogEnumerator(string nickname){
			Debug.Log("OnInputNickName");
			inputNameController.Close();

			// Waits until OnCloseConfirmNicknameDialog has destroyed and cleared the previous
			// dialog, so at most one exists. The input close runs at the same time.
			while(confirmNicknameController != null){
				yield return null;
			}
			BuildConfirmNicknameDialog(nickname);
			confirmNicknameController.Open();
		}

		private void BuildConfirmNicknameDialog(string nickname){
			this.nickname = nickname;

			GameObject confirmNicknameDialog = NGUITools.AddChild(gameObject, yesNoDialogPrefab);
			confirmNicknameController = confirmNicknameDialog.GetComponent<SelectYesNoController>();
			confirmNicknameController.Initialize(TeldaRel.Localize.Text.Get("player_register.confirm_text", nickname), TeldaRel.Localize.Text.Get("player_register.yes2"), ConfirmNickname, TeldaRel.Localize.Text.Get("player_register.no"), ChangeNickname);

			confirmNicknameController.CloseEnd += OnCloseConfirmNicknameDialog;
		}

		private void ConfirmNickname(){
			// OnCloseConfirmNicknameDialog が動いてNGUIオフになるので再度オフにする。
			Landetix.GameComponent.Common.TouchGuardManager.GuardNGUI(nguiGuardKey);

			// The name reaches the model only on Yes. TurnOnTouchManager runs only when a callback
			// was given.
			userModel.Name = nickname;
			confirmNicknameController.Close(EndAll);
			if(callback != null){
				TurnOnTouchManager();
				callback();
			}
		}
		
		/// <summary>
		/// The input is rebuilt from the stored nickname while the dialog fades out.
		/// </summary>
		private void ChangeNickname(){
			confirmNicknameController.Close();

			BuildInputNameDialog();
			inputNameController.Open();
		}

		/// <summary>
		/// Runs on the dialog's CloseEnd for both Yes and No. Clearing the reference here is what
		/// lets the wait loop continue.
		/// </summary>
		private void OnCloseConfirmNicknameDialog(){
			if (Landetix.GameComponent.Common.TouchGuardManager.ContainsNGUIKey(nguiGuardKey))
			{
				Landetix.GameComponent.Common.TouchGuardManager.UnguardNGUI(nguiGuardKey);
			}
			
			if(confirmNicknameController != null){
				Destroy(confirmNicknameController.gameObject);
				confirmNicknameController = null;
			}
		}

		private void TurnOffTouchManager()
		{
			Landetix.GameComponent.Common.TouchGuardManager.GuardTouchManager(key);
		}

		private void TurnOnTouchManager()
		{
			Landetix.GameComponent.Common.TouchGuardManager.UnguardTouchManager(key);
		}
	}
}
