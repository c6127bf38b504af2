/*
 * Defines a log record for opening an area of an advent calendar campaign. Its four property
 * setters write each value both to a backing field and into LogEntry, under the same names listed
 * in LogFields. The log id, label and NeedCheck flag are fixed. Instances are built from the four
 * values, empty, or from a dictionary or hashtable through the base class's initializers.
 */
using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
    public class AdventCalendarOpenAreaLog : ComboLogBase
    {
        // Local fields
        private int    advent_campaign_id;
        private string advent_campaign_name;
        private int    advent_area_id;
        private string advent_area_name;

        /// <summary>
        /// Fixed id returned by LogId for this record type.
        /// </summary>
        private string logId = "010802";

        /// <summary>
        /// These names are the same keys the property setters write into LogEntry.
        /// </summary>
        private readonly List<string> logFields = new List<string>() { "advent_campaign_id", "advent_campaign_name", "advent_area_id", "advent_area_name" };

        public AdventCalendarOpenAreaLog(uint campaignID, string campaignName, uint areaID, string areaName)
        {
            // In the default unchecked context, the uint-to-int cast wraps values above
            // int.MaxValue; 4294967295 becomes -1.
            AdventCampaignID   = (int)campaignID;
            AdventCampaignName = campaignName;
            AdventAreaID       = (int)areaID;
            AdventAreaName     = areaName;
        }

        public AdventCalendarOpenAreaLog()
        {
        }

        public AdventCalendarOpenAreaLog(Dictionary<string, object> logDict)
        {
            InitializeByDict(logDict);
        }

        public AdventCalendarOpenAreaLog(System.Collections.Hashtable logHash)
        {
            InitializeByHash(logHash);
        }

        /// <summary>
        /// Always true for this record type.
        /// </summary>
        public override bool NeedCheck {get {return true;}}

        public override string SakashoLogLabel
        {
            get
            {
                return "ADVENT_CALENDAR_OPEN_AREA";
            }
        }

        public int AdventCampaignID 
        {
            get { return advent_campaign_id; }
            // Going through the property updates the field and LogEntry together, so the two keep
            // the same value.
            set
            {
                advent_campaign_id             = value;
                LogEntry["advent_campaign_id"] = advent_campaign_id;
            }
        }

        public string AdventCampaignName 
        {
            get { return advent_campaign_name; }
            set
            {
                advent_campaign_name             = value;
                LogEntry["advent_campaign_name"] = advent_campaign_name;
            }
        }

        public int AdventAreaID 
        {
            get { return advent_area_id; }
            set
            {
                advent_area_id             = value;
                LogEntry["advent_area_id"] = advent_area_id;
            }
        }

        public string AdventAreaName 
        {
            get { return advent_area_name; }
            set
            {
                advent_area_name             = value;
                LogEntry["advent_area_name"] = advent_area_name;
            }
        }

        public override List<string> LogFields 
        { 
            get { return logFields; }
        }

        public override string LogId
        {
            get
            {
                return logId;
            }
        }
    }
}
