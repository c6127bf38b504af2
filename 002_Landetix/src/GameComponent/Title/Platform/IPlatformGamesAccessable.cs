using TeldaRel;

namespace Landetix.GameComponent.Title.Platform {
	/// <summary>
	/// Sign-in and the top screen of the platform games service.
	/// </summary>
	public interface IPlatformGamesAccessable {

		/// <summary>
		/// サインイン中かどうか
		/// </summary>
		bool IsSignIn { get; }

		/// <summary>
		/// サインインする
		/// </summary>
		AsyncResult SignIn();

		/// <summary>
		/// PlatformGamesのトップ画面に遷移する
		/// </summary>
		void Show();
	}
}
