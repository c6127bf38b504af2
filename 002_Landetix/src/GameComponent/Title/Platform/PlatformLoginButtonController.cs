/*
 * Starts a sign-in on click and waits for its AsyncResult. It raises LoginFailed when the result
 * carries an error and LoginSucceeded when the result reports success. Initialize must supply the
 * accessor first; clicks before that are ignored.
 */
using System.Collections;
using TeldaRel;

namespace Landetix.GameComponent.Title.Platform
{
	public class PlatformLoginButtonController : GameBehaviour {
		/// <summary>
		/// 初期化されているかどうか
		/// </summary>
		private bool isInitialized = false;

		private IPlatformGamesAccessable platformGames;

		public System.Action LoginFailed = () => {};
		public System.Action LoginSucceeded = () => {};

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
			// Each click starts its own coroutine, so repeated clicks can run several sign-in
			// waits at once.
			StartCoroutine(WaitForSignIn());
		}


		private IEnumerator WaitForSignIn() {
			AsyncResult result = platformGames.SignIn();

			while (!result.IsDone) {
				yield return null; 
			}

			// The error is checked before IsSuccess; a result that finishes with no error and
			// without success raises neither event.
			if (result.ErrorObj != null) {
				UnityEngine.Debug.LogWarning("ErrorCode:" + result.ErrorObj.ErrorCode);
				UnityEngine.Debug.LogWarning("ErrorMessage:" + result.ErrorObj.ErrorMessage);
				LoginFailed();
				yield break;
			}


			if (result.IsSuccess) {
				LoginSucceeded();
			}
			yield break;	
		}
	}
}
