namespace Landetix.Model.WarField.Loot
{
	using System;
	using System.Collections.Generic;

	using Landetix.Dao.MasterData;
	using Landetix.Dao.PlayerData;

	using TeldaRel.Transaction;
	
	public class WarFieldBattleLottery {
		List<WarFieldBattleLot> warFieldBattleLot; // 戦場戦闘抽選

		/// <summary>
		/// 戦場戦闘抽選コンストラクタ.
		/// </summary>
		/// <param name="warFieldBattleLotteryMasters">戦場戦闘マスタ</param>
		public WarFieldBattleLottery(List<WarFieldBattleLotteryMasterEntry> warFieldBattleLotteryMasters) {
			warFieldBattleLot = new List<WarFieldBattleLot>();
			foreach (var master in warFieldBattleLotteryMasters) {
				var battleLottery = new WarFieldBattleLot(master);
				// TotalRate is the sum of every entry's weight; Lot draws within it, so entries
				// with weight 0 can never be picked.
				this.TotalRate += battleLottery.Rate;
				warFieldBattleLot.Add(battleLottery);
			}
		}
		
		/// <summary>
		/// 率の合計
		/// </summary>
		/// <value>The total rate.</value>
		uint TotalRate { get; set; }
		
		/// <summary>
		/// Gets the war field battle lot list.
		/// </summary>
		/// <value>The war field battle lot list.</value>
		public List<WarFieldBattleLot> WarFieldBattleLotList {
			get { return warFieldBattleLot; }
		}
		
		/// <summary>
		/// Gets a value indicating whether this instance has valid rate.
		/// </summary>
		/// <value><c>true</c> if this instance has valid rate; otherwise, <c>false</c>.</value>
		public bool HasValidRate {
			get {
				// Lot needs a positive total, because Random.Range(0, 0) would leave no slot to
				// land in.
				return 0 < warFieldBattleLot.Count && 0 != TotalRate;
			}
		}
		
		/// <summary>
		/// 抽選.
		/// </summary>
		/// <returns>戦場戦闘抽選で決まったLootMasterEntryを返す。</returns>
		public LootMasterEntry Lot() {
			// Weighted pick: with rates 30, 50 and 20 the total is 100, and a roll of 45 skips the
			// first entry (45 to 15) and lands on the second since 15 < 50.
			int limit = UnityEngine.Random.Range(0, (int)TotalRate);
			foreach (var lot in warFieldBattleLot) {
				if (limit < lot.Rate) {
					return lot.LootMaster;
				}
				limit -= (int)lot.Rate;
			}
			// Reached only when the rates sum to zero or the table is empty.
			return null;
		}
	}

	public class WarFieldBattleLot {
		
		WarFieldBattleLotteryMasterEntry warFieldBattleLotteryMaster; // 戦場戦闘マスタ
		LootMasterEntry lootMaster; // 報酬マスタ
	
		/// <summary>
		/// Initializes a new instance of the <see cref="Landetix.Model.WarField.Loot.WarFieldBattleLot"/> class.
		/// </summary>
		/// <param name="warFieldBattleLotteryMaster">War field battle lottery master.</param>
		public WarFieldBattleLot(WarFieldBattleLotteryMasterEntry warFieldBattleLotteryMaster) {
			this.warFieldBattleLotteryMaster = warFieldBattleLotteryMaster;
			var daoLoot = (LootMaster)HeapManager.Get(typeof(LootMaster).ToString());
			// The loot master is resolved once at construction; a missing LootID leaves it null
			// and GiftID and Type would then throw.
			this.lootMaster = (LootMasterEntry)daoLoot.GetEntry(this.warFieldBattleLotteryMaster.LootID.ToString());
		}
		
		/// <summary>
		/// Gets the loot master entry.
		/// </summary>
		/// <value>The loot master.</value>
		public LootMasterEntry LootMaster { get { return lootMaster; } }
		
		/// <summary>
		/// 戦場戦闘ID.
		/// </summary>
		/// <returns>戦場戦闘ID.</returns>
		public uint ID { get { return warFieldBattleLotteryMaster.ID; } }
	
		/// <summary>
		/// アイテム報酬ID.
		/// </summary>
		/// <returns>宝箱など</returns>
		public uint GiftID { get { return lootMaster.GiftID; } }
		
		/// <summary>
		/// 報酬タイプ.
		/// </summary>
		/// <returns>報酬タイプ</returns>
		public LootMasterEntry.LootType Type { get { return lootMaster.Type; } }
	
		/// <summary>
		/// 抽選テーブルの振り分け率.
		/// </summary>
		/// <returns>抽選テーブルの振り分け率</returns>
		public uint Rate { get { return warFieldBattleLotteryMaster.Rate; } }
	}
	
	public class WarFieldBattleLotteryBuilder {
		
		/// <summary>
		/// 戦場戦闘抽選コンストラクタ.
		/// </summary>
		public WarFieldBattleLotteryBuilder() {
		}
		
		/// <summary>
		/// Builds the by lot I.
		/// </summary>
		/// <returns>The by lot I.</returns>
		/// <param name="id">Identifier.</param>
		public WarFieldBattleLottery BuildByLotID(uint id) {
			var dao = DaoFacade.GetDao<WarFieldBattleLotteryMaster>();
			var warFieldBattleLotteryMasters = dao.FindAllByLotID(id);
			return new WarFieldBattleLottery(warFieldBattleLotteryMasters);
		}
		
		/// <summary>
		/// Builds the by lot I.
		/// </summary>
		/// <returns>The by lot I.</returns>
		/// <param name="id">Identifier.</param>
		public WarFieldBattleLottery BuildByLotID(uint? id) {
			// A null ID gives no lottery at all rather than a lottery for ID 0.
			if (null == id) {
				return null;
			}
			return this.BuildByLotID(id.Value);
		}
	}
}
