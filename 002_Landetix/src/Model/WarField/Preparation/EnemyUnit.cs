/*
 * Models one battle's enemy group as slot-keyed Enemy objects and runs their drop and capture
 * rolls. An EnemyUnit is built either from a unit master looked up by ID or from a unit-set
 * content, with the EnemyBuilder it is given supplying each occupied slot. LotLoot writes
 * UserLootData entries at once, while LotLootWithBonus and LotCapture return entries for the
 * caller to trim and store. Enemy holds the lottery ID, drop percentage and capture history. Its
 * capture rate falls with past successes, rises with past failures and is floored at a master
 * minimum.
 */
namespace Landetix.Model.WarField.Preparation
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Landetix.Dao.MasterData;
	using Landetix.Dao.PlayerData;

	using TeldaRel.Transaction;
	using Landetix.Model.WarField.Loot;

	/// <summary>
	/// 敵ユニット
	/// </summary>
	public class EnemyUnit
	{
		/// <summary>
		/// 1Unitで出現する敵の総称.
		/// </summary>
		Dictionary<byte, Enemy> enemies;
	
		/// <summary>
		/// 敵ユニットコンストラクタ.
		/// </summary>
		/// <param name="enemyUnitID">Master enemy unit.</param>
		public EnemyUnit(uint enemyUnitID, EnemyBuilder enemyBuilder) {
			this.EnemyUnitID = enemyUnitID;
			
			WarFieldEnemyUnitMaster daoWarFieldEnemyUnit = (WarFieldEnemyUnitMaster) HeapManager.Get(typeof(WarFieldEnemyUnitMaster).ToString());
			var masterEnemyUnit = (WarFieldEnemyUnitMasterEntry)daoWarFieldEnemyUnit.GetEntry(this.EnemyUnitID.ToString());
			this.UnitID = masterEnemyUnit.UnitID;
			// Only a flag value of exactly 1 counts as rare. EnemyUnits.LotLootWithBonus gives
			// rare units no bonus drops and keeps their drops out of the maxDropCount cap.
			this.IsRare = masterEnemyUnit.RareFlg == 1;
			
			this.enemies = new Dictionary<byte, Enemy>();
			foreach(var kv in masterEnemyUnit.EnemyMap) {
				uint enemyId = kv.Value.ID;
				// 0は対象の部分に敵が入らないので
				if (0 < enemyId) {
					// A slot whose map entry has enemy ID 0 gets no dictionary entry, so it never
					// rolls loot or capture.
					this.enemies.Add(kv.Key, enemyBuilder.BuildByEnemyID(enemyId));
				}
			}
		}
		
		public EnemyUnit(WarFieldEnemyUnitSet.ContentEnemyUnit setContentEnemyUnit, EnemyBuilder enemyBuilder) {
			var masterEnemyUnit = setContentEnemyUnit.EnemyUnitMaster;
			this.EnemyUnitID = masterEnemyUnit.ID;
			this.UnitID = setContentEnemyUnit.UnitID;
			this.IsRare = masterEnemyUnit.RareFlg == 1;
			
			this.enemies = new Dictionary<byte, Enemy>();
			foreach(byte slotID in setContentEnemyUnit.SlotIDs) {
				WarFieldEnemyUnitSet.ContentEnemy contentEnemy = setContentEnemyUnit.GetEnemy(slotID);
				// Slots whose content returns no enemy are left out of the dictionary in the same
				// way as ID 0 in the other constructor.
				if (contentEnemy != null) {
					this.enemies.Add(slotID, enemyBuilder.BuildByEnemyUnitSetContentEnemy(contentEnemy));
				}
			}
		}
		
		public bool IsRare {
			get;
			private set;
		}
		
		/// <value>The enemy unit I.</value>
		uint EnemyUnitID { get; set; }
		
		/// <value>The unit I.</value>
		byte UnitID { get; set; }      // バトルUNIT
		
		/// <summary>
		/// ドロップを抽選する(なしもあり)
		/// </summary>
		public int LotLoot(int totalLootCounts)
		{
			UserLootData daoUserLootData = (UserLootData)HeapManager.Get(typeof(UserLootData).ToString());
			
			// Ordering by a fresh random key per slot shuffles the slots, so which enemies still
			// get to drop before the cap is reached is random rather than fixed by slot order.
			var orderedKeys = this.enemies.Keys.OrderBy(slotID => UnityEngine.Random.Range(0.0f, 1.0f));
			foreach (byte slotID in orderedKeys) {
				Enemy enemy = enemies[slotID];
				LootMasterEntry lootMaster = enemy.Lot();
				// The enemy's drop roll runs before this check. Once the running count reaches
				// EnemyUnits.MaxLootNum, the entry drawn in that pass is discarded and the count
				// is returned unchanged.
				if (totalLootCounts >= EnemyUnits.MaxLootNum) {
					Debug.Log("over loot num: " + totalLootCounts + ", " + EnemyUnits.MaxLootNum);
					return totalLootCounts;
				}
				if (null != lootMaster) {
					Debug.Log(lootMaster);
					totalLootCounts++;
					
					// LootIDType.Master marks an item drop; LotCapture uses Character for a captured character.
					uint lootIDType = (uint)UserLootDataEntry.LootIDType.Master;
					UserLootDataEntry userLootData = new UserLootDataEntry(
						this.EnemyUnitID,
						slotID,
						enemy.EnemyID,
						lootIDType,
						lootMaster.ID,
						false);
					
					// Entries are stored here immediately, unlike LotLootWithBonus and LotCapture,
					// which only return theirs.
					daoUserLootData.InsertEntry(userLootData);
				}
			}
			
			// The updated count is returned so EnemyUnits.LotLoot can pass it into the next unit,
			// which keeps the cap across the whole battle.
			return totalLootCounts;
		}
		
		public List<UserLootDataEntry> LotLootWithBonus(int remainingBonusCount)
		{
			List<UserLootDataEntry> lootModelList = new List<UserLootDataEntry>();
			var orderedKeys = this.enemies.Keys.OrderBy(slotID => UnityEngine.Random.Range(0.0f, 1.0f));
			foreach (byte slotID in orderedKeys) {
				Enemy enemy = enemies[slotID];
				int d100 = UnityEngine.Random.Range(0, 100);
				if (remainingBonusCount > 0) {
					// While bonus drops remain, the roll is forced to 0, which passes the drop
					// check for any enemy whose LotDropRate is above 0. For example, with 2 bonus
					// drops and three droppers at rate 30, the first two drawn slots pass for
					// sure, while the third passes only on a roll of 0-29.
					d100 = 0;
				}
				var lootMaster = enemy.LotWithRate(d100);
				if (null != lootMaster)
				{
					uint lootIDType = (uint)UserLootDataEntry.LootIDType.Master;
					// The flag is read before the decrement, so it marks exactly the drops taken
					// while the bonus count was still positive.
					bool isRareLoot = remainingBonusCount > 0;
					UserLootDataEntry model = new UserLootDataEntry(
						this.EnemyUnitID,
						slotID,
						enemy.EnemyID,
						lootIDType,
						lootMaster.ID,
						isRareLoot);
					
					lootModelList.Add(model);
					// Every drop decrements the count, including unforced ones, so it can fall
					// below zero; the '> 0' checks treat that as no bonus left.
					remainingBonusCount--;
				}
			}
			return lootModelList;
		}
		
		/// <summary>
		/// 捕獲を抽選する(なしもあり)
		/// </summary>
		public List<UserLootDataEntry> LotCapture()
		{
			List<UserLootDataEntry> lootModelList = new List<UserLootDataEntry>();
			foreach(var kv in this.enemies) {
				var slotID = kv.Key;
				var enemy = kv.Value;
				
				// Every slot rolls in dictionary order. A failed roll or an uncapturable enemy
				// gives null and is skipped, and EnemyUnits.LotCapture later keeps at most
				// MaxCaptureNum successes.
				CharacterLootModel lootModel = (CharacterLootModel)enemy.LotCapture(this.EnemyUnitID, slotID);
				if (null != lootModel) {
					lootModelList.Add(lootModel.UserLootData);
				}
			}
			return lootModelList;
		}
		
		/// <summary>
		/// Determines whether this instance has capture enemy.
		/// </summary>
		/// <returns><c>true</c> if this instance has capture enemy; otherwise, <c>false</c>.</returns>
		public bool HasCaptureEnemy()
		{
			foreach(var kv in this.enemies) {
				var enemy = kv.Value;
				if (enemy.CanCapture()) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Returns the capturable enemies.
		/// </summary>
		/// <returns>The capturable enemies.</returns>
		public List<uint> CapturableEnemies()
		{
			List<uint> capturableEnemies = new List<uint>();
			foreach(var kv in this.enemies) {
				var enemy = kv.Value;
				if (enemy.CanCapture()) {
					// The same character ID appears more than once if several capturable slots
					// hold it.
					capturableEnemies.Add(enemy.CharacterID);
				}
			}
			return capturableEnemies;
		}
		
		/// <summary>
		/// Gets the capturable enemy of the given character.
		/// </summary>
		/// <returns>The capture enemy.</returns>
		public Enemy GetCaptureEnemy(uint characterID)
		{
			foreach(var kv in this.enemies) {
				var enemy = kv.Value;
				// Returns the first capturable match in dictionary enumeration order.
				if (enemy.CanCapture() && enemy.CharacterID == characterID) {
					return enemy;
				}
			}
			return null;
		}
	}
	
	/// <summary>
	/// 敵クラス
	/// </summary>
	public class Enemy {
		WarFieldEnemyMasterEntry enemyMaster;
		CharacterMasterEntry characterMaster;
		/// <summary>
		/// Once this is set to null, GetModifiedCaptureRate reads 0 and the enemy can no longer be
		/// captured.
		/// </summary>
		UserEnemyCaptureHistoryModel userCaptureHistoryModel;
		WarFieldBattleLotteryBuilder battleLotteryBuilder;
		/// <summary>
		/// This is built lazily from LotID on the first BattleLottery access and then reused.
		/// </summary>
		WarFieldBattleLottery battleLottery;
		/// <summary>
		/// Characters whose rarity is above this cap are never capturable.
		/// </summary>
		uint maxCapturableRarity;
		uint lotDropRate;
		
		public Enemy(WarFieldEnemyMasterEntry enemyMaster,
		             CharacterMasterEntry characterMaster,
		             UserEnemyCaptureHistoryModel userEnemyCaptureHistoryModel,
		             uint maxCapturableRarity,
		             WarFieldBattleLotteryBuilder battleLotteryBuilder,
		             IWarFieldEnemyVariation enemyVariation = null)
		{
			this.enemyMaster = enemyMaster;
			this.characterMaster = characterMaster;
			this.userCaptureHistoryModel = userEnemyCaptureHistoryModel;
			this.maxCapturableRarity = maxCapturableRarity;
			this.battleLotteryBuilder = battleLotteryBuilder;
			// A supplied variation replaces only the lottery ID and drop rate; the capture values
			// still come from the master.
			if (null == enemyVariation) {
				this.LotID = this.enemyMaster.LotID;
				this.LotDropRate = this.enemyMaster.LotDropRate;
			} else {
				this.LotID = enemyVariation.LotID;
				this.LotDropRate = enemyVariation.LotDropRate;
			}
			
			// An enemy that can't be captured at build time has its capture history handed to
			// RemoveCaptureHistoryModel, which only acts when the history records captures.
			if(!this.CanCapture()) {
				this.RemoveCaptureHistoryModel();
			}
		}

		/// <summary>
		/// エネミーIDを返す.
		/// </summary>
		/// <value>戦場敵ID.これは戦場IDのことではないので注意</value>
		public uint EnemyID { get { return enemyMaster.ID; } }
		
		/// <summary>
		/// 対象のキャラクターIDを返す.
		/// </summary>
		public uint CharacterID { get { return enemyMaster.CharacterID; } }
		
		/// <summary>
		/// エネミー名.
		/// </summary>
		public string Name { get { return enemyMaster.Name; } }

		/// <summary>
		/// 敵のドロップ抽選ID.
		/// </summary>
		/// <value>ドロップ対象の敵の場合は有効な整数値が入る</value>
		public uint LotID { get; private set; }
		
		/// <summary>
		/// 敵のドロップ判定率（分母1/100）
		/// </summary>
		/// <value>ドロップ対象の敵の場合は有効な整数値が入る</value>
		public uint LotDropRate {
			get { return lotDropRate; }
			private set { this.lotDropRate = value; }
		}

		/// <summary>
		/// 捕獲判定率（分母1/100）.
		/// </summary>
		/// <value>捕獲対象の敵の場合は有効な整数値が入る</value>
		public uint CaptureRate { get { return enemyMaster.CaptureRate; } }
	
		/// <summary>
		/// 敵のドロップ抽選用オブジェクト.
		/// IDが不正あるいは抽選なしの敵の場合はnullを返す。
		/// それ以外は必ず有効なWarFieldBattleLotteryを返す。
		/// </summary>
		/// <value>戦場戦闘抽選</value>
		public WarFieldBattleLottery BattleLottery {
			get {
				// A LotID of 0 keeps returning null. A built lottery is cached and shared with
				// LotWithRate.
				if (null == battleLottery && 0 < LotID) {
					battleLottery = battleLotteryBuilder.BuildByLotID(LotID);
				}
				return battleLottery;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this instance has valid battle lottery rate.
		/// </summary>
		/// <value><c>true</c> if this instance has valid battle lottery rate; otherwise, <c>false</c>.</value>
		public bool HasValidBattleLotteryRate {
			get {
				// Short-circuit order matters: BattleLottery is only touched when LotDropRate is
				// positive, and HasValidRate only when a lottery exists.
				return 0 < LotDropRate && null != BattleLottery && BattleLottery.HasValidRate;
			}
		}
		
		/// <summary>
		/// 戦場敵ドロップ抽選.
		/// lotIDが指定されていない、あるいはLotDropRateから外れていたらnullを返す。
		/// </summary>
		/// <returns>戦場敵ドロップ抽選で決まったLootMasterEntry</returns>
		public LootMasterEntry Lot() {
			int limit = UnityEngine.Random.Range(0, 100);
			// The 0-99 roll makes LotDropRate a percentage: with 30, rolls 0-29 pass, a 30%
			// chance, and 100 or more always passes.
			if (0 < this.LotID && limit < this.LotDropRate) {
				// This path builds a new lottery on each successful roll, separate from the cached
				// BattleLottery.
				var warFieldBattleLot = new WarFieldBattleLotteryBuilder().BuildByLotID(LotID);
				return warFieldBattleLot.Lot();
			}
			
			return null;
		}
		
		/// <summary>
		/// Lots the with rate.
		/// </summary>
		/// <returns>The with rate.</returns>
		/// <param name="d100">100.</param>
		public LootMasterEntry LotWithRate(int d100) {
			if (0 < this.LotID) {
				// The caller supplies the roll, which lets EnemyUnit.LotLootWithBonus force a pass
				// by sending 0.
				if (d100 < this.LotDropRate) {
					return this.BattleLottery.Lot();
				}
			}
			return null;
		}
		
		/// <summary>
		/// 戦場敵捕獲抽選.
		/// キャプチャー対象ではない場合nullを返す
		/// </summary>
		/// <returns>リザルト報酬データ。存在しなかったらnull。</returns>
		public ILootModel LotCapture(uint warFieldEnemyUnitMasterID, byte slotID) {
			// Capturability is checked again at roll time, and the history is cleared the same way
			// as in the constructor.
			if (!this.CanCapture()) {
				this.RemoveCaptureHistoryModel();
				return null;
			}
			
			int limit = UnityEngine.Random.Range(0, 100);
			// A roll of 0-99 below the modified rate captures, so a modified rate of 45 succeeds
			// on 45 of 100 rolls.
			if (limit < GetModifiedCaptureRate()) {
				Debug.Log("Captured: " + this.EnemyID);
				// LootIDType.Character marks a character capture; the loot ID field carries the CharacterID
				// instead of a loot master ID.
				uint lootIDType = (uint)UserLootDataEntry.LootIDType.Character;
				UserLootDataEntry userLootData = new UserLootDataEntry(
					warFieldEnemyUnitMasterID,
					slotID,
					this.EnemyID,
					lootIDType,
					this.CharacterID,
					false);
				// The entry is only wrapped in a loot model here; storing it is left to
				// EnemyUnits.LotCapture.
				ILootModel loot = new LootModelBuilder().BuildByUserLoot(userLootData);
				return loot;
			}
			
			return null;
		}
		
		/// <summary>
		/// 捕獲が成功する可能性がある敵か.
		/// </summary>
		/// <returns>true: 捕獲成功の可能性がある false: ない</returns>
		public bool CanCapture() {
			// Both a positive modified rate and a rarity within maxCapturableRarity are required.
			// A missing history gives rate 0 and so blocks capture.
			return GetModifiedCaptureRate() > 0u
				&& this.characterMaster.Rarity <= this.maxCapturableRarity;
		}
		
		/// <summary>
		/// 捕獲率を取る
		/// </summary>
		/// <returns>補正後の捕獲率</returns>
		private uint GetModifiedCaptureRate() {
			if (null == userCaptureHistoryModel) {
				return 0u;
			}

			var captureRateReductionValue = this.enemyMaster.CaptureRateReductionValue;
			var captureRateFailReductionValue = this.enemyMaster.CaptureRateFailReductionValue;
			uint subRate = captureRateReductionValue * userCaptureHistoryModel.CaptureSuccessCount;
			uint addRate = captureRateFailReductionValue * userCaptureHistoryModel.CaptureFailCount;
			// The sum is done unsigned. With CaptureRate 50, reduction 10, 2 successes, fail value
			// 5 and 3 failures, it gives 50 - 20 + 15 = 45. With 7 successes and no failures, 50 -
			// 70 wraps, and the int cast in the default unchecked context gives -20.
			int modifiedRate = (int)(this.CaptureRate - subRate + addRate);
			// The minimum floors the result, which also covers the negative case: with a minimum
			// of 5, -20 becomes 5.
			if (modifiedRate < this.enemyMaster.CaptureMinimumRate) {
				modifiedRate = (int)this.enemyMaster.CaptureMinimumRate;
			}
			return (uint)modifiedRate;
		}
		
		/// <summary>
		/// This public wrapper returns the same modified rate that CanCapture and LotCapture use.
		/// </summary>
		public uint EnemyGetModifiedCaptureRate()
		{
			return GetModifiedCaptureRate();
		}
		
		public bool IsEqualModifiedCaptureRate(uint modifiedCaptureRate)
		{
			return GetModifiedCaptureRate() == modifiedCaptureRate;
		}
		
		/// <summary>
		/// Removes the capture history model.
		/// </summary>
		private void RemoveCaptureHistoryModel() {
			if (null == userCaptureHistoryModel) {
				return;
			}
			// Only a history that records captures is removed; otherwise the reference is kept and
			// the rate is still computed from it.
			if (!userCaptureHistoryModel.HasCapturedHistory()) {
				return;
			}
			var builder = new UserEnemyCaptureHistoryModelBuilder();
			builder.RemoveEntry(userCaptureHistoryModel);
			// Clearing the reference makes GetModifiedCaptureRate return 0, so CanCapture is false
			// for this enemy from here on.
			userCaptureHistoryModel = null;
		}
	}
}
