/*
 * Keeps the single persisted user record in memory and exposes it as properties, raising
 * ChangeUserData after most changes so listeners can refresh. The constructor calls Initialize,
 * which loads or creates the record through the Dao, reads the rank master and the stamina
 * recovery interval, and subscribes a full BattlePower recovery to RankUp. Stamina is not ticked
 * by a timer: a stored count plus a timestamp are turned into the current value on each read, and
 * each write re-anchors the timestamp. Honor gains go through AddHonor, which derives the rank
 * from the rank master, grants per-rank gifts and fires RankUp. Selecting a deck also rewrites the
 * single main-unit record and may update the favorite character.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Inventory;
using Landetix.Model.Character;
using Landetix.Model.Character.Trait;
using Landetix.Model.Deck;
using Landetix.Model.DeckUnit;
using Landetix.Model.Item;
using Landetix.Model.Shop;

namespace Landetix.Model
{
	public class UserModel
	{
		/// <summary>
		/// Defaults for a fresh user record, used on first launch by InitializeData and by
		/// ResetData. The CharacterID here is also the value IsEnableSetFavoriteCharacterFromDeck
		/// treats as a favorite that was never chosen.
		/// </summary>
		private static readonly IDictionary initialData =
			new Dictionary<string, object> {
			{ "ID", 1 },
			{ "Name", "ななしのごんべえ" },
			{ "MessageID", 0 },
			{ "Money", 2000 },
			{ "Material", 2000 },
			{ "Rank", 1 },
			{ "Honor", 0 },
			{ "StaminaCurrent", 20 },
			{ "StaminaMax", 20 },
			{ "StaminaUpdatedAt", 0L },
			{ "DeckCostMax", 30 },
			{ "CurrentDeckID", 1 },
			{ "BeforeCurrentDeckID", 1 },
			{ "CharacterNum", 50 },
			{ "ItemNum", 30 },
			{ "FavoriteClanID", 1 },
			{ "CharacterID", 10200022 },
			{ "CharacterExp", 0 },
			{ "CharacterLuck", 1 },
			{ "CharacterCurrentCharacterTypeID", 0 }, // 0 is invalid ID. Shouldn't be confused with MaturedCharacterTypeIDs.
			{ "CharacterMaturedCharacterTypeIDs", new List<object>() },
			{ "CharacterRarity",  2 },
			{ "UserCharacterID", 0 },
			{ "HasSetFavoriteCharacter", 0 },
			{ "HasSetFavoriteCharacterInProfile", 0 },
			{ "HelpedFriend", 0 },
			{ "HelpedNonFriend", 0 },
			{ "LastHelpRewardTime", 0L },
			{ "SortTypeCharacterEnhancementTarget", (byte)2 },
			{ "SortOrderCharacterEnhancementTarget",  (byte)2 },
			{ "SortTypeCharacterEnhancementMaterial",  (byte)2 },
			{ "SortOrderCharacterEnhancementMaterial",  (byte)1 },
			{ "LastLoginBonusTime", 0L },
			{ "LastGradeLoginBonusTime", 0L },
			{ "LatestInformationTime", 0L },
			{ "LatestInformationTimeChecked", 0L },
			{ "FacilityReceivedRewards", string.Empty },
			{ "IsFirstLogin", true },
			{ "RegisterDateTime", 0L },
			{ "SpentGem", 0 },
			{ "HasEvolvedCharacter", false },
			{ "PurchasedCharacterCapacityCount", 0 },
			{ "BattlePowerReferencePointTime", 0L },
			{ "BattlePowerExcessValue", 0.0f },
			{ "FriendNumber", 0u },
			{ "Grade", 0u },
			{ "LastWarFieldID", 0u },
			{ "LimitedWarFieldID", 0u },
			{ "CharacterLimitBreakLevel", 0 }
		};
		public static UserDataEntry InitialUserDataEntry
		{
			// A new UserDataEntry is constructed from the shared defaults on each access.
			get { return new UserDataEntry(initialData); }
		}

		/// <summary>
		/// The one persisted record that every property reads and writes; it is assigned by
		/// InitializeData or ResetData before any property is used.
		/// </summary>
		private UserDataEntry userData;
		private bool isInitialized;
		private RankMaster rankMaster;

		/// <summary>
		/// Both events start with an empty handler, so they can be invoked without a null check
		/// even when nothing has subscribed.
		/// </summary>
		public event System.Action ChangeUserData = () => { };
		public event System.Action RankUp = () => { };

		/// <summary>
		/// Seconds needed to recover one stamina point, read once from the city constant master.
		/// The value -1 marks it as not loaded yet. It is the divisor and modulus in all the
		/// stamina time math below.
		/// </summary>
		private long staminaRecoverInterval = -1;

		public UserModel()
		{
			Initialize();
		}

		public enum RecoverStaminaWithGemStatus
		{
			Success,
			NotNeedToUseGem,
			NotEnoughGem,
		}

		public uint GemNumToRecoverStamina
		{
			get {
				// The cost is the price of the first product of type StaminaRecovery returned by
				// the shop model.
				var shopProduct = ShopModel.GetProducts(ShopProductType.StaminaRecovery);
				var price = shopProduct[0].Price;
				return price;
			}
		}

		/// <summary>
		/// Common setter pattern in this class: store the new value, then raise ChangeUserData only
		/// if it differs from the old one.
		/// </summary>
		public string Name
		{
			get { return userData.Name; }
			set
			{
				System.String old = userData.Name;
				userData.Name = value;
				if (userData.Name != old) ChangeUserData();
			}
		}
		
		public uint MessageID
		{
			get { return userData.MessageID; }
			set
			{
				System.UInt32 old = userData.MessageID;
				userData.MessageID = value;
				if (userData.MessageID != old) ChangeUserData();
			}
		}
		
		public System.Int32 Money
		{
			get { return userData.Money; }
			set 
			{
				System.Int32 old = userData.Money;
				userData.Money = value;
				// Values above the money inventory's MaxCount are clamped, so assigning MaxCount +
				// 10 stores MaxCount. Negative values throw instead.
				var maxCount = (int)InventoryModel.Money().MaxCount;
				if (userData.Money > maxCount)
				{
					userData.Money = maxCount;
				}
				else if (userData.Money < 0)
				{
					throw new System.Exception("Money should be 0 or positive. " + userData.Money + " is negative.");
				}
				if (userData.Money != old) ChangeUserData();
			}
		}
		
		public System.Int32 Material
		{
			get { return userData.Material; }
			set
			{
				System.Int32 old = userData.Material;
				userData.Material = value;
				// Same clamp-or-throw rule as Money, using the material inventory's MaxCount.
				var maxCount = (int)InventoryModel.Material().MaxCount;
				if (userData.Material > maxCount)
				{
					userData.Material = maxCount;
				}
				else if (userData.Material < 0)
				{
					throw new System.Exception("Material should be 0 or positive. " + userData.Material + " is negative.");
				}
				if (userData.Material != old) ChangeUserData();
			}
		}
		
		public int Rank
		{
			get { return userData.Rank; }
		}
		
		public int RankMax
		{
			get { return rankMaster.MaxRank; }
		}
		
		public bool IsRankMax
		{
			get { return Rank >= RankMax; }
		}
		
		public int Honor
		{
			get { return userData.Honor; }
		}
		
		public int StaminaMax
		{
			get { return userData.StaminaMax; }
			set
			{
				// Zero or negative maximums are ignored. If stamina was already full, the
				// timestamp moves to now, so recovery toward a raised maximum starts at this
				// moment and does not count the time spent full.
				if( value > 0 )
				{
					// ★最大スタミナ数が増えた時、以降の回復速度がオカシくなるため。
					if( userData.StaminaCurrent >= userData.StaminaMax ) {
						userData.StaminaUpdatedAt = DateUtil.UnixTime();
					}
					userData.StaminaMax = value;	
					ChangeUserData();
				}
			}
		}
		/// <summary>
		/// Reads return the time-derived value from GetCurrentStamina. Writes store the new count
		/// and move StaminaUpdatedAt so that partial progress toward the next point is kept.
		/// </summary>
		private int StaminaCurrent {
			get { return GetCurrentStamina(); }
			set
			{
				var beforeRecover = GetCurrentStamina();
				userData.StaminaCurrent = value;
				
				long now = DateUtil.UnixTime();
				// Example with interval 300, StaminaUpdatedAt 1000, stored 10, max 20, now 1700:
				// the derived value before the write is 12. Writing 7 sets the timestamp to 1700 -
				// (700 % 300) = 1600, which keeps the 100 seconds already earned, so the next
				// point arrives at 1900.
				if(beforeRecover == StaminaMax) {						/**< 回復してる途中じゃなかったので、回復してない。時間も更新。 */
					userData.StaminaUpdatedAt = now;
				} else {													/**< 回復してたので、回復完了した箇所まで回復間隔単位で時間を経過させる。 */
					userData.StaminaUpdatedAt = now - ( now - userData.StaminaUpdatedAt) % staminaRecoverInterval;
				}
				
				
				ChangeUserData();
			}
		}
		
		/// <summary>
		/// Uses &gt;= because the stored count can exceed the maximum, for example after
		/// RecoverStamina.
		/// </summary>
		public bool IsStaminaMax
		{
			get { return StaminaCurrent >= StaminaMax; }
		}
		
		public int DeckCostMax
		{
			get { return userData.DeckCostMax; }
			set
			{
				// Zero or negative values are ignored, and no event is raised for them.
				if( value > 0 )
				{
					userData.DeckCostMax = value;
					ChangeUserData();
				}
			}
		}
		
		public int CharacterNum
		{
			get { return userData.CharacterNum; }
			set
			{
				// Like DeckCostMax, values of zero or below are ignored.
				if( value > 0 )
				{
					userData.CharacterNum = value;
					ChangeUserData();
				}
			}
		}
		
		public int ItemNum
		{
			get { return userData.ItemNum; }
			set
			{
				// Like DeckCostMax, values of zero or below are ignored.
				if( value > 0 )
				{
					userData.ItemNum = value;
					ChangeUserData();
				}
			}
		}
		
		

		/// <summary>
		/// クエスト出撃時のダミーカード処理として、IDを0にしてはならない
		/// </summary>
		/// <value>The current deck I.</value>
		public byte CurrentDeckID
		{
			// A stored 0 is read as deck 1, so callers never see deck 0.
			get {
				byte id = userData.CurrentDeckID;
				if( id == 0 ) {
					id = 1;
				}
				return id;
			}
			set { userData.CurrentDeckID = value; }
		}


		public byte BeforeCurrentDeckID
		{
			// Uses the same 0-to-1 mapping as CurrentDeckID.
			get {
				byte id = userData.BeforeCurrentDeckID;
				if( id == 0 ) {
					id = 1;
				}
				return id;
			}
			set { userData.BeforeCurrentDeckID = value; }
		}
		
		public System.UInt32 FavoriteClanID
		{
			get { return userData.FavoriteClanID; }
			set
			{
				System.UInt32 old = userData.FavoriteClanID;
				userData.FavoriteClanID = value;
				if (userData.FavoriteClanID != old) ChangeUserData();
			}
		}
		
		public System.UInt32 CharacterID
		{
			get { return userData.CharacterID; }
			set
			{
				System.UInt32 old = userData.CharacterID;
				userData.CharacterID = value;
				if (userData.CharacterID != old) ChangeUserData();
			}
		}
		
		public System.UInt32 CharacterExp
		{
			get { return userData.CharacterExp; }
			set
			{
				System.UInt32 old = userData.CharacterExp;
				userData.CharacterExp = value;
				if (userData.CharacterExp != old) ChangeUserData();
			}
		}
		
		public System.UInt32 CharacterLuck
		{
			get { return userData.CharacterLuck; }
			set
			{
				System.UInt32 old = userData.CharacterLuck;
				userData.CharacterLuck = value;
				if (userData.CharacterLuck != old) ChangeUserData();
			}
		}
		
		public System.UInt32 CharacterCurrentCharacterTypeID
		{
			get { return userData.CharacterCurrentCharacterTypeID; }
			set
			{
				System.UInt32 old = userData.CharacterCurrentCharacterTypeID;
				userData.CharacterCurrentCharacterTypeID = value;
				if (userData.CharacterCurrentCharacterTypeID != old) ChangeUserData();
			}
		}

		public IList<uint> CharacterMaturedCharacterTypeIDs
		{
			// Unlike the other setters, this one raises ChangeUserData on every assignment,
			// without comparing against the old value.
			get { return userData.CharacterMaturedCharacterTypeIDs; }
			set
			{
				userData.CharacterMaturedCharacterTypeIDs = value;
				ChangeUserData();
			}
		}


		public IDictionary<uint, uint> InheritedTraits
		{
			get { return userData.InheritedTraits; }
			set
			{
				var old = userData.InheritedTraits;
				userData.InheritedTraits = value;
				// Compares references, so assigning the same dictionary instance again after
				// changing its contents raises no event.
				if (userData.InheritedTraits != old) ChangeUserData();
			}
		}

		
		public System.UInt32 CharacterRarity
		{
			get { return userData.CharacterRarity; }
			set
			{
				System.UInt32 old = userData.CharacterRarity;
				userData.CharacterRarity = value;
				if (userData.CharacterRarity != old) ChangeUserData();
			}
		}
		
		public System.UInt32 UserCharacterID
		{
			get { return userData.UserCharacterID; }
			set
			{
				// This setter does not raise ChangeUserData.
				userData.UserCharacterID = value;
			}
		}
		
		public System.Boolean HasSetFavoriteCharacter
		{
			// Stored as a uint flag of 0 or 1; any nonzero value reads as true.
			get { return (userData.HasSetFavoriteCharacter != 0); }
			set
			{
				userData.HasSetFavoriteCharacter = value ? (uint)1 : (uint)0;
			}
		}
		
		public System.Boolean HasSetFavoriteCharacterInProfile
		{
			get { return (userData.HasSetFavoriteCharacterInProfile != 0); }
			set
			{
				userData.HasSetFavoriteCharacterInProfile = value ? (uint)1 : (uint)0;
			}
		}
		
		public System.UInt32 CharacterLimitBreakLevel
		{
			get { return userData.CharacterLimitBreakLevel; }
			set
			{
				System.UInt32 old = userData.CharacterLimitBreakLevel;
				userData.CharacterLimitBreakLevel = value;
				if (userData.CharacterLimitBreakLevel != old) ChangeUserData();
			}
		}
		
		
		public System.UInt32 HelpedFriend
		{
			get { return userData.HelpedFriend; }
			set
			{
				// HelpedFriend, HelpedNonFriend, IsFirstLogin, RegisterDateTime, SpentGem and the
				// other plain setters below do not raise ChangeUserData.
				userData.HelpedFriend = value;
			}
		}
		
		public System.UInt32 HelpedNonFriend
		{
			get { return userData.HelpedNonFriend; }
			set
			{
				userData.HelpedNonFriend = value;
			}
		}
		
		public System.Int64 LastHelpRewardTime
		{
			get { return userData.LastHelpRewardTime; }
			set
			{
				System.Int64 old = userData.LastHelpRewardTime;
				userData.LastHelpRewardTime = value;
				if (userData.LastHelpRewardTime != old) ChangeUserData();
			}
		}
		
		public System.Byte SortTypeCharacterEnhancementTarget
		{
			get { return userData.SortTypeCharacterEnhancementTarget; }
			set
			{
				System.Byte old = userData.SortTypeCharacterEnhancementTarget;
				userData.SortTypeCharacterEnhancementTarget = value;
				if (userData.SortTypeCharacterEnhancementTarget != old) ChangeUserData();
			}
		}
		
		public System.Byte SortOrderCharacterEnhancementTarget
		{
			get { return userData.SortOrderCharacterEnhancementTarget; }
			set
			{
				System.Byte old = userData.SortOrderCharacterEnhancementTarget;
				userData.SortOrderCharacterEnhancementTarget = value;
				if (userData.SortOrderCharacterEnhancementTarget != old) ChangeUserData();
			}
		}
		
		public System.Byte SortTypeCharacterEnhancementMaterial
		{
			get { return userData.SortTypeCharacterEnhancementMaterial; }
			set
			{
				System.Byte old = userData.SortTypeCharacterEnhancementMaterial;
				userData.SortTypeCharacterEnhancementMaterial = value;
				if (userData.SortTypeCharacterEnhancementMaterial != old) ChangeUserData();
			}
		}
		
		public System.Byte SortOrderCharacterEnhancementMaterial
		{
			get { return userData.SortOrderCharacterEnhancementMaterial; }
			set
			{
				System.Byte old = userData.SortOrderCharacterEnhancementMaterial;
				userData.SortOrderCharacterEnhancementMaterial = value;
				if (userData.SortOrderCharacterEnhancementMaterial != old) ChangeUserData();
			}
		}
		
		public System.Int64 LastLoginBonusTime
		{
			get { return userData.LastLoginBonusTime; }
			set
			{
				System.Int64 old = userData.LastLoginBonusTime;
				userData.LastLoginBonusTime = value;
				if (userData.LastLoginBonusTime != old) ChangeUserData();
			}
		}
		
		public System.Int64 LastGradeLoginBonusTime
		{
			get { return userData.LastGradeLoginBonusTime; }
			set
			{
				System.Int64 old = userData.LastGradeLoginBonusTime;
				userData.LastGradeLoginBonusTime = value;
				if (userData.LastGradeLoginBonusTime != old) ChangeUserData();
			}
		}
		
		public System.Int64 LatestInformationTime
		{
			get { return userData.LatestInformationTime; }
			set
			{
				System.Int64 old = userData.LatestInformationTime;
				userData.LatestInformationTime = value;
				if (userData.LatestInformationTime != old) ChangeUserData();
			}
		}
		
		public System.Int64 LatestInformationTimeChecked
		{
			get { return userData.LatestInformationTimeChecked; }
			set
			{
				System.Int64 old = userData.LatestInformationTimeChecked;
				userData.LatestInformationTimeChecked = value;
				if (userData.LatestInformationTimeChecked != old) ChangeUserData();
			}
		}
		
		public System.Boolean IsFirstLogin
		{
			get { return userData.IsFirstLogin; }
			set
			{
				userData.IsFirstLogin = value;
			}
		}

		public System.Int64 RegisterDateTime
		{
			get { return userData.RegisterDateTime; }
			set
			{
				userData.RegisterDateTime = value;
			}
		}
		
		public System.Int32 SpentGem
		{
			get { return userData.SpentGem; }
			set 
			{
				userData.SpentGem = value;
			}
		} 

		public bool HasEvolvedCharacter
		{
			get { return userData.HasEvolvedCharacter; }
			set
			{
				userData.HasEvolvedCharacter = value;
			}
		}
		
		public System.UInt32 PurchasedCharacterCapacityCount
		{
			get { return userData.PurchasedCharacterCapacityCount; }
			set { userData.PurchasedCharacterCapacityCount = value; }
		}

		private BattlePower battlePower;
		public BattlePower BattlePower
		{
			get
			{
				// Created lazily on first access from the current userData record and reused
				// afterwards.
				if (battlePower == null) battlePower = new BattlePower(userData);
				return battlePower;
			}
		}

		// パーティは100000を超えられないため、uint をつかっている
		public uint FriendNumber
		{
			get { return userData.FriendNumber; }
			set { userData.FriendNumber = value; }
		}

		/// <summary>
		/// 最後に戦闘を行った戦場
		/// </summary>
		public uint LastWarFieldID
		{
			get { return userData.LastWarFieldID; }
			set { 	userData.LastWarFieldID = value; }
		}
		
		/// <summary>
		/// 現在興味ある戦場
		/// </summary>
		public uint LimitedWarFieldID
		{
			get { return userData.LimitedWarFieldID; }
			set { userData.LimitedWarFieldID = value; }
		}
		
		/// <summary>
		/// Facility reward levels are kept as one JSON object string that maps facility ID text to
		/// level text, for example {"3":"2"}. Returns 0 when the string is null or empty or when
		/// the ID is absent.
		/// </summary>
		public int GetReceivedFacilityRewardLevel(int facilityID)
		{
			int result = 0;
			
			string llfctReceived = userData.FacilityReceivedRewards;
			if (llfctReceived != null && llfctReceived != string.Empty)
			{
				IDictionary llfctReceivedMap = (IDictionary)MiniJSON.Json.Deserialize(llfctReceived);
				string ID = facilityID.ToString();
				if (llfctReceivedMap.Contains(ID))
				{
					// Converting through ToString before int.Parse accepts the value whether the
					// deserialized map holds it as a string or as a number.
					result = int.Parse(llfctReceivedMap[ID].ToString());
				}
			}
			
			return result;
		}

		/// <summary>
		/// Rewrites the whole JSON string: deserialize it (or start an empty map), insert or
		/// overwrite this facility's entry with the level as text, then serialize it back. No
		/// ChangeUserData is raised.
		/// </summary>
		public void SetReceivedFacilityRewardLevel(int facilityID, int facilityLevel)
		{
			IDictionary llfctReceivedMap;
			
			string llfctReceived = userData.FacilityReceivedRewards;
			if (llfctReceived != null && llfctReceived != string.Empty)
			{
				llfctReceivedMap = (IDictionary)MiniJSON.Json.Deserialize(llfctReceived);
			}
			else
			{
				llfctReceivedMap = new Dictionary<string, string>();
			}
			string ID = facilityID.ToString();
			string value = facilityLevel.ToString();
			
			if (llfctReceivedMap.Contains(ID))
			{
				llfctReceivedMap[ID] = value;
			}
			else
			{
				llfctReceivedMap.Add(ID, value);
			}
			
			userData.FacilityReceivedRewards = MiniJSON.Json.Serialize(llfctReceivedMap);
		}
		
		public void ResetReceivedFacilityRewards()
		{
			// After this, every GetReceivedFacilityRewardLevel call returns 0.
			userData.FacilityReceivedRewards = string.Empty;
		}

		public void Initialize()
		{
			// Only the first call does work; the constructor already makes that call. Because of
			// this early return, the RankUp handler below is added once per instance.
			if (isInitialized) return;
			InitializeData();
			rankMaster = TeldaRel.Transaction.Dao.GetInstance<RankMaster>();
			// The record is loaded before the interval is read, and the interval must be loaded
			// before any stamina read, since it is used as a divisor.
			if (staminaRecoverInterval == -1)
			{
				CityConstMaster cityconst = TeldaRel.Transaction.Dao.GetInstance<CityConstMaster>();
				string value = cityconst.FindFromKey("stamina_recover_interval");
				staminaRecoverInterval = long.Parse(value);
			}
			isInitialized = true;
			ChangeUserData();
			RankUp += delegate
			{
				BattlePower.RecoverFully();
			};
		}

		/// <summary>
		/// Rank is recomputed by SetHonor. On a rank up, stamina is refilled once, the gift of
		/// every rank passed is granted, and RankUp fires once; going from rank 3 to 5 grants the
		/// gifts for ranks 4 and 5.
		/// </summary>
		public void AddHonor(int value)
		{
			int oldRank = Rank;
			SetHonor(userData.Honor + value);
			// ランクアップ確認
			if (Rank > oldRank)
			{
				// スタミナ全回復
				if (StaminaCurrent < StaminaMax) StaminaCurrent = StaminaMax;
				// ランク報酬付与
				GiftBundleListModelBuilder builder = new GiftBundleListModelBuilder();
				for (int r = oldRank + 1; r <= Rank; r++)
				{
					uint rewardGiftID = rankMaster.FindFromRank(r).RewardGiftID;
					// A rank with RewardGiftID 0 has no gift and is skipped.
					if (rewardGiftID > 0)
					{
						GiftBundleListModel rankReward = builder.BuildByGiftID(rewardGiftID);
						rankReward.Give();
					}
				}
				RankUp();
			}
		}

		/// <summary>
		/// Rank is derived from the honor total through the rank master. The method returns early
		/// when honor is unchanged.
		/// </summary>
		private void SetHonor(int value)
		{
			bool changed = userData.Honor != value;
			if (!changed) return;
			RankMasterEntry next = rankMaster.FindFromHonor(value);
			// Honor outside every rank's range returns null here and leaves both honor and rank
			// unchanged.
			if (next == null) {
				// 範囲外
				return;
			}
			// At or beyond the top rank, honor is capped at the top rank's RequiredHonor, so
			// further gains are discarded.
			if (next.Rank >= RankMax)
			{
				// 最大ランクに達した場合は最大ランクの値に合わせる
				RankMasterEntry maxRank = rankMaster.FindFromRank(RankMax);
				userData.Rank = maxRank.Rank;
				userData.Honor = maxRank.RequiredHonor;
			}
			else
			{
				userData.Rank = next.Rank;
				userData.Honor = value;
			}
			if (changed) ChangeUserData();
		}

		/// <summary>
		/// Progress toward the next rank in the range 0 to 1; with current RequiredHonor 100, next
		/// 250 and Honor 160 it gives 60 / 150 = 0.4.
		/// </summary>
		public float GetHonorRate()
		{
			RankMasterEntry current = rankMaster.FindFromRank(Rank);
			RankMasterEntry next = rankMaster.FindFromRank(Rank + 1);
			// Returns 0 at the top rank, when the next rank is not unlocked, or when the current
			// rank has no entry.
			if (next == null || !next.IsUnlock || current == null)
			{
				return 0f;
			}
			return (float)(Honor - current.RequiredHonor) / (float)(next.RequiredHonor - current.RequiredHonor);
		}

		/// <summary>
		/// 現在のスタミナを取得する。ダイレクトに参照値へ代入しないのは、現在値では回復量に誤差が
		/// 生じるため。端数はあとから取得した時間に加算しないよう。
		/// </summary>
		/// <returns>The current stamina.</returns>
		public int GetCurrentStamina(long now = 0)
		{
			if (now == 0) now = DateUtil.UnixTime();

			// A stored value at or above the maximum is returned as is, and elapsed time is
			// ignored.
			if (userData.StaminaCurrent >= userData.StaminaMax)
			{
				// いまの回復量が最大値以上の場合はその値がそのまま取得される
				return userData.StaminaCurrent;
			}
			
			int result = userData.StaminaCurrent + (int)((now - userData.StaminaUpdatedAt) / staminaRecoverInterval);
			if (result > userData.StaminaMax)
			{
				// 最大値を超えたら最大値を表示する
				result = userData.StaminaMax;
			}
			return result;
		}

		public bool ReduceStamina(uint reduceStamina)
		{
			// The check is against the time-derived value. The int-to-uint comparison promotes
			// both sides to long, so no wraparound occurs. With 12 derived and 5 requested, the
			// setter writes 7 and re-anchors the timestamp.
			if (StaminaCurrent < reduceStamina)
			{
				return false;
			}
			StaminaCurrent -= (int)reduceStamina;
			ChangeUserData();
			return true;
		}
		
		/// <summary>
		/// Returns NotNeedToUseGem when stamina is exactly full, NotEnoughGem when the price
		/// exceeds the gem count, and otherwise refills stamina to the maximum.
		/// </summary>
		public RecoverStaminaWithGemStatus RecoverStaminaWithGem()
		{
			InventoryItemGem gemInventory = InventoryModel.Gem();
			if (StaminaCurrent == StaminaMax)
			{
				return RecoverStaminaWithGemStatus.NotNeedToUseGem;	/**< 回復量が満タンの場合は回復出来ないばかりか、
																			ジェムが消費されてしまうため */
			}
			if (GemNumToRecoverStamina > gemInventory.Count)
			{
				return RecoverStaminaWithGemStatus.NotEnoughGem;	/**< ジェムがない場合はスタミナを回復しない */
			}
			StaminaCurrent = StaminaMax;
			ChangeUserData();
			return RecoverStaminaWithGemStatus.Success;
		}

		/// <summary>
		/// Adds only while below the maximum, but the sum is not capped: with 18 of 20, adding 5
		/// stores 23, which GetCurrentStamina then returns unchanged. ChangeUserData fires even
		/// when nothing was added.
		/// </summary>
		public void RecoverStamina(int count)
		{
			if (StaminaCurrent < StaminaMax)
			{
				StaminaCurrent += count;
			}
			ChangeUserData();
		}

		/// <summary>
		/// 最大回復量、および次の回復時刻を取得する
		/// </summary>
		/// <returns>回復予定のUnixタイム</returns>
		public long GetStaminaRecoverTime(long now = 0)
		{
			// Returns -1 when full. Otherwise, with now 1700, updated 1000 and interval 300, the
			// next point arrives at 1700 + 300 - 100 = 1900.
			if (now == 0) now = DateUtil.UnixTime();
			if (GetCurrentStamina(now) >= StaminaMax)
				return -1;

			return now + staminaRecoverInterval - (now - userData.StaminaUpdatedAt) % staminaRecoverInterval;
		}

		/// <summary>
		/// 最大まで回復する時刻(UnixTime)を取得する
		/// </summary>
		/// <returns>回復予定のUnixタイム</returns>
		public long GetStaminaFullRecoverTime(long now = 0)
		{
			// Example: max 20, derived 12, now 1700, updated 1000, interval 300 gives 8 missing
			// points and 1700 + 2400 - 100 = 4000. Returns -1 when nothing is missing.
			if (now == 0) now = DateUtil.UnixTime();
			int recovery = StaminaMax - GetCurrentStamina(now);
			if (recovery > 0)
				return now + staminaRecoverInterval * recovery - (now - userData.StaminaUpdatedAt) % staminaRecoverInterval;
			else
				return -1;
		}

		/// <summary>
		/// A unit ID of 255 means "pick automatically". An unknown deck ID only logs a warning and
		/// leaves all state unchanged.
		/// </summary>
		public void SetCurrentDeckInfo(byte currentDeckID, byte currentUnitID = 255)
		{
			Dictionary<byte, UserDeckModel> deckModels = (new UserDeckModelBuilder()).BuildAll();
			if (!deckModels.ContainsKey(currentDeckID))
			{
				Debug.LogWarning("Failed to set current deck id. " +
				                 "there's no deck information for ID:" + currentDeckID);
				return;
			}

			IDeckUnit<IOrganizedUserCharacter, IUserCharacter> unit = null;
			UserDeckModel deckModel = deckModels[currentDeckID];
			if (currentUnitID == 255)
			{
				var units = new List<UserDeckUnitModel>(deckModel.DeckUnits);
				// Sorting a copy by UnitID makes the chosen unit the lowest-numbered one that has
				// characters and a leader. If none qualifies, unit stays null.
				units.Sort((a, b)=>{ return a.UnitID < b.UnitID ? -1 : 1; });

				foreach(var u in units)
				{
					if (u != null && u.Characters.Count > 0 && u.GetLeaderCharacter() != null)
					{
						unit = u;
						break;
					}
				}
			}
			else
			{
				unit = deckModel.GetDeckUnit(currentUnitID);
			}
			SetCurrentDeckInfo(currentDeckID, unit);
		}
		/// <summary>
		/// Sets CurrentDeckID first, then possibly the favorite character, then upserts the single
		/// UserMainUnitDataEntry. More than one entry throws, and no entry creates one. A null or
		/// empty unit stores strength 0 and an empty character map.
		/// </summary>
		public void SetCurrentDeckInfo<T, U>(byte currentDeckID, IDeckUnit<T, U> unit)
			where T : class, ILeveledCharacter, IOrganizedInDeck
			where U : class, ILeveledCharacter
		{
			CurrentDeckID = currentDeckID;
			if (IsEnableSetFavoriteCharacterFromDeck() && unit != null)
			{
				var character = unit.GetLeaderCharacter();
				if (character != null) SetFavoriteCharacter(character);
			}

			UserMainUnitData mainUnitData = TeldaRel.Transaction.Dao.GetInstance<UserMainUnitData>();
			List<UserMainUnitDataEntry> mainUnitDataEntries = mainUnitData.Entries<UserMainUnitDataEntry>();
			if (1 < mainUnitDataEntries.Count) {
				throw new System.Exception("More than one UserMainUnitDataEntry Found!");
			}

			UserMainUnitDataEntry entry = null;
			if (mainUnitDataEntries.Count == 0)
			{
				entry = new UserMainUnitDataEntry();
				mainUnitData.InsertEntry(entry);
			}
			else
			{
				entry = mainUnitDataEntries[0];
			}
			
			if (unit != null && unit.Characters.Count > 0)
			{
				uint mainUnitStrength = 0;
				var mainUnitCharacters = new Dictionary<byte, MinimalCharacterData>();
				foreach (var slotId in unit.SlotIds)
				{
					var card = unit.GetCharacter(slotId);
					if (card != null)
					{
						// Strength is the sum of Life, Attack, Defense and Wisdom over every
						// occupied slot; two cards totalling 400 and 350 give 750. Characters are
						// keyed by slot ID, so each slot appears at most once.
						mainUnitStrength += card.Life + card.Attack + card.Defense + card.Wisdom;
						mainUnitCharacters.Add(slotId, new MinimalCharacterData(
							card.CharacterID,
							card.CharacterExp,
							card.Luck,
							card.CharacterLimitBreakLevel,
							card.CurrentCharacterTypeID,
							card.MaturedCharacterTypeIDs,
							card.GetInheritedTraits()
						));
					}
				}
				
				entry.MainUnitStrength = mainUnitStrength;
				entry.Characters = mainUnitCharacters;
				Debug.Log("------------- main unit is changed. deckID:" + currentDeckID + ", unitID:" + unit.UnitID + ", str:" + entry.MainUnitStrength + ", count:" + entry.Characters.Count);
			}
			else
			{
				entry.MainUnitStrength = 0;
				entry.Characters = new Dictionary<byte, MinimalCharacterData>();
			}
		}

		/// <summary>
		/// A favorite chosen in the profile always blocks deck-driven updates. Otherwise updates
		/// are allowed if the favorite was set before, or if CharacterID is 0 or still the
		/// initialData default.
		/// </summary>
		private bool IsEnableSetFavoriteCharacterFromDeck()
		{
			if (HasSetFavoriteCharacterInProfile) return false;
			if (HasSetFavoriteCharacter) return true;
			if (CharacterID == 0u) return true;
			if (CharacterID == 10200022u) return true;
			return false;
			
		}

		/// <summary>
		/// Copies each field through its property, so ChangeUserData can fire several times. Traits
		/// are set last and are validated, so an invalid trait map throws after the other fields
		/// have already changed.
		/// </summary>
		public void SetFavoriteCharacter(ILeveledCharacter userCharacterModel)
		{
			CharacterID = userCharacterModel.CharacterID;
			CharacterExp = userCharacterModel.CharacterExp;
			CharacterLuck = userCharacterModel.Luck;
			CharacterCurrentCharacterTypeID = userCharacterModel.CurrentCharacterTypeID;
			CharacterMaturedCharacterTypeIDs = userCharacterModel.MaturedCharacterTypeIDs;
			CharacterRarity = userCharacterModel.Rarity;
			UserCharacterID = userCharacterModel.InstanceID;
			CharacterLimitBreakLevel = userCharacterModel.CharacterLimitBreakLevel;
			HasSetFavoriteCharacter = true;
			SetInheritedTraits(userCharacterModel.GetInheritedTraits());
		}

		public void SetInheritedTraits(IDictionary<uint, uint> inheritedTraits)
		{
			// When the traits fail validation, an ArgumentException is thrown that lists the pairs
			// as {key=value, ...}, or empty text for null; nothing is stored in that case.
			var validator = new InheritedTraitsValidator();
			if (!validator.Validate(inheritedTraits))
			{
				string dictionaryInString = string.Empty;
				if (inheritedTraits != null)
				{
					var stringList = new List<string>();
					foreach (var pair in inheritedTraits)
					{
						stringList.Add(string.Format("{0}={1}", pair.Key, pair.Value));
					}
					dictionaryInString = "{" + string.Join(", ", stringList.ToArray()) + "}";
				}
				throw new System.ArgumentException(string.Format("Tried to set invalid inherited traits into UserModel! InheritedTraits:{0}",
				                                                 dictionaryInString));
			}
			InheritedTraits = inheritedTraits;
		}

		/// <summary>
		/// 友達の出席可能数取得
		/// </summary>
		/// <value>友達の出席可能数</value>
		public int CurrentFriendsLimit
		{
			get {
				RankMasterEntry currentRankEntry = rankMaster.FindFromRank(Rank);
				// Throws, rather than falling back to a default, when the rank master has no entry
				// for the current rank.
				if (currentRankEntry == null)
				{
					throw new System.Exception("Could not find RankMasterEntry! Rank: " + Rank);
				}
				return currentRankEntry.FriendsLimit;
			}
		}

		public void AddSpentGem(int value)
		{
			// Goes through the SpentGem setter, which raises no event.
			SpentGem += value;
		}

		public uint Grade
		{
			get { return userData.Grade; }
			set
			{
				// Only values that match a GradeMaster entry ID are stored; any other value is
				// silently ignored.
				GradeMasterEntry entry = InternalGetGradeMasterEntry(value);
				if (entry != null)
				{
					userData.Grade = entry.ID;
				}
			}
		}

		public GradeMasterEntry GradeMasterEntry
		{
			get { return InternalGetGradeMasterEntry(Grade); }
		}

		/// <summary>
		/// Queries the grade master on every call and returns null when no entry matches;
		/// GradeMasterEntry passes that null on.
		/// </summary>
		private GradeMasterEntry InternalGetGradeMasterEntry(uint grade)
		{
			GradeMaster gradeMaster = TeldaRel.Transaction.Dao.GetInstance<GradeMaster>();
			GradeMasterEntry gme = gradeMaster.GetFirstMatchedEntry<GradeMasterEntry>((n) => { return n.ID == grade; });
			return gme;
		}

		public void SetupDebugMenu()
		{
		}

		/// <summary>
		/// Restores the defaults but keeps the existing RegisterDateTime and marks the user as not
		/// on first login. With no record at all, it inserts fresh defaults as InitializeData does.
		/// No ChangeUserData is raised.
		/// </summary>
		public void ResetData()
		{
			UserData userData = TeldaRel.Transaction.Dao.GetInstance<UserData>();
			List<UserDataEntry> modelEntries = userData.Entries<UserDataEntry>();
			// The store must hold at most one user record; more than one throws.
			if (1 < modelEntries.Count)
			{
				throw new System.Exception("More than 2 entries found for UserDataEntry! Data is broken.");
			}

			long currentTime = ServerTime.Timestamp;
			if (modelEntries.Count == 0)
			{
				this.userData = InitialUserDataEntry;
				userData.InsertEntry(this.userData);
			}
			else
			{
				currentTime = this.userData.RegisterDateTime;
				UserDataEntry initialUserData = InitialUserDataEntry;
				this.userData.ReplaceAllDataWithAnotherEntry(initialUserData);
				this.userData.IsFirstLogin = false;
				this.userData.RegisterDateTime = currentTime;
			}
		}

		/// <summary>
		/// Loads the single stored record, or inserts the defaults when none exists. It must run
		/// before any property touches userData, which Initialize ensures.
		/// </summary>
		private void InitializeData()
		{
			UserData userData = TeldaRel.Transaction.Dao.GetInstance<UserData>();
			List<UserDataEntry> modelEntries = userData.Entries<UserDataEntry>();
			if (1 < modelEntries.Count)
			{
				throw new System.Exception("More than 2 entries found for UserDataEntry! Data is broken.");
			}

			if (modelEntries.Count == 0)
			{
				this.userData = InitialUserDataEntry;
				userData.InsertEntry(this.userData);
			}
			else
			{
				this.userData = modelEntries[0];
			}
		}
		
	}
}
