/*
 * Reads web settings from BoumaruSetting.Instance and builds page URLs by appending a formatted
 * path template directly to the endpoint.
 */
namespace Landetix.Library.Boumaru {
	public static class BoumaruUtils {
		public static bool BasicAuthenticationEnabled {
			get {
				return BoumaruSetting.Instance.BasicAuthenticationEnabled;
			}
		}

		public static string BasicAuthenticationUser {
			get {
				return BoumaruSetting.Instance.BasicAuthenticationUser;
			}
		}

		public static string BasicAuthenticationPassword {
			get {
				return BoumaruSetting.Instance.BasicAuthenticationPassword;
			}
		}

		public static string BasicAuthenticationRealm {
			get {
				return BoumaruSetting.Instance.BasicAuthenticationRealm;
			}
		}

		public static string GetEndpoint() {
			return BoumaruSetting.Instance.Endpoint;
		}

		public static string GetEventHowToUrl(int eventId) {
			string currentUrl = GetEndpoint();
			// No separator is inserted. With a template of /e/{0} and event id 5, the result is
			// the endpoint followed by /e/5.
			return currentUrl + string.Format(BoumaruSetting.Instance.PathToHowToPlay, eventId);
		}

		public static string GetClosedUrl(int eventId, bool backButton = false) {
			string currentUrl = GetEndpoint();
			// The template receives the event id as {0}, and as {1} either "back" when backButton
			// is true or an empty string.
			return currentUrl + string.Format(BoumaruSetting.Instance.PathToPlayerResult, eventId, !backButton ? string.Empty : "back");
		}

		public static string GetRankingRewardsUrl(int eventId) {
			string currentUrl = GetEndpoint();
			return currentUrl + string.Format(BoumaruSetting.Instance.PathToRankingRewards, eventId);
		}
	}
}
