/*
 * Supplies the how-to-play, ranking-rewards and closed-page URLs for one event, each built from
 * the event ID passed to Initialize.
 */
using TeldaRel.Transaction;
using Landetix.Library.Boumaru;

namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpEventWebViewSetting : GameBehaviour, IPvpWebViewSetting
	{
		private int eventID;
		
		#region IPvpWebViewSetting implementation
		
		public void Initialize(int eventID)
		{
			this.eventID = eventID;
		}
		#endregion
		
		#region IPvpWebViewSetting implementation
		
		public string HowToPlayUrl {
			get {
				return BoumaruUtils.GetEventHowToUrl(this.eventID);
			}
		}
		
		public string RankingRewardsUrl {
			get {
				return BoumaruUtils.GetRankingRewardsUrl(this.eventID);
			}
		}

		/// <summary>
		/// Passes false as the second argument; the other two URLs take only the event ID.
		/// </summary>
		public string ClosedUrl {
			get {
				return BoumaruUtils.GetClosedUrl(this.eventID, false);
			}
		}

		#endregion
	}
}
