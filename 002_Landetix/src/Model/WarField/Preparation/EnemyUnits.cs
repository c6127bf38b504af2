/*
 * Builds every enemy unit for one battle and runs the battle-wide drop and capture draws, storing
 * the results as UserLootData entries. Units come either from all unit masters of a war field or
 * from a unit set, and all of them share one EnemyBuilder. Normal drops pass a running count
 * through the units so MaxLootNum holds across the battle. Bonus drops and captures first gather
 * entries from every unit, then trim them at random before storing.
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
	/// 1バトルで出現する敵のユニットグループで構成したマスタデータからモデルを作成する
	/// </summary>
	public class EnemyUnits
	{
		/// <summary>
		/// 捕獲できる最大数
		/// </summary>
		public static int MaxCaptureNum = 1;
		
		/// <summary>
		/// 報酬の最大数
		/// </summary>
		public static int MaxLootNum = 256;
		
		/// <summary>
		/// 1バトルで出現する敵
		/// </summary>
		List<EnemyUnit> enemyUnits;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Landetix.Model.WarField.Preparation.EnemyUnits"/> class.
		/// </summary>
		/// <param name="warFieldID">War field I.</param>
		public EnemyUnits(uint warFieldID) {
			WarFieldEnemyUnitMaster daoWarFieldEnemyUnit = (WarFieldEnemyUnitMaster) HeapManager.Get(typeof(WarFieldEnemyUnitMaster).ToString());
			var masters = daoWarFieldEnemyUnit.FindAllByWarFieldID(warFieldID);
			UserEnemyCaptureHistoryModelBuilder captureHistoryBuilder = new UserEnemyCaptureHistoryModelBuilder();
			WarFieldBattleLotteryBuilder lotteryBuilder = new WarFieldBattleLotteryBuilder();
			var enemyBuilder = new EnemyBuilder(captureHistoryBuilder, lotteryBuilder);
			
			this.enemyUnits = new List<EnemyUnit>();
			foreach (var master in masters) {
				// Each unit loads its own master again by ID, so only the master's ID is used
				// here.
				var enemyUnit = new EnemyUnit(master.ID, enemyBuilder);
				this.enemyUnits.Add(enemyUnit);
			}
		}
		
		public EnemyUnits(WarFieldEnemyUnitSet enemyUnitSet)
		{
			this.enemyUnits = new List<EnemyUnit>();
			UserEnemyCaptureHistoryModelBuilder captureHistoryBuilder = new UserEnemyCaptureHistoryModelBuilder();
			WarFieldBattleLotteryBuilder lotteryBuilder = new WarFieldBattleLotteryBuilder();
			var enemyBuilder = new EnemyBuilder(captureHistoryBuilder, lotteryBuilder);
			
			foreach (WarFieldEnemyUnitSet.ContentEnemyUnit setContentEnemyUnit in enemyUnitSet.Contents)
			{
				var enemyUnit = new EnemyUnit(setContentEnemyUnit, enemyBuilder);
				this.enemyUnits.Add(enemyUnit);
			}
		}
		
		/// <summary>
		/// 通常ドロップ
		/// </summary>
		public void LotLoot()
		{
			// The shuffle makes it random which units still drop once the count nears MaxLootNum.
			var orderedUnits = this.enemyUnits.OrderBy(unit => UnityEngine.Random.Range(0.0f, 1.0f));
			
			int totalLootCounts = 0;
			foreach (var unit in orderedUnits) {
				// The returned count carries into the next unit, so units reached after the cap
				// return after a single enemy roll.
				totalLootCounts = unit.LotLoot(totalLootCounts);
			}
		}
		
		/// <summary>
		/// 運報酬ドロップ
		/// </summary>
		/// <param name="maxDropCount"></param>
		/// <param name="bonusDropCount"></param>
		public void LotLootWithBonus(int maxDropCount, int bonusDropCount)
		{
			var allLoots = new List<UserLootDataEntry>();
			var rewardLoots = new List<UserLootDataEntry>();
			var orderedUnits = this.enemyUnits.OrderBy(unit => UnityEngine.Random.Range(0.0f, 1.0f));
			
			int remainingBonusCount = bonusDropCount;
			foreach (var unit in orderedUnits) {
				// A rare unit gets no bonus, and its drops bypass the maxDropCount cap and are
				// always stored.
				if (unit.IsRare) {
					var userLoots = unit.LotLootWithBonus(0);
					allLoots.AddRange(userLoots);
				} else {
					var userLoots = unit.LotLootWithBonus(remainingBonusCount);
					// This subtracts every drop the unit produced, bonus or not. For example, a
					// bonus of 3 and a unit yielding 4 drops leaves -1, and later units then roll
					// normally.
					remainingBonusCount -= userLoots.Count;
					rewardLoots.AddRange(userLoots);
				}
			}
			// The non-rare drops are shuffled and cut to the first maxDropCount, so bonus-flagged
			// drops can be among those cut. maxDropCount must not be negative, since GetRange
			// rejects a negative count.
			var filteredRewardLoots = rewardLoots.OrderBy(userLoots => UnityEngine.Random.Range(0.0f, 1.0f)).ToList();
			if (filteredRewardLoots.Count > maxDropCount) {
				filteredRewardLoots = filteredRewardLoots.GetRange(0, maxDropCount);
			}
			allLoots.AddRange(filteredRewardLoots);
			
			var daoUserLootData = TeldaRel.Transaction.Dao.GetInstance<UserLootData>();
			allLoots.ForEach(userLoot => {
				daoUserLootData.InsertEntry(userLoot);
			});
		}
		
		/// <summary>
		/// 捕獲報酬
		/// </summary>
		public void LotCapture()
		{
			var rewardLoots = new List<UserLootDataEntry>();
			// Every unit is rolled in list order, and all successes are gathered before any is
			// kept.
			foreach (var unit in this.enemyUnits) {
				var userLoots = unit.LotCapture();
				rewardLoots.AddRange(userLoots);
			}
			var results = new List<UserLootDataEntry>();
			if (rewardLoots.Count > MaxCaptureNum) {
				// With more successes than MaxCaptureNum, each pick is removed from the pool so
				// none repeats; for example, 3 successes and a cap of 1 keep one of the three at
				// random.
				while (results.Count < MaxCaptureNum) {
					int index = UnityEngine.Random.Range(0, rewardLoots.Count);
					results.Add(rewardLoots[index]);
					rewardLoots.RemoveAt(index);
				}
			} else {
				// At or under the cap, every success is kept, including when there are none.
				results = rewardLoots;
			}
			
			var daoUserLootData = (UserLootData)HeapManager.Get(typeof(UserLootData).ToString());
			foreach (var result in results) {
				daoUserLootData.InsertEntry(result);
			}
		}
		
		/// <summary>
		/// Determines whether this instance has capture enemy.
		/// </summary>
		/// <returns><c>true</c> if this instance has capture enemy; otherwise, <c>false</c>.</returns>
		public bool HasCaptureEnemy()
		{
			foreach(var unit in this.enemyUnits) {
				if (unit.HasCaptureEnemy()) {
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
			foreach (var unit in this.enemyUnits) {
				if (unit.HasCaptureEnemy()) {
					// IDs are appended per unit, so the same character can appear more than once.
					unit.CapturableEnemies().ForEach(characterID => capturableEnemies.Add(characterID));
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
			// The first unit in list order with a capturable match wins.
			foreach(var unit in this.enemyUnits) {
				var enemy = unit.GetCaptureEnemy(characterID);
				if (enemy != null) {
					return enemy;
				}
			}
			return null;
		}
	}
}
