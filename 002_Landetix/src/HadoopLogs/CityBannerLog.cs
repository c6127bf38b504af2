/*
 * Records a tap on a city banner, sending the banner's image name and destination type on top of
 * the common fields that ComboLogBase fills. It can be built from the two values, from nothing, or
 * from a Dictionary or Hashtable. The dictionary or table entries are merged in after the base
 * constructor has filled the common fields. NeedCheck is true, so sending rejects any key outside
 * these two names and the common list.
 */
namespace Landetix.HadoopLogs
{
    using System.Collections;
    using System.Collections.Generic;

    public class CityBannerLog : ComboLogBase
    {
        ///<ID of banner image file.>
        private string imageName;
        public string ImageName
        {
            get
            {
                return imageName;
            }
            set
            {
                imageName = value;
                LogEntry["image_name"] = imageName;
            }
        }

        //<targetType: Screen/Activity/Link/ULink/Event/Story/Dungeon>
        private string destinationType;
        public string DestinationType
        {
            get
            {
                return destinationType;
            }
            set
            {
                destinationType = value;
                LogEntry["destination_type"] = destinationType;
            }
        }

        /// <summary>
        /// Field initializers run before the base constructor, so the LogId read in
        /// ComboLogBase.Initialize already sees this value.
        /// </summary>
        private string logId = "010404";
        private List<string> logFields = new List<string>(){
            "image_name",
            "destination_type"
        };

        public CityBannerLog(string imageName,string destinationType){
            ImageName = imageName;
            DestinationType = destinationType;
        }

        public CityBannerLog(){
        }

        /// <summary>
        /// The implicit base constructor runs first, so a key in logDict overwrites any common
        /// field with the same name.
        /// </summary>
        public CityBannerLog(Dictionary<string,object> logDict){
            InitializeByDict(logDict);
        }

        public CityBannerLog(Hashtable logHash){
            InitializeByHash(logHash);
        }
        /// <summary>
        /// Turns on CheckFields validation for this log.
        /// </summary>
        public override bool NeedCheck{
            get{ return true;}
        }

        public override string SakashoLogLabel{
            get{ return "CITY_BANNER"; }
        }

        public override List<string> LogFields{
            get{ return logFields;}
        }

        public override string LogId{
            get{ return logId; }
        }
    }
}
