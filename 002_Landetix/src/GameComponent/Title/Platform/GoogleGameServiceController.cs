/*
 * Shows either the show button or the login button for Google game services, according to a
 * sign-in flag. Initialize wires both child controllers to the shared accessor, subscribes to
 * their events and refreshes the buttons. Each event handler updates isSignIn and refreshes again.
 * Activating through IsActive also refreshes, so the visible button matches the flag when the
 * object appears. isSignIn starts false, so the login button shows until a login succeeds.
 */
using System;

namespace Landetix.GameComponent.Title.Platform
{
	public class GoogleGameServiceController : GameBehaviour {
		public Action SignIn = () => {};

		private IPlatformGamesAccessable platformGames;
		
		private bool isActive;
		public bool IsActive {
			get { return isActive;}
			set{
				isActive = value;
				gameObject.SetActive(value);
				// Buttons are refreshed only when turning on; deactivating leaves the children as
				// they are.
				if(isActive){
					UpdateButtons();
				}
			}
		}

		
		//============================================================
		// ログインまたはログアウトされているボタンの表示制御
		//============================================================
		private bool isInitialized;
		
		private bool isSignIn;

		//============================================================
		// 各ボタンへの参照
		//============================================================
		[UnityEngine.SerializeField]
		private PlatformShowButtonController showButtonController;
		[UnityEngine.SerializeField]
		private PlatformLoginButtonController loginButtonController;

		
		public void Initialize(IPlatformGamesAccessable platformGames) {
			this.platformGames = platformGames;
			showButtonController.Initialize(this.platformGames);
			showButtonController.SignOut += OnSignOut;
			
			loginButtonController.Initialize(this.platformGames);
			loginButtonController.LoginFailed += OnLogInFailed;
			loginButtonController.LoginSucceeded += OnLoggedIn;

			isInitialized = true;

			UpdateButtons();

		}

		//============================================================
		// 各ボタンの表示/非表示を切り替えます。
		//============================================================
		private void UpdateButtons() {
			// Before Initialize the serialized buttons keep the state the prefab gave them.
			if (!isInitialized) {
				return;
			}
			if (isSignIn) {
				showButtonController.gameObject.SetActive(true);
				loginButtonController.gameObject.SetActive(false);
			} else {
				showButtonController.gameObject.SetActive(false);
				loginButtonController.gameObject.SetActive(true);
			}
		}

		private void OnSignOut() {
			Debug.Log("OnSignOut");
			isSignIn = false;
			UpdateButtons();
		}
		private void OnLogInFailed() {
			Debug.Log("OnLoggedInFailed");
			isSignIn = false;
			UpdateButtons();
		}
		private void OnLoggedIn() {
			Debug.Log("OnLoggedIn");
			isSignIn = true;
			UpdateButtons();
			// SignIn is raised after the buttons already show the signed-in state.
			SignIn();
		}
		
		
		
		
		private void Start() {
			
		}
		
		private void Update() {
			
		}
	}
}
