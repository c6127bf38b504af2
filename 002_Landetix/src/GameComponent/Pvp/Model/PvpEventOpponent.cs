/*
 * Holds one opponent in a PvP event list: its position, user ID, rank, ratings, the point and
 * money reward for beating it, and which unit slots and skill slots are shown to the player. It is
 * filled either from listing values or from save data. With listing values, rewards come from the
 * rating-reward master and the shown slots are picked at random. With save data written by
 * ToSaveData, a resumed session keeps the same rewards and slot choices. The unit is looked up
 * lazily among this object's children and drives slot selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.Pvp.Model
{

	//==========================================================================
	//! 対戦イベントでのユーザーが所有する対戦相手データクラス
	public class PvpEventOpponent : GameBehaviour, IPvpOpponent
	{
		private int eventID;

		private int rank;
		private int availablePoint;
		private int availableMoney;
		
		/// <summary>
		/// Slot IDs of characters revealed to the player; picked at random by the listing
		/// Initialize and restored as saved by the other.
		/// </summary>
		private List<byte> disclosedSlots;
		private List<byte> skillGaugeMaxSlots;

		/// <summary>
		/// How many characters get their skill shown; with 1, SelectSkillGaugeMaxSlots picks at
		/// most one slot.
		/// </summary>
		private int skillGaugeMaxSlotsNum = 1;
		/// <summary>
		/// Sub-character slots run from this ID up to 5; SelectDisclosedSlots hides exactly one of
		/// them.
		/// </summary>
		private int firstSubCharacterSlotID = 2;
		private IPvpUnit unit;
// --------------------------------------------------------------------------------
		/*! インデックス
		*/
		public int Index { get; private set; }
// --------------------------------------------------------------------------------
		/*! ユーザーのID
		*/
		public uint UserID { get; private set; }
// --------------------------------------------------------------------------------
		/*! バトルの順位
		*/
		public int Rank
		{
			get { return this.rank; }
		}
// --------------------------------------------------------------------------------
		/*! 獲得ポイント
		*/
		public int AvailablePoint
		{
			get { return this.availablePoint; }
		}
// --------------------------------------------------------------------------------
		/*! 現金報酬
		*/
		public int AvailableMoney
		{
			get { return this.availableMoney; }
		}
// ------------------------------------------------------------------
		/*! 連続勝利ボーナスによる追加金報酬
		*/
		public int ConsecutiveWinCountBonusMoney { get; private set; }
// --------------------------------------------------------------------------------
		/*! 対戦相手のPvP内部ランキング
		*/
		public int InternalRating { get; private set; }
// --------------------------------------------------------------------------------
		/*! 対戦相手のランキングレート
		*/
		public int Rating { get; private set; }
// --------------------------------------------------------------------------------
		/*! 対戦相手情報一覧取得時の自分のPvP内部ランキング
		*/
		public int OwnerInternalRatingAtListing { get; private set; }
// --------------------------------------------------------------------------------
		/*! 対戦相手情報一覧取得時の自分のランキングレート
		*/
		public int OwnerRatingAtListing { get; private set; }
// --------------------------------------------------------------------------------
		/*! 開示されているスロット
		*/
		public List<byte> DisclosedSlots
		{
			get { return this.disclosedSlots; }
		}
// --------------------------------------------------------------------------------
		/*! 開示スキルの枠一覧
		*/
		public List<byte> SkillGaugeMaxSlots
		{
			get { return this.skillGaugeMaxSlots; }
		}
// --------------------------------------------------------------------------------
		/*! ユーザーの部隊
		*/
		public IPvpUnit Unit
		{
			// Cached after the first successful lookup; GetComponentInChildren also checks this
			// object itself. If nothing is found, the cache stays null and each later read
			// searches again.
			get
			{
				if(this.unit != null)
				{
					return this.unit;
				}
				Component unitComponent =
					this.gameObject.GetComponentInChildren(typeof(IPvpUnit));
				this.unit = unitComponent as IPvpUnit;
				return this.unit;
			}
		}
