/*
 * Opens the platform games view on click, signing in first when the accessor reports no session.
 * The sign-in path polls the result each frame. An error raises SignOut so the owner clears its
 * signed-in flag, and a success opens the view.
 */
using System.Collections;

using TeldaRel;

namespace Landetix.GameComponent.Title.Platform
{
	public class PlatformShowButtonController : GameBehaviour {

		/// <summary>
		/// 初期化されているかどうか
		/// </summary>
		private bool isInitialized = false;

		private IPlatformGamesAccessable platformGames;

		public System.Action SignOut = () => {};

		
		

		private void Start() {
			
		}
		
		private void Update() {

		}
		public void Initialize(IPlatformGamesAccessable platformGames) {
			this.platformGames = platformGames;
			isInitialized = true;
		}

		public void OnClickButton() {
			if (!isInitialized) { return; }
			// When already signed in, the view opens at once without starting a coroutine.
			if (platformGames.IsSignIn) {
				platformGames.Show();
			} else { 
				StartCoroutine(WaitForSignInAndShow());
			}
		}

		private IEnumerator WaitForSignInAndShow() {
			AsyncResult result = platformGames.SignIn();

			while (!result.IsDone) {
				yield return null; 
			}

			// A result that finishes without an error and without success neither opens the view
			// nor raises SignOut.
			if (result.ErrorObj != null) {
				UnityEngine.Debug.LogWarning("ErrorCode:" + result.ErrorObj.ErrorCode);
				UnityEngine.Debug.LogWarning("ErrorMessage:" + result.ErrorObj.ErrorMessage);
				SignOut();
				yield break;
			}
			
			if (result.IsSuccess) {
				platformGames.Show();
			}
			yield break;
		}
	}
}
