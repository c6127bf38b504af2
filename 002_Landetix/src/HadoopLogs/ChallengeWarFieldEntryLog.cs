/*
 * Builds the entry log written when a challenge war field run starts. Create finds the current
 * challenge session entry and passes it to the base constructor for session and master values. It
 * then records the chain's starting life, the help items from the chain settings and per-character
 * stats. List-valued data is flattened into comma-joined strings. Every setter mirrors its value
 * into LogEntry under a key from LogFields, which extends the shared base keys once and is reused
 * by all instances.
 */
using System;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Library;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// チャレンジ戦場入場ログ
	/// </summary>
	public class ChallengeWarFieldEntryLog : ChallengeWarFieldLogBase
	{
		#region セットされていないキーの初期設定

		private static List<string> logFields = null;

		/// <summary>
		/// String fields start empty so the getters return "" instead of null before any setter
		/// runs; LogEntry only gets a key once the setter is called.
		/// </summary>
		private string useItem = string.Empty;
		private string useMainObjId = string.Empty;
		private string useMainObjRarity = string.Empty;
		private string useMainObjLv = string.Empty;
		private string useMainObjWisdom = string.Empty;
		private string useMainObjLuck = string.Empty;
		private string userStrength = string.Empty;

		#endregion

		#region static 変数 : Dao.PlayerData.UserChallengeWarFieldSessionData からデータ取得する為の条件

		/// <summary>
		/// Picks the session entry marked current; only the first match is used.
		/// </summary>
		private static Predicate<UserChallengeWarFieldSessionDataEntry> PredicateOfCurrentUserChallengeWarFieldSessionDataEntry = (e) => e.Current;

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ChallengeWarFieldEntryLog(UserChallengeWarFieldSessionDataEntry userChallengeWarFieldSessionDataEntry) : base(userChallengeWarFieldSessionDataEntry)
		{
		}

		#region 作成

		public static ChallengeWarFieldEntryLog Create(UserWarFieldChainDataEntry userWarFieldChainDataEntry, Landetix.Dao.PlayerData.UserWarFieldChainSettingDataEntry  settingData, List<CharacterData> characterDataList)
		{
			var userChallengeWarFieldSessionDataEntry = TeldaRel.Transaction.Dao.GetInstance<UserChallengeWarFieldSessionData>().GetFirstMatchedEntry<UserChallengeWarFieldSessionDataEntry>(PredicateOfCurrentUserChallengeWarFieldSessionDataEntry);
			var log = new ChallengeWarFieldEntryLog(userChallengeWarFieldSessionDataEntry);
		
			log.BeginLife = userWarFieldChainDataEntry.InitialTotalLife;

			// Without settings, Create does not write use_item and UseItem stays empty.
			if(settingData != null)
			{
				log.SetUseItems(settingData.HelpItemIDs);	// 使用アイテムは戦場設定の方に保存されている
			}

			// characterDataList must be non-null, since SetCharacters calls ForEach on it
			// directly.
			log.SetCharacters(characterDataList);
			return log;
		}

		#endregion

		/// <summary>
		/// ログID
		/// </summary>
		public override string LogId
		{
			get
			{
				return "050102";
			}
		}

		/// <summary>
		/// サカショのログラベル
		/// </summary>
		public override string SakashoLogLabel
		{
			get
			{
				return "CHALLENGE_WAR_FIELD_ENTRY";
			}
		}

		/// <summary>
		/// Gets the log fields.
		/// </summary>
		/// <value>The log fields.</value>
		public override List<string> LogFields
		{
			get {
				// Built once into a static list: a copy of BaseLogFields followed by this log's
				// keys, so the base list itself is never changed.
				if (logFields == null) {
					logFields = new List<string>(BaseLogFields);
					logFields.AddRange(new List<string>{
						"begin_life",
						"use_gem",
						"use_item",
						"use_material",
						"use_main_obj_id",
						"use_main_obj_rarity",
						"use_main_obj_lv",
						"use_main_obj_wisdom",
						"use_main_obj_luck",
						"user_strength",
					});
				}
				return logFields;
			}
		}

		/// <summary>
		/// Begin life.
		/// </summary>
		/// <value>The begin life.</value>
		public uint BeginLife
		{
			get {
				return this.beginLife;
			}
			set {
				this.beginLife = value;
				this.LogEntry["begin_life"] = this.beginLife;
			}
		}

		/// <summary>
		/// Use gem
		/// </summary>
		public int UseGem
		{
			get {
				return this.useGem;
			}
			set
			{
				this.useGem = value;
				this.LogEntry["use_gem"] = this.useGem;
			}
		}

		/// <summary>
		/// Use item
		/// </summary>
		public string UseItem
		{
			get {
				return this.useItem;
			}
			// The setter is private, so use_item is only filled through SetUseItems.
			private set {
				this.useItem = value;
				this.LogEntry["use_item"] = this.useItem;
			}
		}

		/// <summary>
		/// Item idリストから UseItem をセットする。
		/// </summary>
		public void SetUseItems(List<uint> itemIds)
		{
			// A null or empty list becomes an empty string; otherwise the ids are joined with
			// commas, so ids 3 and 7 give "3,7".
			UseItem = (itemIds != null && itemIds.Count > 0)
					? itemIds.Join(",") : string.Empty;
		}

		/// <summary>
		/// Use material(戦場に入場するのに必要なマテリアルの量)
		/// </summary>
		/// <value>The use material.</value>
		public int UseMaterial
		{
			get {
				return this.useMaterial;
			}
			set
			{
				this.useMaterial = value;
				this.LogEntry["use_material"] = this.useMaterial;
			}
		}

		/// <summary>
		/// Use main object id
		/// </summary>
		public string UseMainObjId
		{
			get {
				return this.useMainObjId;
			}
			private set {
				this.useMainObjId = value;
				this.LogEntry["use_main_obj_id"] = this.useMainObjId;
			}
		}

		public string UseMainObjRarity
		{
			get {
				return this.useMainObjRarity;
			}
			private set {
				this.useMainObjRarity = value;
				this.LogEntry["use_main_obj_rarity"] = this.useMainObjRarity;
			}
		}

		public string UseMainObjLv
		{
			get {
				return this.useMainObjLv;
			}
			private set {
				this.useMainObjLv = value;
				this.LogEntry["use_main_obj_lv"] = this.useMainObjLv;
			}
		}

		public string UseMainObjWisdom
		{
			get {
				return this.useMainObjWisdom;
			}
			private set {
				this.useMainObjWisdom = value;
				this.LogEntry["use_main_obj_wisdom"] = this.useMainObjWisdom;
			}
		}

		public string UseMainObjLuck
		{
			get {
				return this.useMainObjLuck;
			}
			private set {
				this.useMainObjLuck = value;
				this.LogEntry["use_main_obj_luck"] = this.useMainObjLuck;
			}
		}


		/// <summary>
		/// User strength(total life)
		/// </summary>
		public string UserStrength
		{
			get {
				return this.userStrength;
			}
			private set {
				this.userStrength = value;
				this.LogEntry["user_strength"] = this.userStrength;
			}
		}

		public void SetCharacters(List<CharacterData> characterDataList)
		{
			// Collects each stat into its own list in one pass, so position n in every joined
			// string belongs to the same character. Two characters with ids 10 and 12 and levels 5
			// and 8 give use_main_obj_id "10,12" and use_main_obj_lv "5,8".
			List<uint> useMainObjIdList = new List<uint>();
			List<uint> useMainObjRarityList = new List<uint>();
			List<uint> useMainObjLvList = new List<uint>();
			List<uint> useMainObjWisdomList = new List<uint>();
			List<uint> useMainObjLuckList = new List<uint>();
			List<uint> userStrengthList = new List<uint>();

			characterDataList.ForEach(cd =>{
							useMainObjIdList.Add(cd.CharacterID);
							useMainObjRarityList.Add(cd.Rarity);
							useMainObjLvList.Add(cd.Lv);
							useMainObjWisdomList.Add(cd.Wis);
							useMainObjLuckList.Add(cd.Luck);
							userStrengthList.Add(cd.MaxLife);
						});

			// Each joined string goes through a private setter, which is the only place these keys
			// are written.
			UseMainObjId = useMainObjIdList.Join(",");
			UseMainObjRarity = useMainObjRarityList.Join(",");
			UseMainObjLv = useMainObjLvList.Join(",");
			UseMainObjWisdom = useMainObjWisdomList.Join(",");
			UseMainObjLuck = useMainObjLuckList.Join(",");
			// user_strength carries each character's MaxLife, in the same order as the other
			// strings.
			UserStrength = userStrengthList.Join(",");
		}

		#region Character data(ChallengeWarFieldChain dao から取ってくる為に独自に定義)

		/// <summary>
		/// Plain holder that the caller fills for each character; SetCharacters reads all six
		/// properties and nothing else.
		/// </summary>
		public class CharacterData
		{
			public CharacterData()
			{
			}

			public uint CharacterID
			{
			    get;
			    set;
			}
			
			public uint Rarity
			{
			    get;
			    set;
			}
			
			public uint Lv
			{
			    get;
			    set;
			}
			
			public uint Wis
			{
			    get;
			    set;
			}
			
			public uint Luck
			{
			    get;
			    set;
			}
			
			public uint MaxLife
			{
			    get;
			    set;
			}
		}

		#endregion

		#region 未定義のログ項目

		/// <summary>
		/// Create sets beginLife. useGem and useMaterial keep 0 and are not written to LogEntry by
		/// this class unless their public setters are called.
		/// </summary>
		private uint beginLife;
		private int useGem;
		private int useMaterial;

		#endregion
	}
}
