/*
 * Activates the platform games controller that suits the device and records a successful sign-in
 * in the user settings. Initialize must run before TryToSignInWithUserSettings. It initializes
 * both child controllers with the same accessor, subscribes to both SignIn actions and stores the
 * accessor and the settings entry. Android activates the Google controller; iPhone, iPod and iPad
 * activate Game Center. Any other platform throws.
 */
using Landetix.Dao.PlayerData;



namespace Landetix.GameComponent.Title.Platform {
	public class PlatformController : GameBehaviour {
		//============================================================
		// 各プラットフォームのコントローラです。
		//============================================================
		[UnityEngine.SerializeField]
		private GameCenterController gamecenterController;
		[UnityEngine.SerializeField]
		private GoogleGameServiceController googleGameServiceController;

		private UserSettingDataEntry userSettingDataEntry;

		private IPlatformGamesAccessable platformGames;
		
		public void Initialize(Landetix.Library.DeviceInformation.Platform platform, IPlatformGamesAccessable platformGames, UserSettingDataEntry userSettingDataEntry) {
			// 最初にどちらも初期化いたします。
			gamecenterController.Initialize(platformGames);
			googleGameServiceController.Initialize(platformGames);
		
			// Both subscriptions point to OnSignIn, so a login through either controller sets the
			// stored flag.
			gamecenterController.SignIn += OnSignIn;
			googleGameServiceController.SignIn += OnSignIn;
			
			this.platformGames = platformGames;
			this.userSettingDataEntry = userSettingDataEntry;
			

			// プラットフォームにより対象のコントローラをActiveにします。
			switch (platform) {
				case Landetix.Library.DeviceInformation.Platform.Android:
					googleGameServiceController.IsActive = true;
					gamecenterController.IsActive = false;
					break;
				case Landetix.Library.DeviceInformation.Platform.iPhone:
					googleGameServiceController.IsActive = false;
					gamecenterController.IsActive = true;
					break;
				case Landetix.Library.DeviceInformation.Platform.iPod:
					googleGameServiceController.IsActive = false;
					gamecenterController.IsActive = true;
					break;
				case Landetix.Library.DeviceInformation.Platform.iPad:
					googleGameServiceController.IsActive = false;
					gamecenterController.IsActive = true;
					break;
				default:
					// The throw comes after both children were initialized and subscribed, so they
					// keep those subscriptions.
					throw new UnityEngine.UnityException("platform: "+platform+" is invalid");
			}



		}

		public void TryToSignInWithUserSettings() {
			// A null flag counts as false, so a setting that was never saved does not trigger an
			// automatic sign-in.
			if (!(userSettingDataEntry.IsPlatformGamesSignIn ?? false)) {
				return;
			}

			// The returned result is not awaited here; the settings flag changes only through the
			// child controllers' SignIn actions.
			platformGames.SignIn();
		}

		private void OnSignIn() {
			Debug.Log("OnSignIN#########");
			userSettingDataEntry.IsPlatformGamesSignIn = true;
		}
		
	
	}
}
