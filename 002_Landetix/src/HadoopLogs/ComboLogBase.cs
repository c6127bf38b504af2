/*
 * Base for the game's analytics logs. Each instance holds a LogEntry dictionary that the
 * constructor fills with common fields read from the game models: device, player, currencies,
 * progress and a per-process sequence number. Subclass setters then add their own keys. The base
 * getters of LogId, LogFields, NeedCheck and SakashoLogLabel throw, so a concrete log supplies
 * them, and LogId is read during construction. Send and SendToServer first run CheckFields, then
 * either queue the log with HadoopLogManager or hand it straight to Sender.
 */
namespace Landetix.HadoopLogs
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
	using UnityEngine;
    using TeldaRel.Transaction;
    using Landetix.Model.Inventory;
    using Landetix.Model.City;
    using Landetix.Model;
    using TeldaRel.HadoopLog;
    using Landetix.Model.Battle;
	using Landetix.Dao.MasterData;
	using Landetix.Dao.PlayerData;
	using Landetix.Model.Deck;

    public class ComboLogBase : IHadoopLog
	{
        #region abstract
        /// <summary>
        /// CheckFields and ToString read this list, so any log that is checked or printed must
        /// override it.
        /// </summary>
        public virtual List<string> LogFields
		{
			get
			{
                throw new Exception("LogFiedls Not Implemented");
			}                
		}

        /// <summary>
        /// Set once per instance in Initialize from the static counter; the setter also writes
        /// seq_id into the entry.
        /// </summary>
        private uint sequentialID = 0;
        /// <ログの連番> 
        public uint SequentialID
        {
            get
            {
                return sequentialID;
            }

            private set
            {
                sequentialID = value;
                logEntry["seq_id"] = sequentialID;
            }
        }

        /// <summary>
        /// Read by Initialize while the base constructor runs, before any subclass constructor
        /// body, so an override must not depend on state set there.
        /// </summary>
        public virtual string LogId
		{
			get
			{
                throw new Exception("LogId Not Implemented");
			}                
		}

        // The fields for calculated common logs
        private List<string> commonFields = new List<string>(){
            "log_id",
            "seq_id",
            "model",
            "device_type",
            "os_type",
            "os",
            "user_id",
            "reg_date",
            "elapsed_date",
            "progress",
            "ttl_coin_use",
            "user_rank",
            "castle_lv",
            "card_rank",
            "item_rank",
            "deck_cost",
            "stamina",
            "has_gem",
            "has_gold",
            "has_money",
            "has_material",
            "has_honor",
            "has_carpenter",
            "event_id",
            "event_open",
            "event_close",
            "idfa",
            "friend_number",
            "class_id",
            "class_name",
        };
        /// <summary>
        /// Keys that CheckFields always accepts and that ToString prints first. Initialize writes
        /// only keys from this list.
        /// </summary>
        public List<string> CommonFields
        {
            get
            {
                return commonFields;
            }
        }

        /// <summary>
        /// CheckFields reads this before anything else, so every log that is sent must override it,
        /// even one that skips checking.
        /// </summary>
        public virtual bool NeedCheck
        {
            get
            {
                throw new Exception("NeedCheck Not Implemented");
            }
        }

        public virtual string SakashoLogLabel
        {
            get
            {
                throw new Exception("SakashoLabel Not Implemented");
            }
        }

        // The dict that will be sent to server
        Dictionary<string,object> logEntry;

        /// <summary>
        /// Every setter writes through the private logEntry field, so replacing the dictionary here
        /// drops all values set so far.
        /// </summary>
        public Dictionary<string, object> LogEntry
        {
            get
            {
                return logEntry;
            }
            set
            {
                logEntry = value;
            }
        }
        #endregion
        #region fields
        /// <summary>
        /// Backing fields for the common-field properties below; each property setter also copies
        /// its value into logEntry.
        /// </summary>
        long regDate;
        long elapsedDate;
        uint progress;
        int ttlCoinUse;
        int userRank;
        int castleLevel;
        int cardRank;
        int itemRank;
        int deckCost;
        int stamina;
        uint hasGem;
        uint hasGold;
        int hasMoney;
        int hasMaterial;
        int hasHonor;
        int hasCarpenter;
        int eventId;
        int eventOpen;
        int eventClose;
        uint friendNumber;
        int totalCoinUse;
        string idfa;
        int classID;
        #endregion

        /// <summary>
        /// The dictionary is created before Initialize because every setter that Initialize calls
        /// writes into it.
        /// </summary>
        public ComboLogBase()
        {
            logEntry = new Dictionary<string, object>();
            Initialize();
        }

        /// <summary>
        /// Common fields are filled first and the dictionary is merged afterwards, so a key in
        /// logDict replaces the computed value.
        /// </summary>
        public ComboLogBase(Dictionary<string, object> logDict)
        {
            logEntry = new Dictionary<string, object>();
            Initialize();
            InitializeByDict(logDict);
        }

        /// <summary>
        /// Same order as the dictionary constructor: computed common fields first, then the
        /// Hashtable's entries overwrite them.
        /// </summary>
        public ComboLogBase(Hashtable logHash)
        {
            logEntry = new Dictionary<string, object>();
            Initialize();
            InitializeByHash(logHash);
        }

        #region Calculated fields
        /// <summary>
        /// Process-wide counter. The pre-increment in Initialize gives the first log 1, the second
        /// 2, and so on.
        /// </summary>
        static uint autoincrementID = 0;

        /// <summary>
        /// Static initializers run once, when the type is first used, so model, os_type and os are
        /// computed once per process rather than per log.
        /// </summary>
        static string model = SystemInfo.deviceModel;
        static string deviceType = "SP";
        static int osType = GetOSType();
        static int osCode = GetOSCode();
		
		/// <reg_date>
        long RegDate
        {
            get
            {
                return regDate;
            }

            set
            {
                regDate = value;
                logEntry["reg_date"] = regDate;
            }
        }

        /// <elapsed_date>
        protected long ElapsedDate
        {
            get
            {
                return elapsedDate;
            }

            set
            {
                elapsedDate = value;
                logEntry["elapsed_date"] = elapsedDate;
            }
        }

        /// <進捗状況> 
        protected uint Progress
        {
            get
            {
                return progress;
            }

            set
            {
                progress = value;
                logEntry["progress"] = progress;
            }
        }

        /// <これまでに消費したコイン数>
        protected int TtlCoinUse
        {
            get
            {
                return ttlCoinUse;
            }

            set
            {
                ttlCoinUse = value;
                logEntry["ttl_coin_use"] = ttlCoinUse;
            }
        }

        /// <プレイヤーランク>
        protected int UserRank
        {
            get
            {
                return userRank;
            }

            set
            {
                userRank = value;
                logEntry["user_rank"] = userRank;
            }
        }

        /// <恐らく本丸のレベルでしょう>
        protected int CastleLevel
        {
            get
            {
                return castleLevel;
            }

            set
            {
                castleLevel = value;
                logEntry["castle_lv"] = castleLevel;
            }
        }

        protected int CardRank
        {
            get
            {
                return cardRank;
            }

            set
            {
                cardRank = value;
                logEntry["card_rank"] = cardRank;
            }
        }

        protected int ItemRank
        {
            get
            {
                return itemRank;
            }

            set
            {
                itemRank = value;
                logEntry["item_rank"] = itemRank;
            }
        }

        protected int DeckCost
        {
            get
            {
                return deckCost;
            }

            set
            {
                deckCost = value;
                logEntry["deck_cost"] = deckCost;
            }
        }

        protected int Stamina
        {
            get
            {
                return stamina;
            }

            set
            {
                stamina = value;
                logEntry["stamina"] = stamina;
            }
        }

        protected uint HasGem
        {
            get
            {
                return hasGem;
            }

            set
            {
                hasGem = value;
                logEntry["has_gem"] = hasGem;
            }
        }

        protected uint HasGold
        {
            get
            {
                return hasGold;
            }

            set
            {
                hasGold = value;
                logEntry["has_gold"] = hasGold;
            }
        }

        protected int HasMoney
        {
            get
            {
                return hasMoney;
            }

            set
            {
                hasMoney = value;
                logEntry["has_money"] = hasMoney;
            }
        }

        protected int HasMaterial
        {
            get
            {
                return hasMaterial;
            }

            set
            {
                hasMaterial = value;
                logEntry["has_material"] = hasMaterial;
            }
        }

        protected int HasHonor
        {
            get
            {
                return hasHonor;
            }

            set
            {
                hasHonor = value;
                logEntry["has_honor"] = hasHonor;
            }
        }

        protected int HasCarpenter
        {
            get
            {
                return hasCarpenter;
            }

            set
            {
                hasCarpenter = value;
                logEntry["has_carpenter"] = hasCarpenter;
            }
        }

        /// <0:  <開催されていない
        protected int EventId
        {
            get
            {
                return eventId;
            }

            set
            {
                eventId = value;
                logEntry["event_id"] = eventId;
            }
        }

        /// < 0 or 1
        protected int EventOpen
        {
            get
            {
                return eventOpen;
            }

            set
            {
                eventOpen = value;
                logEntry["event_open"] = eventOpen;
            }
        }

        protected int EventClose
        {
            get
            {
                return eventClose;
            }

            set
            {
                eventClose = value;
                logEntry["event_close"] = eventClose;
            }
        }

        protected uint FriendNumber
        {
            get
            {
                return friendNumber;
            }

            set
            {
                friendNumber = value;
                logEntry["friend_number"] = friendNumber;
            }
        }

        /// <summary>
        /// Writes the same ttl_coin_use key as TtlCoinUse, so whichever setter runs last decides
        /// the value that is sent.
        /// </summary>
        protected int TotalCoinUse
        {
            get
            {
                return totalCoinUse;
            }

            set
            {
                totalCoinUse = value;
                logEntry["ttl_coin_use"] = totalCoinUse;
            }
        }
        #endregion

        protected string Idfa
        {
            get
            {
                return idfa;
            }

            set
            {
                idfa = value;
                logEntry["idfa"] = idfa;
            }
        }

        protected int ClassID
        {
            get
            {
                return classID;
            }

            set
            {
                classID = value;
                logEntry["class_id"] = classID;
            }
        }

        private string className;
        protected string ClassName
        {
            get
            {
                return className;
            }

            set
            {
                className = value;
                logEntry["class_name"] = className;
            }
        }

        /// <summary>
        /// Fills the common fields in a fixed order; some steps depend on values set just before
        /// them.
        /// </summary>
        private void Initialize()
        {

            //Calculated fields
            SequentialID = ++autoincrementID;
            // Calls the virtual LogId, which throws unless the concrete class overrides it.
            logEntry["log_id"] = LogId;
            logEntry["model"] = model;
            logEntry["device_type"] = deviceType;
            logEntry["os_type"] = osType;
            logEntry["os"] = osCode;

            logEntry["user_id"] = SakashoLoginSetting.PlayerId;

			// The models and inventory items are fetched once here and reused by the assignments
			// below.
			var userModel =  ModelFacade.Get<UserModel> ();
			var cityModel = ModelFacade.Get<CityModel> ();
			var gemItem = InventoryModel.Gem ();
			var goldItem = InventoryModel.Gold ();

            // Falls back to the literal "Editor" when the platform reports a null or empty IDFA.
            Idfa = string.IsNullOrEmpty(Ixdalor.Core.SDK.Platform.Instance.IDFA) ? "Editor" : Ixdalor.Core.SDK.Platform.Instance.IDFA;
            RegDate = userModel.RegisterDateTime;
            // Must follow RegDate because it subtracts the value just stored; the difference is in
            // whatever unit the server timestamp and the registration time share.
            ElapsedDate = ServerTime.Timestamp - RegDate;

            Progress = GetProgress();
            // Zeroed here, but TotalCoinUse later writes userModel.SpentGem to the same key. The
            // entry therefore ends up holding SpentGem while the TtlCoinUse property stays 0.
            TtlCoinUse = 0;
            HasGem = gemItem.Count;
            HasGold = goldItem.Count;
            UserRank = userModel.Rank;
            CastleLevel = cityModel.GetMainCastleLevel ();
            CardRank = userModel.CharacterNum;
            ItemRank = userModel.ItemNum;
            DeckCost = userModel.DeckCostMax;
            Stamina = userModel.GetCurrentStamina (0);
            HasMoney = userModel.Money;
            HasMaterial = userModel.Material;
            HasHonor = userModel.Honor;
            HasCarpenter = cityModel.CarpenterCount ();
            TotalCoinUse = userModel.SpentGem;
            // The event fields are always 0 after construction; only a subclass or a merged
            // dictionary changes them.
            EventId = 0;
            EventOpen = 0;
            EventClose = 0;
            FriendNumber = userModel.FriendNumber;
            ClassID = (int)userModel.Grade;
            // An absent grade master entry logs an empty class name rather than null.
            ClassName = userModel.GradeMasterEntry != null ? userModel.GradeMasterEntry.Name : string.Empty;
        }

        #region Getters
		/// <summary>
		/// Parses the major OS version from SystemInfo.operatingSystem. It runs once per process
		/// through the static initializer of osType.
		/// </summary>
		public static int GetOSType()
		{
			string strOsVersion = SystemInfo.operatingSystem;
			Debug.Log("Android Version Str: "+strOsVersion);
			// Takes the first space-separated word starting with a digit (else the last word), then
			// keeps the text before its first dot, e.g. "Android OS 9.0 / API-28" gives 9.
			string[] strOsVers = strOsVersion.Split (' ');
			strOsVersion = strOsVers.FirstOrDefault (w => w.Length > 0 && char.IsDigit (w [0])) ?? strOsVers [strOsVers.Length - 1];

			strOsVersion = strOsVersion.Split ('.')[0];//切り落とす

            // Any text that does not parse falls back to 7. An empty string does, and so does a
            // string with no digit-led word whose last word is not a number, such as one ending in
            // "Windows".
            int platVersion = 0;
			try{
                platVersion = int.Parse(strOsVersion);
			}catch{
                platVersion = 7;
			}

            return platVersion;                     
		}

		/// <使用中のOSを返す＞		
		public static int GetOSCode()
		{
            // Returns a fixed value written to the os field of every log.
            return 2;
		}

		/// <現状の進捗を返す＞		
		public uint GetProgress()
		{
            // Stays 0 when no war field qualifies, including when there are no entries.
            uint warFieldID = 0;
		
			UserWarFieldData UserWarFieldData = Dao.GetInstance<UserWarFieldData> ();

			var entries = UserWarFieldData.Entries<UserWarFieldDataEntry> ();
			if(entries != null && entries.Count > 0)
			{
				// Keeps war fields whose ID, written in decimal, starts with 1 and that have been
				// cleared at least once.
				var proList = entries.Where ( e =>  
                       e.WarFieldID.ToString().StartsWith("1")&&
                        e.ClearCount >= 1
                ).ToList ();
				if(proList!=null && proList.Count>0)
				{
					// Orders by numeric ID, not text. Cleared IDs 19 and 105 give 105, while an
					// uncleared 130 or a cleared 2001 is never considered.
					UserWarFieldDataEntry entry = proList.OrderByDescending ( e => e.WarFieldID).First ();
					if (entry != null)
					{
						warFieldID = entry.WarFieldID;
					}
				}
			}
			return warFieldID;
		}
		#endregion

		/// <summary>
		/// Does nothing when NeedCheck is false. Otherwise it throws for an empty LogFields, or for
		/// the first entry key found in neither LogFields nor CommonFields.
		/// </summary>
		public void CheckFields()
		{
			if (!NeedCheck) {
				return;
			}

			if (LogFields.Count == 0) {
				throw new Exception ("No Fields Declared!");
			} else {
	            if (logEntry.Count > 0)
	            {
	                foreach (string key in logEntry.Keys)
	                {
	                    if (!LogFields.Contains(key) && !CommonFields.Contains(key))
						{
							throw new Exception ("No field called " + key);

						}
	                }
	            }
			}
		}

        /// <ログ作成の新たな方法>
        protected void InitializeByDict(Dictionary<string, object> logDict)
        {
            // Adds or overwrites each key, so merged values win over the computed common values; a
            // null value is stored as given.
            foreach (string key in logDict.Keys)
            {
                if (LogEntry.ContainsKey(key))//該当するkeyがすでに存在したら、overwrite
                {
                    LogEntry[key] = logDict[key];
                }
                else
                {
                    LogEntry.Add(key,logDict[key]);
                }
            }
        }

        /// <ログ作成の新たな方法>
        protected void InitializeByHash(Hashtable logHash)
        {
            // The foreach casts each key to string, so a Hashtable with a non-string key throws
            // InvalidCastException.
            foreach (string key in logHash.Keys)
            {
                if (LogEntry.ContainsKey(key))//該当するkeyがすでに存在したら、overwrite
                {
                    LogEntry[key] = logHash[key];
                }
                else
                {
                    LogEntry.Add(key,logHash[key]);
                }
            }
        }

        /// <ログ送信>
        public void SendToServer()
        {
			// A failed check throws before Sender is called, so nothing is sent.
			CheckFields ();
            Sender.Send(this);
        }

		/// <キューを介して、ログを送信＞
		public void Send()
		{
			// Validates before queuing, so an invalid log throws at the call site instead of
			// entering the queue.
			CheckFields ();
			HadoopLogManager.Enqueue (this);
		}

        private void successCallback(string data)
        {
        }

        private void errorCallback(SakashoError error)
        {
        }

        /// <summary>
        /// Lists the common fields first, then LogFields, each in list order. A missing or null
        /// value prints as empty, as in "seq_id = 3, ..., image_name = ", and keys outside both
        /// lists are left out.
        /// </summary>
        public override string ToString()
        {
            List<string> keyValueStrs = new List<string>();
            commonFields.ForEach(field => {
                var value = LogEntry.ContainsKey(field) ? LogEntry[field] : null;
                keyValueStrs.Add(string.Format("{0} = {1}", field, value == null ? string.Empty : value.ToString()));
            });

            LogFields.ForEach(field => {
                var value = LogEntry.ContainsKey(field) ? LogEntry[field] : null;
                keyValueStrs.Add(string.Format("{0} = {1}", field, value == null ? string.Empty : value.ToString()));
            });

            string description =  string.Join(", ", keyValueStrs.ToArray());
            
            return description;
        }
        
        /// <summary>
        /// Joins with a bare comma: [3, 1, 2] gives "3,1,2", and an empty list gives an empty
        /// string.
        /// </summary>
        protected string JoinIntList(IList<int> list)
        {
            return string.Join(",", list.Select(x => x.ToString()).ToArray());
        }

        /// <summary>
        /// Uses the same format as JoinIntList, for uint values.
        /// </summary>
        protected string JoinUintList(IList<uint> list)
        {
            return string.Join(",", list.Select(x => x.ToString()).ToArray());
        }
    }

}
