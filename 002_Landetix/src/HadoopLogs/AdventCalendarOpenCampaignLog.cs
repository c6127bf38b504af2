using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// Log record for opening an advent-calendar campaign. Each property setter also writes the
	/// value into LogEntry under the key listed in logFields, so the two must stay in step.
	/// </summary>
	public class AdventCalendarOpenCampaignLog : ComboLogBase
	{
		/// <summary>
		/// SakashoLog POST:
		///
		/// progress=ADVENT_CALENDAR_OPEN_CAMPAIGN
		/// param1={ADVENT_CAMPAIGN_ID - ADVENT CALENDAR キャンペーンID}
		/// param2={ADVENT_CAMPAIGN_NAME - ADVENT CALENDAR キャンペーン名}
		/// </summary>

		private int advent_campaign_id;
		private string advent_campaign_name;

		private string logId = "010801";
		private List<string> logFields = new List<string>{
			"advent_campaign_id",
			"advent_campaign_name",
		};

		/// <summary>
		/// Initializes a new instance of the <see cref="AdventCalendarOpenCampaignLog"/> class.
		/// </summary>
		/// <param name='campaignID'>
		/// Campaign identifier.
		/// </param>
		/// <param name='campaignName'>
		/// Campaign name.
		/// </param>
		public AdventCalendarOpenCampaignLog(uint campaignID, string campaignName)
		{
			// The uint id is cast unchecked to int, so ids above int.MaxValue are logged as
			// negative numbers.
			AdventCampaignID = (int)campaignID;
			AdventCampaignName = campaignName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdventCalendarOpenCampaignLog"/> class.
		/// </summary>
		public AdventCalendarOpenCampaignLog()
		{
		}

		public AdventCalendarOpenCampaignLog(Dictionary<string, object> logDict)
		{
			// Restores a record from stored key/value data instead of setting properties one by
			// one.
			InitializeByDict(logDict);
		}

		public AdventCalendarOpenCampaignLog(System.Collections.Hashtable logHash)
		{
			InitializeByHash(logHash);
		}

		public override bool NeedCheck {
			get {
				return true;
			}
		}

		public override string SakashoLogLabel {
			get {
				return "ADVENT_CALENDAR_OPEN_CAMPAIGN";
			}
		}

		public int AdventCampaignID {
			get {
				return advent_campaign_id;
			}
			set {
				advent_campaign_id = value;
				// The key must match the entry in logFields exactly, or the value is not sent as a
				// named field.
				LogEntry["advent_campaign_id"] = advent_campaign_id;
			}
		}

		public string AdventCampaignName {
			get {
				return advent_campaign_name;
			}
			set {
				advent_campaign_name = value;
				LogEntry["advent_campaign_name"] = advent_campaign_name;
			}
		}

		#region implemented abstract members of ComboLogBase

		public override List<string> LogFields {
			get {
				return logFields;
			}
		}

		public override string LogId {
			get {
				return logId;
			}
		}

		#endregion
	}
}
