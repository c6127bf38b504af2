/*
 * Routes one platform games button click either to the show controller or to the login controller,
 * depending on a sign-in flag. Initialize must be called first. It hands the shared accessor to
 * both child controllers and subscribes to their sign-out, login-failed and login-succeeded
 * events, which keep isSignIn current. A successful login also invokes the public SignIn action.
 */
using System;

namespace Landetix.GameComponent.Title.Platform
{
	public class GameCenterController : GameBehaviour {
		/// <summary>
		/// Defaults to an empty lambda so it can be invoked without a null check; owners add
		/// handlers with +=.
		/// </summary>
		public Action SignIn = () => {};
		
		private IPlatformGamesAccessable platformGames;

		//============================================================
		// Active変更の制御
		//============================================================
		private bool isActive;
		public bool IsActive {
			get { return isActive;}
			set {
				isActive = value;
				// Setting the flag also switches the whole GameObject on or off.
				gameObject.SetActive(value);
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
		}
		
		public void OnClickButton() {
			// Clicks before Initialize are ignored.
			if (!isInitialized) {
				return;
			}
			if (isSignIn) {
				showButtonController.OnClickButton();
			} else {
				loginButtonController.OnClickButton();
			}
		}

		private void OnSignOut() {
			Debug.Log("OnSignOut");
			isSignIn = false;
		}
		/// <summary>
		/// On a failed login the handler calls the accessor's Show, then clears the flag so the
		/// next click goes to the login controller again.
		/// </summary>
		private void OnLogInFailed() {
			Debug.Log("OnLoggedInFailed");
			// ポップアップでログインしてみましょう。
			platformGames.Show();
			isSignIn = false;
		}
		private void OnLoggedIn() {
			isSignIn = true;
			Debug.Log("OnLoggedIn");
			SignIn();
		}
		private void Start() {
			
		}
		
		private void Update() {
			
		}
	}
}
