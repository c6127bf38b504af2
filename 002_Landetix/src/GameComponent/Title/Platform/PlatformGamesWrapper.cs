/*
 * Adapts the static PlatformGamesManager calls to the IPlatformGamesAccessable interface so
 * controllers can be handed an instance; each member forwards directly.
 */
using TeldaRel;

namespace Landetix.GameComponent.Title.Platform {
	/// <summary>
	/// PlatformGamesとのIFを合わせるためのクラス
	/// </summary>
	public class PlatformGamesWrapper : GameBehaviour, IPlatformGamesAccessable {
		public bool IsSignIn { get { return PlatformGamesManager.IsSignIn; } }
		public AsyncResult SignIn() {
			return PlatformGamesManager.SignIn();
		}
		public void Show() {
			PlatformGamesManager.Show();
		}
		private void Start() {
			
		}
		
		private void Update() {
			
		}
	}
}
