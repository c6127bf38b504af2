using System;

namespace Landetix.Library.Boumaru
{
	/// <summary>
	/// Where the event server is and how to reach it. The endpoint is this machine unless the
	/// BOUMARU_ENDPOINT environment setting names another.
	/// </summary>
	public class BoumaruSetting
	{
		private static BoumaruSetting instance;

		public static BoumaruSetting Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new BoumaruSetting();
				}
				return instance;
			}
		}

		public BoumaruSetting()
		{
			this.Endpoint = Environment.GetEnvironmentVariable("BOUMARU_ENDPOINT") ?? "http://localhost:8080";
			this.BasicAuthenticationEnabled = false;
			this.BasicAuthenticationUser = string.Empty;
			this.BasicAuthenticationPassword = string.Empty;
			this.BasicAuthenticationRealm = string.Empty;
			this.PathToHowToPlay = "/events/{0}/how_to_play";
			this.PathToPlayerResult = "/events/{0}/player_result/{1}";
			this.PathToRankingRewards = "/events/{0}/ranking_rewards";
		}

		public string Endpoint { get; set; }

		public bool BasicAuthenticationEnabled { get; set; }

		public string BasicAuthenticationUser { get; set; }

		public string BasicAuthenticationPassword { get; set; }

		public string BasicAuthenticationRealm { get; set; }

		/// <summary>Format: {0} is the event ID.</summary>
		public string PathToHowToPlay { get; set; }

		/// <summary>Format: {0} is the event ID, {1} is "back" or empty.</summary>
		public string PathToPlayerResult { get; set; }

		/// <summary>Format: {0} is the event ID.</summary>
		public string PathToRankingRewards { get; set; }
	}
}