// --------------------------------------------------------------------------------
		/*! 初期化
		@param[in] eventID            イベントID
		@param[in] index              一覧上の順番
		@param[in] userID             ユーザーのID
		@param[in] rank               バトルの順位
		@param[in] pvpInternalRating  PvP内部ランキング
		@param[in] pvpRating          ランキングレート
		@param[in] pvpRatingGrade     ランキンググレード
		@param[in] ownerInternalRatingAtListing 対戦相手情報一覧取得時の自分のPvP内部ランキング
		@param[in] ownerRatingAtListing         対戦相手情報一覧取得時の自分のランキングレート
		@param[in] userStatus         ユーザーステータス
		*/
		public void Initialize(
			int eventID,
			int index,
			uint userID,
			int rank,
			int pvpInternalRating,
			int pvpRating,
			string pvpRatingGrade,
			int ownerInternalRatingAtListing,
			int ownerRatingAtListing,
			IPvpUserStatus userStatus)
		{
			this.Index = index;
			this.UserID = userID;

			this.eventID = eventID;
			this.rank = rank;
			// Point and money stay 0 unless a rating grade is given and a mapping row matches it.
			this.availablePoint = 0;
			this.availableMoney = 0;
			this.ConsecutiveWinCountBonusMoney = 0;
			this.InternalRating = pvpInternalRating;
			this.Rating = pvpRating;
			this.OwnerInternalRatingAtListing = ownerInternalRatingAtListing;
			this.OwnerRatingAtListing = ownerRatingAtListing;
			
			if(pvpRatingGrade != null)
			{
				PvpEventRatingRewardMappingMaster pvpEventRatingRewardMappingMasterDao =
					TeldaRel.Transaction.HeapManager.Get(typeof(PvpEventRatingRewardMappingMaster).ToString())
						as PvpEventRatingRewardMappingMaster;
				List<PvpEventRatingRewardMappingMasterEntry> pvpEventRatingRewardMappingMasterList =
					pvpEventRatingRewardMappingMasterDao.FindAllByEventID(this.eventID);
				
				PvpEventRatingRewardMappingMasterEntry pvpEventRatingRewardMasterList =
					pvpEventRatingRewardMappingMasterList.Find(delegate(PvpEventRatingRewardMappingMasterEntry mappingMaster)
				{
					// The first mapping row whose RatingGrade equals the opponent's grade is used.
					return mappingMaster.RatingGrade == pvpRatingGrade;
				});
				if ( pvpEventRatingRewardMasterList != null )
				{
					this.availablePoint = pvpEventRatingRewardMasterList.Point;
					// The bonus is the base money times the user's consecutive-win rate, rounded
					// down. Example: Money 1000 at rate 0.15 gives a bonus of 150, so
					// AvailableMoney is 1150.
					this.ConsecutiveWinCountBonusMoney = (int)Math.Floor(pvpEventRatingRewardMasterList.Money * userStatus.ConsecutiveWinCountMoneyBonusRate);
					this.availableMoney = pvpEventRatingRewardMasterList.Money + this.ConsecutiveWinCountBonusMoney;
				}
			}

			// Slot selection reads Unit, so the IPvpUnit child must already be attached when this
			// Initialize runs.
			this.disclosedSlots = this.SelectDisclosedSlots();
			this.skillGaugeMaxSlots = this.SelectSkillGaugeMaxSlots();
		}
// --------------------------------------------------------------------------------
		/*! 初期化
		@param[in] saveData             中断データ
		*/
		public void Initialize(Dictionary<string, object> saveData)
		{
			// Keys match those written by ToSaveData. Each value goes through ToString and Parse,
			// so a number stored as any numeric type, or as a string, restores; a missing required
			// key or an unparsable value throws.
			this.Index = int.Parse(saveData["Index"].ToString());
			this.UserID = uint.Parse(saveData["UserID"].ToString());
			this.rank = int.Parse(saveData["Rank"].ToString());
			this.availablePoint = int.Parse(saveData["AvailablePoint"].ToString());
			this.availableMoney = int.Parse(saveData["AvailableMoney"].ToString());
			// This key is optional because ToSaveData writes it only when the bonus is above 0, so
			// a missing key means 0.
			if(saveData.ContainsKey("ConsecutiveWinCountBonusMoney")){
				this.ConsecutiveWinCountBonusMoney = int.Parse(saveData["ConsecutiveWinCountBonusMoney"].ToString());
			} else {
				this.ConsecutiveWinCountBonusMoney = 0;
			}
			this.InternalRating = int.Parse(saveData["InternalRating"].ToString());
			this.Rating = int.Parse(saveData["Rating"].ToString());
			this.OwnerInternalRatingAtListing = int.Parse(saveData["OwnerInternalRatingAtListing"].ToString());
			this.OwnerRatingAtListing = int.Parse(saveData["OwnerRatingAtListing"].ToString());
			
			List<byte> disclosedSlots = new List<byte>();

			(saveData["DisclosedSlots"] as List<object>).ForEach(delegate(object slotIDObj)
			{
				disclosedSlots.Add(byte.Parse(slotIDObj.ToString()));
			});
			this.disclosedSlots = disclosedSlots;
			
			List<byte> skillGaugeMaxSlots = new List<byte>();
			// SkillGaugeMaxSlots may be absent, in which case an empty list is used.
			if(saveData.ContainsKey("SkillGaugeMaxSlots"))
			{
				(saveData["SkillGaugeMaxSlots"] as List<object>).ForEach(delegate(object slotIDObj)
				{
					skillGaugeMaxSlots.Add(byte.Parse(slotIDObj.ToString()));
				});
			}
			this.skillGaugeMaxSlots = skillGaugeMaxSlots;

		}
// --------------------------------------------------------------------------------
		/*! セーブデータ生成
		@return
		*/
		public Dictionary<string, object> ToSaveData()
		{
			Dictionary<string, object> saveData = new Dictionary<string, object>();
			saveData["Index"] = this.Index;
			saveData["UserID"] = this.UserID;
			
			saveData["Rank"] = this.rank;
			saveData["AvailablePoint"] = this.availablePoint;
			saveData["AvailableMoney"] = this.availableMoney;
			// Left out when 0, which matches the default applied on restore.
			if(this.ConsecutiveWinCountBonusMoney > 0){
				saveData["ConsecutiveWinCountBonusMoney"] = this.ConsecutiveWinCountBonusMoney;
			}
			saveData["InternalRating"] = this.InternalRating;
			saveData["Rating"] = this.Rating;
			saveData["OwnerInternalRatingAtListing"] = this.OwnerInternalRatingAtListing;
			saveData["OwnerRatingAtListing"] = this.OwnerRatingAtListing;

			// Slot lists are stored as List<object>, the same shape Initialize casts to when
			// reading them back.
			List<object> disclosedSlotObjs = new List<object>();
			this.disclosedSlots.ForEach(delegate(byte slotID)
			{
				disclosedSlotObjs.Add(slotID);
			});
			saveData["DisclosedSlots"] = disclosedSlotObjs;

			List<object> skillGaugeMaxSlotObjs = new List<object>();
			this.skillGaugeMaxSlots.ForEach(delegate(byte slotID)
			{
				skillGaugeMaxSlotObjs.Add(slotID);
			});
			saveData["SkillGaugeMaxSlots"] = skillGaugeMaxSlotObjs;

			return saveData;
		}
// --------------------------------------------------------------------------------
		/*! 開示するスロットを決める
		@return 開示するスロット管理ID
		*/
		private List<byte> SelectDisclosedSlots()
		{
			List<byte> selectedSlotIds = new List<byte>();
	
			// When a main character exists, its slot is always revealed.
			if(this.Unit.MainCharacter != null) {
				selectedSlotIds.Add(this.Unit.MainCharacter.SlotID);
			}

			// Random.Range with int bounds excludes the upper bound, so the hidden slot is one of
			// 2 to 5. Example: if 4 is drawn, slots 2, 3 and 5 are revealed along with the main
			// slot.
			byte notDisclosedSubCharacterSlotID = (byte)UnityEngine.Random.Range(this.firstSubCharacterSlotID, 6);

			for(byte i=(byte)this.firstSubCharacterSlotID; i<=5; i++){
				if(i != notDisclosedSubCharacterSlotID){
					selectedSlotIds.Add(i);
				}
			}
			return selectedSlotIds;
		}

		/*! 開示スキルを決める
		@return 開示するスキルのスロット管理ID
		*/
		private List<byte> SelectSkillGaugeMaxSlots()
		{
			List<byte> selectedSlotIds = new List<byte>();
			// Each pick removes the chosen character, so later picks cannot repeat a slot; an
			// empty character list yields no slots.
			List<IPvpCharacter> skillDisclosedCharacters = this.Unit.Characters;
			for(int i=0;i<this.skillGaugeMaxSlotsNum;i++)
			{
				if(skillDisclosedCharacters.Count == 0)
				{
					break;
				}
				// Random.Range(0, Count) gives an index from 0 to Count - 1.
				int verifyChracterIndex = UnityEngine.Random.Range(0, skillDisclosedCharacters.Count);
				IPvpCharacter verifyCharacter = skillDisclosedCharacters[verifyChracterIndex];
				selectedSlotIds.Add(verifyCharacter.SlotID);
				skillDisclosedCharacters.Remove(verifyCharacter);
			}
			return selectedSlotIds;
		}
	}

}
