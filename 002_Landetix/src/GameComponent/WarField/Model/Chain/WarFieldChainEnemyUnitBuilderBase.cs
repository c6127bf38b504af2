/*
 * Builds the enemy units for a chained war-field quest from master data, and later turns them into
 * a battle unit set. PrepareEnemyUnits narrows the spawn-condition rows by map group, chain level
 * and, on odd chain levels only, the chain setting, then picks one row at random. It draws rare
 * units by a weather-based rate and fills regular units from the chosen set. Both steps share one
 * job-ID set that keeps units with overlapping jobs apart. It then marks a highest-rarity unit as
 * the main unit, renumbers the rare units after the regular ones, assigns start areas and appends
 * the rare units. The result and a status stay in public properties, and BuildEnemyUnitSet
 * converts a stored list into a WarFieldEnemyUnitSet while clamping levels again; subclasses
 * supply the three source lists.
 */
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Library;
using Landetix.Model.WarField;
using UnityEngine;
using TeldaRel.Transaction;


namespace Landetix.GameComponent.WarField.Model.Chain
{
	/// <summary>
	/// ウォーフィールド　クエストに出現する敵部隊を作る為のビルダークラス。
	/// </summary>
	public abstract class WarFieldChainEnemyUnitBuilderBase<
		TChainLevel,
		TEnemyUnitSet,
		TEnemyUnitSetCondition
		> : IWarFieldChainEnemyUnitBuilder
		where TChainLevel : IWarFieldChainLevelData
		where TEnemyUnitSet : IWarFieldEnemyUnitSetData
		where TEnemyUnitSetCondition : IWarFieldEnemyUnitSetConditionData
	{

		/// <summary>
		/// Cache for the enemy-unit master DAO; it is fetched once per builder instance, on first
		/// use.
		/// </summary>
		private WarFieldEnemyUnitMaster _warFieldEnemyUnitMaster = null;
		/// <summary>
		/// Lazy getter: the first read fetches the DAO instance and later reads reuse the cached
		/// one.
		/// </summary>
		private WarFieldEnemyUnitMaster WarFieldEnemyUnitMaster
		{
			get
			{
				if (this._warFieldEnemyUnitMaster == null)
				{
					this._warFieldEnemyUnitMaster = TeldaRel.Transaction.Dao.GetInstance<WarFieldEnemyUnitMaster>();
				}
				return this._warFieldEnemyUnitMaster;
			}
		}
		
		/// <summary>
		/// Cache for the enemy-variation master DAO, filled on first use in the same way as the
		/// unit master.
		/// </summary>
		private WarFieldEnemyVariationMaster _warFieldEnemyVariationMaster = null;
		/// <summary>
		/// Lazy getter used both when building units (variation lookup by enemy and level) and when
		/// building the final unit set (lookup by variation ID).
		/// </summary>
		private WarFieldEnemyVariationMaster WarFieldEnemyVariationMaster
		{
			get
			{
				if (this._warFieldEnemyVariationMaster == null)
				{
					this._warFieldEnemyVariationMaster = TeldaRel.Transaction.Dao.GetInstance<WarFieldEnemyVariationMaster>();
				}
				return this._warFieldEnemyVariationMaster;
			}
		}

		/// <summary>
		/// Chain-level rows, keyed by level group and chain level, that give unit-count and rarity
		/// bounds; GetChainLevelData searches this list on every call.
		/// </summary>
		protected abstract List<TChainLevel> ChainLevelDataList { get; }
		/// <summary>
		/// Enemy-unit-set rows that map a SetID to candidate enemy units, each with its own UnitID.
		/// </summary>
		protected abstract List<TEnemyUnitSet> UnitSetDataList { get; }
		/// <summary>
		/// Spawn-condition rows that the three filter methods narrow down before one row is picked
		/// at random.
		/// </summary>
		protected abstract List<TEnemyUnitSetCondition> UnitSetDataConditionList { get; }
		
		/// <summary>
		/// 今回決定された敵部隊リスト
		/// </summary>
		public List<UserWarFieldChainDataEntry.EnemyUnitData> EnemyUnitDataList { get; private set; }
		/// <summary>
		/// 敵部隊のリストを作るための状態
		/// </summary>
		public PrepareEnemyUnitsStateType PrepareEnemyUnitsState { get; private set; }
		/// <summary>
		///　レア敵UnitのUnitIDのリスト
		/// </summary>
		public List<byte> RareUnitIDs { get; private set; }
		
		/// <summary>
		/// 今回出現させる敵(UserWarFieldChainDataEntry.EnemyUnitData)のリストを作成する関数
		/// </summary>
		/// <returns>敵のリスト(UserWarFieldChainDataEntry.EnemyUnitData)</returns>
		/// <param name="chainSetting">WarFieldChainMapMaster から選ばれた chain_setting の値(IWarFieldChainSettingのインスタンス)</param>
		/// <param name="chainMapData">WarFieldChainMapMaster から選ばれたエントリ(IWarFieldChainMapDataのインスタンス)</param>
		/// <param name="chainLevel">クエスト中の敵の部隊が変化するかどうかの変数</param>
		/// <param name="playerDeckTotalLife">プレイヤーの部隊合計体力</param>
		public List<UserWarFieldChainDataEntry.EnemyUnitData> PrepareEnemyUnits(IWarFieldChainSetting chainSetting, IWarFieldChainMapData chainMapData, uint chainLevel, int playerDeckTotalLife) 
		{
			// 状態をリセット
			this.PrepareEnemyUnitsState = PrepareEnemyUnitsStateType.Init;
			// Clearing the outputs first means a failed call leaves both lists null rather than
			// holding the previous call's result.
			this.EnemyUnitDataList = null;
			this.RareUnitIDs = null;

			// ==================
			// -- 条件リストを作成する --
			// ==================
			List<TEnemyUnitSetCondition> conditions = this.UnitSetDataConditionList;
			// A missing level/group pair stops the build early, and that case and an empty
			// filtered list both report InvalidChainLevel.
			TChainLevel chainLevelData = GetChainLevelData(chainSetting.LevelGroup, chainLevel);
			if (chainLevelData == null) 
			{
				this.PrepareEnemyUnitsState = PrepareEnemyUnitsStateType.InvalidChainLevel;
				return null;
			}
			// The filters run in sequence and each returns a new list, so the subclass's source
			// list is never modified.
			conditions = FilterEnemyUnitSetConditionsByMapGroup(conditions, chainMapData.MapGroup);
			conditions = FilterEnemyUnitSetConditionsByChainLevel(conditions, chainLevelData);
			conditions = FilterEnemyUnitSetConditionsByChainSetting(conditions, chainSetting, chainLevel);
			// All conditions filtered away, for example no row matching the map group, is reported
			// with the same status as a missing chain level.
			if (conditions.Count == 0)
			{
				this.PrepareEnemyUnitsState = PrepareEnemyUnitsStateType.InvalidChainLevel;
				return null;
			}
			// 出現条件からランダムに出す奴を決める
			TEnemyUnitSetCondition decidedEnemyUnitSetCondition = conditions[UnityEngine.Random.Range(0, conditions.Count)];			
			// Only the SetID of the chosen condition is carried forward; it selects which
			// enemy-unit-set rows become candidates.
			uint enemyUnitSetID = decidedEnemyUnitSetCondition.SetID;
			   
			// ==================
			// -- 敵のLvを算出する計算機を用意する --
			// ==================
			IWarFieldChainEnemyParameterSetting enemyParameterSetting = chainSetting.EnemyParameterSetting;
			// The chain-level row is passed to the calculator as a random coefficient only if it
			// implements that interface; otherwise the cast yields null.
			IWarFieldChainEnemyParameterRandomCoeff enemyParameterRatio = chainLevelData as IWarFieldChainEnemyParameterRandomCoeff;

			// 敵Unit数を決める
			int battleNum = (int)chainLevelData.MaxUnitNum;
			// With Min 2 and Max 4, the integer Random.Range(2, 5) yields 2, 3 or 4, because its
			// upper bound is exclusive; with Min equal to Max, Max is used as is.
			if (chainLevelData.MinUnitNum < chainLevelData.MaxUnitNum)
			{
				battleNum = UnityEngine.Random.Range((int)chainLevelData.MinUnitNum, (int)chainLevelData.MaxUnitNum + 1);
			}
			// The count passed on is one more than the drawn value, so the draw of 2..4 above caps
			// the regular list at 3..5 units.
			battleNum++;

			// 敵のLvを算出する計算機
			EnemyLevelCalculator levelCalculator = new EnemyLevelCalculator(enemyParameterSetting, enemyParameterRatio);

			// This set is shared: it goes to the rare-unit lottery first and then to
			// CreateEnemyDataList, which also adds jobs to it.
			HashSet<uint> excludedJobIDSet = new HashSet<uint>();
			// 固有敵Unitリストを作る
			WarFieldMasterEntry fieldMasterEntry = TeldaRel.Transaction.Dao.GetInstance<WarFieldMaster>().GetEntry<WarFieldMasterEntry>(chainMapData.WarFieldID);
			// The field's weather is the key into the rare-unit spawn-rate map.
			byte weather = fieldMasterEntry.Weather;
			// Rare units are drawn before the regular units, and both calls receive the same
			// excludedJobIDSet instance.
			List<UserWarFieldChainDataEntry.EnemyUnitData> rareEnemyUnitDataList = CreateRareUnitEnemyDataList(chainMapData.MapGroup, weather, chainSetting.RareUnitSetting, levelCalculator, playerDeckTotalLife, excludedJobIDSet);
			// 敵Unitリストを作る
			List<UserWarFieldChainDataEntry.EnemyUnitData> enemyUnitDataList = CreateEnemyDataList(enemyUnitSetID, levelCalculator, playerDeckTotalLife, battleNum, excludedJobIDSet);
			// The main unit is chosen only among regular units, before area placement, so rare
			// units are never main.
			UserWarFieldChainDataEntry.EnemyUnitData mainEnemyUnitData = SelectRandomMaxRarityUnit(enemyUnitDataList);
			if (mainEnemyUnitData != null)
			{
				mainEnemyUnitData.IsMainUnit = true;
			}
			
			// レア敵Unitの UnitID を修正する
			byte currentMaxUnitID = enemyUnitDataList.Count > 0 ? enemyUnitDataList.Max(enemyUnitData => enemyUnitData.UnitID) : (byte)0;
			// This runs before SetupInitialAreaID, so RareUnitIDs also holds the IDs of rare units
			// that placement later drops for lack of areas.
			ArrangeUnitIDOfRareEnemyUnitDataList(rareEnemyUnitDataList, currentMaxUnitID);
			
			// 出現マスのエリアIDを設定する
			SetupInitialAreaID(enemyUnitDataList, rareEnemyUnitDataList, chainMapData.BossAreaID, chainMapData.EnemyAreaIDs);
			
			// Placement may have removed rare units, so the list can be empty here even if some
			// were drawn.
			if (rareEnemyUnitDataList.Count > 0) 
			{
				// レア敵Unitのデータを結合する
				enemyUnitDataList.AddRange(rareEnemyUnitDataList);
			}	
			
			// Regular units come first in the stored list, followed by the rare units.
			this.EnemyUnitDataList = enemyUnitDataList;
			this.PrepareEnemyUnitsState = PrepareEnemyUnitsStateType.Success;
			return enemyUnitDataList;
		}

		/// <summary>
		/// 敵Unitのリストから戦闘用の敵部隊セットを作る
		/// </summary>
		/// <returns>敵部隊セット</returns>
		/// <param name="enemyUnitDataList">敵Unitのリスト</param>
		public WarFieldEnemyUnitSet BuildEnemyUnitSet(List<UserWarFieldChainDataEntry.EnemyUnitData> enemyUnitDataList)
		{
			// Both lazily cached DAOs are read once up front; the enemy master is fetched fresh on
			// each call.
			WarFieldEnemyUnitMaster warFieldEnemyUnitMasterDao = this.WarFieldEnemyUnitMaster;
			WarFieldEnemyVariationMaster warFieldEnemyVariationMasterDao = this.WarFieldEnemyVariationMaster;
			WarFieldEnemyMaster warFieldEnemyMasterDao = TeldaRel.Transaction.Dao.GetInstance<WarFieldEnemyMaster>();

			List<WarFieldEnemyUnitSet.ContentEnemyUnit> contentEnemyUnits = new List<WarFieldEnemyUnitSet.ContentEnemyUnit>();
			// A unit whose EnemyUnitID has no master entry is skipped, so the result can have
			// fewer units than the input.
			foreach (UserWarFieldChainDataEntry.EnemyUnitData enemyUnitData in enemyUnitDataList)
			{
				WarFieldEnemyUnitMasterEntry enemyUnitMasterEntry = warFieldEnemyUnitMasterDao.GetEntry<WarFieldEnemyUnitMasterEntry>(enemyUnitData.EnemyUnitID);
				if (enemyUnitMasterEntry == null)
				{
					continue;
				}

				// スロットIDごとの敵情報
				Dictionary<byte, UserWarFieldChainDataEntry.EnemyData> enemyDataBySlotID = enemyUnitData.Enemies.ToDictionary(enemyData => enemyData.SlotID);
				Dictionary<byte, WarFieldEnemyUnitSet.ContentEnemy> contentEnemies = new Dictionary<byte, WarFieldEnemyUnitSet.ContentEnemy>();
				// The master's slot map drives the loop, so each master slot gets a content enemy
				// even when the stored data has no entry for it.
				foreach (KeyValuePair<byte, WarFieldEnemyUnitMasterEntry.Enemy> entry in enemyUnitMasterEntry.EnemyMap)
				{
					byte slotID = entry.Key;
					uint enemyID = entry.Value.ID;
					uint lv = entry.Value.Lv;
					// Slots with no stored data keep the master's default level and get no
					// variation.
					uint variationID = 0;
					if (enemyDataBySlotID.ContainsKey(slotID))
					{
						// Stored levels are clamped again here against the enemy master's LvMax,
						// for example stored 60 with LvMax 50 gives 50.
						WarFieldEnemyMasterEntry enemyMasterEntry = warFieldEnemyMasterDao.GetEntry<WarFieldEnemyMasterEntry>(enemyID);
						uint lvMax = enemyMasterEntry.LvMax;
						UserWarFieldChainDataEntry.EnemyData enemyData = enemyDataBySlotID[slotID];
						// WarFieldEnemyMaster において設定されている最大 Lv を超えないように修正
						lv = System.Math.Min(lvMax, enemyData.Lv);
						variationID = enemyData.VariationID;
					}

					IWarFieldEnemyVariation variation = null;
					// A variation is looked up only for a real enemy (ID not 0) with a stored
					// variation ID; otherwise null is passed.
					if (enemyID != 0 && variationID != 0)
					{
						variation = warFieldEnemyVariationMasterDao.GetEntry<WarFieldEnemyVariationMasterEntry>(variationID);
					}
					contentEnemies.Add(slotID, new WarFieldEnemyUnitSet.ContentEnemy(enemyID, lv, variation));
				}
				// Unit ID, main flag, start area and spawn round come from the stored data, while
				// the slot contents are rebuilt from the master as above.
				contentEnemyUnits.Add(new WarFieldEnemyUnitSet.ContentEnemyUnit(
					enemyUnitData.UnitID,
					enemyUnitMasterEntry,
					enemyUnitData.IsMainUnit,
					enemyUnitData.InitialAreaID,
					enemyUnitData.SpawnRound,
					contentEnemies
				));
			}
			WarFieldEnemyUnitSet enemyUnitSet = new WarFieldEnemyUnitSet(contentEnemyUnits);
			return enemyUnitSet;
		}

		#region EnemyUnitSetCondition
		/// <summary>
		/// Groups every set row by SetID on each call and returns the group for setID; the indexer
		/// throws KeyNotFoundException when no row has that SetID.
		/// </summary>
		private List<TEnemyUnitSet> FindEnemyUnitSetDataList(uint setID)
		{
			List<TEnemyUnitSet> unitSetDataList = this.UnitSetDataList;

			// SetID ごとに分ける
			Dictionary<uint, List<TEnemyUnitSet>> unitSetDataListBySetID = new Dictionary<uint, List<TEnemyUnitSet>>();
			// Rows keep their source order within each SetID group.
			unitSetDataList.ForEach(unitSetData => {
				if (!unitSetDataListBySetID.ContainsKey(unitSetData.SetID))
				{
					unitSetDataListBySetID.Add(unitSetData.SetID, new List<TEnemyUnitSet>());
				}
				unitSetDataListBySetID[unitSetData.SetID].Add(unitSetData);
			});

			List<TEnemyUnitSet> result = unitSetDataListBySetID[setID];
			return result;
		}

		/// <summary>
		/// レベルグループとチェインレベルに該当するチェインレベルのデータを取得する
		/// </summary>
		private TChainLevel GetChainLevelData(uint levelGroup, uint chainLevel)
		{
			List<TChainLevel> chainLevelDataList = this.ChainLevelDataList;
			// List.Find returns the first row matching both the level group and the chain level,
			// and the type's default value when none matches.
			TChainLevel targetChainLevelData = chainLevelDataList.Find(chainLevelData => chainLevelData.LevelGroup == levelGroup && chainLevelData.ChainLevel == chainLevel);
			return targetChainLevelData;
		}

		/// <summary>
		/// 与えられた条件リストを 現在のマップを考慮してフィルタリングする
		/// </summary>
		/// <returns>フィルせた後の条件リスト</returns>
		/// <param name="conditions">元の条件リスト</param>
		/// <param name="mapGroup">WarFieldChainMapMaster から選ばれたエントリの map_group の値</param>
		private List<TEnemyUnitSetCondition> FilterEnemyUnitSetConditionsByMapGroup(List<TEnemyUnitSetCondition> conditions, uint mapGroup)
		{
			// Keeps only conditions whose MapGroup equals the map entry's group exactly.
			System.Predicate<TEnemyUnitSetCondition> mapGroupPredicate = (condition => condition.MapGroup == mapGroup);
			List<TEnemyUnitSetCondition> result = conditions.FindAll(mapGroupPredicate);
			return result;
		}

		/// <summary>
		/// 与えられた条件リストを 現在のチェインレベルを考慮してフィルタリングする
		/// </summary>
		/// <returns>フィルせた後の条件リスト</returns>
		/// <param name="conditions">元の条件リスト</param>
		/// <param name="chainLevelData">現在のチェインレベルのデータ</param>
		private List<TEnemyUnitSetCondition> FilterEnemyUnitSetConditionsByChainLevel(List<TEnemyUnitSetCondition> conditions, TChainLevel chainLevelData)
		{
			// A condition passes when its rarity range lies inside the chain level's range and its
			// UnitNum is at least the level's MinUnitNum.
			System.Predicate<TEnemyUnitSetCondition> chainLevelPredicate = (
					condition =>
					{
						// Example: a level with rarity 2..4 and MinUnitNum 3 keeps a condition
						// with rarity 2..3 and UnitNum 3, and drops one with rarity 1..3 or
						// UnitNum 2.
						if (chainLevelData.MinRarity <= condition.MinRarity
						    && condition.MaxRarity <= chainLevelData.MaxRarity
						    && chainLevelData.MinUnitNum <= condition.UnitNum)
						{
							return true;
						}
						return false;
					}
			);
			List<TEnemyUnitSetCondition> result = conditions.FindAll(chainLevelPredicate);
			return result;
		}

		/// <summary>
		/// 与えられた条件リストを プレイヤーのクエストで発生した出現条件を考慮してフィルタリングする
		/// </summary>
		/// <returns>フィルせた後の条件リスト</returns>
		/// <param name="conditions">元の条件リスト</param>
		/// <param name="chainSetting">WarFieldChainMapMaster から選ばれたエントリの chain_setting の値</param>
		/// <param name="chainLevel">クエスト中の敵の部隊が変化するかどうかの変数</param>
		private List<TEnemyUnitSetCondition> FilterEnemyUnitSetConditionsByChainSetting(
				List<TEnemyUnitSetCondition> conditions,
				IWarFieldChainSetting chainSetting,
				uint chainLevel
		)
		{
			// 発生した出現条件リストを取り出す
			List<uint> clanIDs = chainSetting.ClanIDs;
			// Each of the three lists acts as a filter only when it is non-null and non-empty.
			List<byte> attributeIDs = chainSetting.AttributeIDs;
			List<int> abnormalStateIDs = chainSetting.AbnormalStateIDs;

			// 出現条件はチェインレベルが奇数の時だけ考慮する
			bool isCheckSpawnInterval = (chainLevel % 2) == 1;
			
			// Starts from the incoming list; each active filter below narrows the result of the
			// previous one.
			List<TEnemyUnitSetCondition> remainingConditions = conditions;
			
			// チェック必要の場合
			if (clanIDs != null && clanIDs.Count > 0 && isCheckSpawnInterval)
			{
				System.Predicate<TEnemyUnitSetCondition> clanPredicate = (
					condition =>
					{
						// While the clan filter is active, a condition without a clan is always
						// dropped.
						if (condition.Clan.HasValue == false)
						{
							return false;
						}
						uint targetClanID = condition.Clan.Value;
						// Passes when the condition's single clan appears anywhere in the chain
						// setting's clan list.
						List<uint> foundClanIDs = clanIDs.FindAll(clanID => clanID == targetClanID);
						return foundClanIDs.Count > 0;
					}
				);
				remainingConditions = remainingConditions.FindAll(clanPredicate);
			}
			
			// チェック必要の場合
			if (attributeIDs != null && attributeIDs.Count > 0 && isCheckSpawnInterval)
			{
				System.Predicate<TEnemyUnitSetCondition> attributePredicate = (
					condition =>
					{
						// While the attribute filter is active, a condition with no attribute set
						// is dropped.
						if (condition.AttributeSet == null)
						{
							return false;
						}
						HashSet<byte> targetAttributeSet = condition.AttributeSet;
						// Passes when at least one attribute ID from the chain setting is in the
						// condition's set; for example, setting {2, 5} and condition {5, 7} pass.
						List<byte> foundAttributeIDs = attributeIDs.FindAll(attributeID => targetAttributeSet.Contains(attributeID));
						return foundAttributeIDs.Count > 0;
					}
				);
				remainingConditions = remainingConditions.FindAll(attributePredicate);
			}
			
			// チェック必要の場合
			if (abnormalStateIDs != null && abnormalStateIDs.Count > 0 && isCheckSpawnInterval)
			{
				System.Predicate<TEnemyUnitSetCondition> abnormalStatePredicate = (
					condition =>
					{
						// While the abnormal-state filter is active, a condition with no
						// abnormal-state set is dropped.
						if (condition.AbnormalStateSet == null)
						{
							return false;
						}
						HashSet<int> targetAbnormalStateSet = condition.AbnormalStateSet;
						// Passes when at least one of the setting's abnormal-state IDs is in the
						// condition's set.
						List<int> foundAbnormalStateIDs = abnormalStateIDs.FindAll(abnormalStateID => targetAbnormalStateSet.Contains(abnormalStateID));
						return foundAbnormalStateIDs.Count > 0;
					}
				);
				remainingConditions = remainingConditions.FindAll(abnormalStatePredicate);
			}
			
			// On even chain levels, or when all three lists are empty, this is the incoming list
			// unchanged.
			return remainingConditions;
		}
		#endregion

		#region Enemy
		/// <summary>
		/// Builds up to maxUnitNum regular units from the set's rows in random order, allowing at
		/// most one unit per job, and adds every job it uses to excludedJobIDSet.
		/// </summary>
		private List<UserWarFieldChainDataEntry.EnemyUnitData> CreateEnemyDataList(
			uint enemyUnitSetID,
			EnemyLevelCalculator levelCalculator,
			int playerDeckTotalLife,
			int maxUnitNum,
			HashSet<uint> excludedJobIDSet
		)
		{
			List<UserWarFieldChainDataEntry.EnemyUnitData> enemyUnitDataList = new List<UserWarFieldChainDataEntry.EnemyUnitData>();
			
			List<WarFieldEnemyUnitMasterEntry> enemyUnitMasterEntryList = new List<WarFieldEnemyUnitMasterEntry>();
			// Kept parallel to enemyUnitMasterEntryList: index i of both lists comes from the same
			// set row.
			List<byte> unitIDList = new List<byte>();

			// どの敵 Unit を出現させるかは出現条件の SetID にひも付いた敵 Unit のリストの中からランダムに決まる
			List<TEnemyUnitSet> unitSetDataList = FindEnemyUnitSetDataList(enemyUnitSetID);
			// ランダムで敵 Unit を取り出す
			List<TEnemyUnitSet> shuffledUnitSetDataList = unitSetDataList.OrderBy(unitSetData => UnityEngine.Random.Range(0.0f, 1.0f)).ToList();

			byte maxUnitID = 0;
			foreach (TEnemyUnitSet enemyUnitSetData in shuffledUnitSetDataList)
			{
				byte unitID = enemyUnitSetData.UnitID;
				uint enemyUnitID = enemyUnitSetData.EnemyUnitID;
				// WarFieldEnemyUnitMaster から対応した敵 Unit の情報を取り出す
				WarFieldEnemyUnitMasterEntry enemyUnitMasterEntry = WarFieldEnemyUnitMaster.GetEntry<WarFieldEnemyUnitMasterEntry>(enemyUnitID);
				// Rows whose enemy unit has no master entry are dropped before the job mapping,
				// and their UnitIDs go with them.
				if (enemyUnitMasterEntry == null)
				{
					continue;
				}
				enemyUnitMasterEntryList.Add(enemyUnitMasterEntry);
				unitIDList.Add(unitID);
				if (maxUnitID < unitID)
				{
					maxUnitID = unitID;
				}
			}
			
			// job_id ごとの固有 unit を取得する
			JobIDMappingCreator jobIDMappingCreator = new JobIDMappingCreator();
			// The mapping is built only from the candidates found here; the two maps it exposes
			// are read below as job-to-units and unit-to-jobs.
			jobIDMappingCreator.Process(enemyUnitMasterEntryList);
			Dictionary<uint, HashSet<uint>> enemyUnitIDSetByJobID = jobIDMappingCreator.EnemyUnitIDSetByJobID;
			Dictionary<uint, HashSet<uint>> jobIDSetByEnemyUnitID = jobIDMappingCreator.JobIDSetByEnemyUnitID;
			
			
			// 排除する enemyUnitID の集合
			HashSet<uint> excludedEnemyUnitIDSet = new HashSet<uint>();
			// excludedJobIDSet already holds the rare units' jobs. Each enemy unit with such a job
			// is blocked, and that unit's other jobs are added to the set too. The set is the
			// caller's and is changed during the loop, so a copy of it is enumerated.
			foreach(uint excludedJobID in new List<uint>(excludedJobIDSet))
			{
				if (enemyUnitIDSetByJobID.ContainsKey(excludedJobID))
				{
					HashSet<uint> enemyUnitIDSet = enemyUnitIDSetByJobID[excludedJobID];
					foreach(uint excludedEnemyUnitID in enemyUnitIDSet)
					{
						excludedEnemyUnitIDSet.Add(excludedEnemyUnitID);
						if (jobIDSetByEnemyUnitID.ContainsKey(excludedEnemyUnitID))
						{
							HashSet<uint> jobIDSet = jobIDSetByEnemyUnitID[excludedEnemyUnitID];
							foreach(uint jobID in jobIDSet)
							{
								excludedJobIDSet.Add(jobID);
							}
						}
					}
				}
			}

			// Advances only for kept units, so unit IDs are handed out in list order to the units
			// that survive.
			int unitIDListIndex = 0;
			for (int i = 0; i < enemyUnitMasterEntryList.Count; i++)
			{
				WarFieldEnemyUnitMasterEntry enemyUnitMasterEntry = enemyUnitMasterEntryList[i];
				uint enemyUnitID = enemyUnitMasterEntry.ID;
				// 排除する enemyUnitID であれば飛ばす
				if (excludedEnemyUnitIDSet.Contains(enemyUnitID))
				{
					continue;
				}
				
				// Example: candidates with UnitIDs 3, 5 and 7 where the second is excluded give
				// the kept units IDs 3 and 5.
				byte unitID = unitIDList[unitIDListIndex];
				// これが敵 Unit 情報
				UserWarFieldChainDataEntry.EnemyUnitData enemyUnitData = CreateEnemyData(
					unitID,
					enemyUnitMasterEntry,
					levelCalculator,
					playerDeckTotalLife,
					false,
					0,
					null
				);
				enemyUnitDataList.Add(enemyUnitData);
				unitIDListIndex++;
				
				// 排除リスト作り
				if (jobIDSetByEnemyUnitID.ContainsKey(enemyUnitID))
				{
					HashSet<uint> jobIDSet = jobIDSetByEnemyUnitID[enemyUnitID];
					foreach(uint jobID in jobIDSet)
					{
						excludedJobIDSet.Add(jobID);
						if (enemyUnitIDSetByJobID.ContainsKey(jobID))
						{
							HashSet<uint> enemyUnitIDSet = enemyUnitIDSetByJobID[jobID];
							foreach(uint excludedEnemyUnitID in enemyUnitIDSet)
							{
								excludedEnemyUnitIDSet.Add(excludedEnemyUnitID);
							}
						}
					}
				}

				// The cap is checked only after a unit is added, so an empty candidate list or
				// full exclusion simply ends with fewer units.
				if (enemyUnitDataList.Count >= maxUnitNum) 
				{
					break;
				}
			}
			
			return enemyUnitDataList;
		}

		/// <summary>
		/// Rolls up to MaxSpawn times at the weather's spawn rate and returns rare units numbered
		/// 1, 2, ... in draw order; the numbers are replaced later by
		/// ArrangeUnitIDOfRareEnemyUnitDataList.
		/// </summary>
		private List<UserWarFieldChainDataEntry.EnemyUnitData> CreateRareUnitEnemyDataList(
			uint mapGroup,
			byte weather,
			IWarFieldChainRareUnitSetting rareUnitSetting,
			EnemyLevelCalculator levelCalculator,
			int playerDeckTotalLife,
			HashSet<uint> excludedJobIDSet
		)
		{
			uint maxSpawn = rareUnitSetting.MaxSpawn;
			int maxSpawnRound = (int)rareUnitSetting.MaxSpawnRound;
			// 天気 => 出現率
			Dictionary<byte, float> spawnRateMap = rareUnitSetting.SpawnRateMap;
			
			List<UserWarFieldChainDataEntry.EnemyUnitData> rareEnemyUnitDataList = new List<UserWarFieldChainDataEntry.EnemyUnitData>();

			// No rare units when the weather has no rate entry, MaxSpawn is 0 or MaxSpawnRound is
			// not positive.
			if (spawnRateMap.ContainsKey(weather) == false || maxSpawn == 0 || maxSpawnRound <= 0)
			{
				return rareEnemyUnitDataList;
			}
			
			float spawnRate = spawnRateMap[weather];
			
			if (spawnRate <= 0)
			{
				return rareEnemyUnitDataList;
			}

			// 出現レア敵Unitのunit_idリスト
			List<byte> rareEnemyUnitIDList = new List<byte>();
			byte currentUnitID = 0;
			// The lottery receives the shared job-exclusion set that CreateEnemyDataList reads
			// afterwards.
			RareUnitLottery rareUnitLottery = new RareUnitLottery(mapGroup, excludedJobIDSet);
			// maxSpawn 回レア敵Unitを生成する
			for (uint i = 1; i <= maxSpawn; i++)
			{
				// The float Random.Range includes both ends, so a rate of 0.3 passes on draws from
				// 0.0 to 0.3 inclusive, and a rate of 1.0 or more always passes.
				float randomRate = UnityEngine.Random.Range(0.0f, 1.0f);
				// 出現率チェック
				if (randomRate <= spawnRate || spawnRate >= 1.0f)
				{
					WarFieldChainRareUnitMasterEntry rareUnitMasterEntry = rareUnitLottery.Draw();
					// An empty draw only uses up that roll; the loop still runs MaxSpawn times.
					if (rareUnitMasterEntry == null)
					{
						continue;
					}
					uint enemyUnitID = rareUnitMasterEntry.EnemyUnitID;
					WarFieldEnemyUnitMasterEntry enemyUnitMaster = WarFieldEnemyUnitMaster.GetEntry<WarFieldEnemyUnitMasterEntry>(enemyUnitID);
					// A rare entry pointing at a missing enemy unit is logged and skipped without
					// using up a unit ID.
					if (enemyUnitMaster == null) 
					{
						Debug.LogWarning("enemyUnitMaster is null: rareUnitMasterEntry=" + rareUnitMasterEntry);
						continue;
					}
					
					// unit_id は 1 から順にふっていく
					currentUnitID++;
					byte unitID = currentUnitID;
					
					// The integer Random.Range excludes its upper bound, so MaxSpawnRound 3 yields
					// a round of 1, 2 or 3.
					uint spawnRound = (uint)UnityEngine.Random.Range(1, maxSpawnRound + 1);
					// レア敵 Unit 情報を作る
					UserWarFieldChainDataEntry.EnemyUnitData rareEnemyUnitData = this.CreateEnemyData(
						unitID, 
						enemyUnitMaster, 
						levelCalculator,
						playerDeckTotalLife,
						false, 
						0, 
						spawnRound
					);
					
					rareEnemyUnitDataList.Add(rareEnemyUnitData);
					rareEnemyUnitIDList.Add(unitID);
				}
			}
			
			return rareEnemyUnitDataList;
		}

		/// <summary>
		/// 敵Unitの詳細データを作る
		/// </summary>
		/// <param name="unitID">敵Unit ID</param>
		/// <param name="enemyUnitMaster">敵Unitマスター情報</param>
		/// <param name="levelCalculator">敵のLv算出の計算機</param>
		/// <param name="playerDeckTotalLife">プレイヤーの部隊合計体力</param>
		/// <param name="isMainUnit">敵ボスかどうか</param>
		/// <param name="initialAreaID">敵Unitのスタートエリア</param>
		/// <param name="spawnRound">敵の出現ラウンド</param>
		private UserWarFieldChainDataEntry.EnemyUnitData CreateEnemyData(
			byte unitID, 
			WarFieldEnemyUnitMasterEntry enemyUnitMaster,
			EnemyLevelCalculator levelCalculator,
			int playerDeckTotalLife,
			bool isMainUnit,
			uint initialAreaID,
			uint? spawnRound
		)
		{
			// Fetched on each call; used to read each enemy's LvMax.
			WarFieldEnemyMaster warFieldEnemyMasterDao = TeldaRel.Transaction.Dao.GetInstance<WarFieldEnemyMaster>();
			// enemy.id は 0 の場合もある
			List<byte> slotIDs = GetValidSlotIDs(enemyUnitMaster);
			// The calculator returns levels keyed by slot ID; slots missing from its result keep
			// the master default below.
			Dictionary<byte, uint> chainLevelByEnemySlotId =  levelCalculator.Calculate(slotIDs, playerDeckTotalLife);			
			
			// 敵たちの情報を作る
			List<UserWarFieldChainDataEntry.EnemyData> enemies = new List<UserWarFieldChainDataEntry.EnemyData>();	
			// Every master slot gets an EnemyData entry, including slots whose enemy ID is 0.
			foreach (KeyValuePair<byte, WarFieldEnemyUnitMasterEntry.Enemy> entry in enemyUnitMaster.EnemyMap)
			{
				uint enemyID = entry.Value.ID;
				byte slotID = entry.Key;
				uint lv = entry.Value.Lv;

				// マスターでデフォルトに設定されているよりも高い Lv になる場合がある
				if (chainLevelByEnemySlotId.ContainsKey(slotID))
				{
					lv = chainLevelByEnemySlotId[slotID];
				}

				WarFieldEnemyMasterEntry enemyMasterEntry = warFieldEnemyMasterDao.GetEntry<WarFieldEnemyMasterEntry>(enemyID);
				// Example: a calculated level of 45 with LvMax 40 becomes 40, and a default of 10
				// with LvMax 40 stays 10.
				uint lvMax = enemyMasterEntry.LvMax;
				// WarFieldEnemyMaster において設定されている最大 Lv を超えないように修正
				lv = System.Math.Min(lv, lvMax);

				// The variation is looked up after clamping, so it matches the final level.
				uint variationID = this.GetEnemyVariationID(enemyID, lv);

				UserWarFieldChainDataEntry.EnemyData enemyData = new UserWarFieldChainDataEntry.EnemyData(slotID, lv, variationID);
				enemies.Add(enemyData);
			}
			// The unit's enemy-unit ID comes from the master entry, while the unit ID, main flag,
			// area and spawn round come from the caller.
			UserWarFieldChainDataEntry.EnemyUnitData retEnemyUnitData = new UserWarFieldChainDataEntry.EnemyUnitData(enemyUnitMaster.ID, unitID, isMainUnit, initialAreaID, spawnRound, enemies);
			return retEnemyUnitData;
		}

		/// <summary>
		/// Slots whose enemy ID is 0 are left out, so a unit with only such slots yields an empty
		/// list.
		/// </summary>
		private List<byte> GetValidSlotIDs(WarFieldEnemyUnitMasterEntry enemyUnitMaster)
		{
			List<byte> retSlotIDs = new List<byte>();
			
			// enemy.id は 0 の場合もある
			foreach (KeyValuePair<byte, WarFieldEnemyUnitMasterEntry.Enemy> entry in enemyUnitMaster.EnemyMap)
			{
				uint enemyID = entry.Value.ID;
				byte slotID = entry.Key;
				if (enemyID != 0)
				{
					retSlotIDs.Add(slotID);
				}
			}
			return retSlotIDs;
		}


		/// <summary>
		/// WarfieldEnemyIDとLvから、WarfieldEnemyVariationのIDを返す.
		/// 敵が配置されていなかったり(dummy_xが入っている)、
		/// 該当のLvが無い場合などは0を返す
		/// </summary>
		/// <returns>Warfield Enemy VariationのID</returns>
		/// <param name="enemyID">WarFieldEnemy ID</param>
		/// <param name="lv">WarFieldEnemy Variation Lv</param>		
		private uint GetEnemyVariationID(uint enemyID, uint lv)
		{
			uint retID = 0;
			// Enemy ID 0 skips the lookup and yields variation 0.
			if (enemyID != 0)
			{
				// enemyID があり、該当する variation が存在する場合は
				// variation_id が入る
				WarFieldEnemyVariationMasterEntry warfieldEnemyVariationEntry = 
											this.WarFieldEnemyVariationMaster.FindByWarFieldEnemyIDAndLv(
																WarFieldEnemyID: enemyID,
																Lv: lv
																);
				// No variation row for this enemy at this exact level also yields 0.
				if (warfieldEnemyVariationEntry != null) 
				{
					retID = warfieldEnemyVariationEntry.ID;
				}
			}
			return retID;
			
		}
		#endregion

		/// <summary>
		/// 敵Unitとレア敵Unitの出現エリアを設定する。
		/// 割り当てるエリアが足りなかった Unit はリストから取り除く
		/// </summary>
		/// <param name="enemyUnitDataList">敵Unitのリスト</param>
		/// <param name="rareEnemyUnitDataList">レア敵Unitのリスト</param>
		/// <param name="mainUnitAreaID">敵ボスエリアID</param>
		/// <param name="enemyAreaIDs">敵出現エリアIDリスト</param>
		private void SetupInitialAreaID(
			List<UserWarFieldChainDataEntry.EnemyUnitData> enemyUnitDataList,
			List<UserWarFieldChainDataEntry.EnemyUnitData> rareEnemyUnitDataList,
			uint? mainUnitAreaID,
			List<uint> enemyAreaIDs
		)
		{
			// 0 以外のエリアIDをシャッフルする
			List<uint> remainingAreaIDs = new List<uint>(enemyAreaIDs)
				.Where(id => id != 0)
				.OrderBy(id => UnityEngine.Random.Range(0.0f, 1.0f))
				.ToList();
			// The shuffled lists are copies, but they hold the same unit objects, so setting
			// InitialAreaID here updates the caller's units.
			List<UserWarFieldChainDataEntry.EnemyUnitData> shuffledEnemyUnitDataList = enemyUnitDataList.OrderBy(unitData => UnityEngine.Random.Range(0.0f, 1.0f)).ToList();
			List<UserWarFieldChainDataEntry.EnemyUnitData> shuffledRareEnemyUnitDataList = rareEnemyUnitDataList.OrderBy(unitData => UnityEngine.Random.Range(0.0f, 1.0f)).ToList();

			List<UserWarFieldChainDataEntry.EnemyUnitData> removeEnemyUnitDataList = new List<UserWarFieldChainDataEntry.EnemyUnitData>();
			List<UserWarFieldChainDataEntry.EnemyUnitData> removeRareEnemyUnitDataList = new List<UserWarFieldChainDataEntry.EnemyUnitData>();

			// 敵ボスは敵ボスエリアに、それ以外は空いているエリアに配置する
			shuffledEnemyUnitDataList.ForEach(enemyUnitData => {
				// The main unit goes to the boss area without using up a pool area; with no boss
				// area it draws from the pool like the others.
				if (enemyUnitData.IsMainUnit && mainUnitAreaID.HasValue)
				{
					enemyUnitData.InitialAreaID = mainUnitAreaID.Value;
				}
				else if (remainingAreaIDs.Count > 0)
				{
					enemyUnitData.InitialAreaID = remainingAreaIDs[0];
					remainingAreaIDs.RemoveAt(0);
				}
				else
				{
					// Regular units that find the pool empty are marked 0 here and handled again
					// in the third pass.
					enemyUnitData.InitialAreaID = 0;
				}
			});

			// レア敵Unitを空いているエリアに配置する
			shuffledRareEnemyUnitDataList.ForEach(enemyUnitData => {
				// Rare units draw only from areas the regular units have not already taken, and
				// are dropped when none are left.
				if (remainingAreaIDs.Count > 0)
				{
					enemyUnitData.InitialAreaID = remainingAreaIDs[0];
					remainingAreaIDs.RemoveAt(0);
				}
				else
				{
					removeRareEnemyUnitDataList.Add(enemyUnitData);
				}
			});

			// エリアが決まっていない敵Unitを配置する
			shuffledEnemyUnitDataList.ForEach(enemyUnitData => {
				// Any unit still at 0 is given a pool area if one remains, and otherwise it is
				// queued for removal.
				if (enemyUnitData.InitialAreaID == 0)
				{
					if (remainingAreaIDs.Count > 0)
					{
						enemyUnitData.InitialAreaID = remainingAreaIDs[0];
						remainingAreaIDs.RemoveAt(0);
					}
					else
					{
						removeEnemyUnitDataList.Add(enemyUnitData);
					}
				}
			});

			// Removal happens on the caller's lists, so PrepareEnemyUnits sees the shortened
			// lists.
			removeEnemyUnitDataList.ForEach(enemyUnitData => {
				enemyUnitDataList.Remove(enemyUnitData);
			});
			removeRareEnemyUnitDataList.ForEach(enemyUnitData => {
				rareEnemyUnitDataList.Remove(enemyUnitData);
			});
		}
		
		/// <summary>
		/// レア敵Unitのunit_idを、現在出現予定の最大unit_idの次から付け直す
		/// </summary>
		/// <param name="rareEnemyUnitDataList">出現させるレア敵Unit</param>
		/// <param name="currentMaxUnitID">現在出現予定の最大unit_id</param>
		private void ArrangeUnitIDOfRareEnemyUnitDataList(
			List<UserWarFieldChainDataEntry.EnemyUnitData> rareEnemyUnitDataList,
			byte currentMaxUnitID
		)
		{
			// Replaces RareUnitIDs on each call; an empty rare list leaves it empty, not null.
			this.RareUnitIDs = new List<byte>();
			// レア敵Unitに順に unit_id を振る
			rareEnemyUnitDataList.ForEach(rareEnemyUnitData => {
				// Example: with current max 4 and two rare units, they get IDs 5 and 6 in list
				// order.
				currentMaxUnitID++;
				rareEnemyUnitData.UnitID = currentMaxUnitID;
				this.RareUnitIDs.Add(rareEnemyUnitData.UnitID);
			});
		}

		/// <summary>
		/// 敵Unitのスタートエリアを計算する
		/// </summary>
		/// <returns>スタートエリアID</returns>
		/// <param name="unitID">敵Unit ID</param>
		/// <param name="isMainUnit">敵ボスかどうか</param>
		/// <param name="mainUnitAreaID">敵ボスエリアID</param>
		/// <param name="enemyAreaIDs">敵出現エリアIDリスト</param>
		private uint CalcInitialAreaID(
			byte unitID,
			bool isMainUnit,
			uint? mainUnitAreaID,
			List<uint> enemyAreaIDs
		)
		{
			// The main unit takes the boss area when there is one; otherwise an area is picked at
			// random from the list.
			uint initialAreaID = 0;
			if (isMainUnit && mainUnitAreaID.HasValue)
			{
				initialAreaID = mainUnitAreaID.Value;
			}
			else
			{
				// The integer Random.Range excludes its upper bound, so any index into the list
				// can be picked.
				initialAreaID = enemyAreaIDs[UnityEngine.Random.Range(0, enemyAreaIDs.Count)];
			}
			return initialAreaID;
		}
		
		/// <summary>
		/// 敵Unitの最大レアリティのUnitをランダムで選ぶ
		/// </summary>
		/// <returns>最大レアリティのUnit</returns>
		/// <param name="enemyUnitDataList">敵に設定された全てのUnitのリスト</param>
		private UserWarFieldChainDataEntry.EnemyUnitData SelectRandomMaxRarityUnit(
			List<UserWarFieldChainDataEntry.EnemyUnitData> enemyUnitDataList
		)
		{
			// Rarity is judged by the leader only, the enemy in slot 1 of each unit's master
			// entry.
			WarFieldEnemyUnitMaster warFieldEnemyUnitMasterDao = TeldaRel.Transaction.Dao.GetInstance<WarFieldEnemyUnitMaster>();
			WarFieldEnemyMaster warFieldEnemyMasterDao = TeldaRel.Transaction.Dao.GetInstance<WarFieldEnemyMaster>();

			// 隊長のスロットID
			const byte mainCharacterSlot = 1;
			
			// 最大レアリティ
			uint maxRarity = 0;
			
			List<UserWarFieldChainDataEntry.EnemyUnitData> maxRarityUnits = new List<UserWarFieldChainDataEntry.EnemyUnitData>();
			enemyUnitDataList.ForEach(enemyUnitData => {
				// 敵Unitのデータを取り出す
				WarFieldEnemyUnitMasterEntry warFieldEnemyUnitEntry = warFieldEnemyUnitMasterDao.GetEntry<WarFieldEnemyUnitMasterEntry>(enemyUnitData.EnemyUnitID);
				
				// 隊長のスロットIDの情報を取り出す
				if (warFieldEnemyUnitEntry != null && warFieldEnemyUnitEntry.EnemyMap.ContainsKey(mainCharacterSlot))
				{
					WarFieldEnemyUnitMasterEntry.Enemy mainCharacter = warFieldEnemyUnitEntry.EnemyMap[mainCharacterSlot];
					// 隊長の情報を取り出す
					WarFieldEnemyMasterEntry warFieldEnemyEntry = warFieldEnemyMasterDao.GetEntry<WarFieldEnemyMasterEntry>(mainCharacter.ID);
					
					// Ties are kept together and a higher rarity starts a new list; leader
					// rarities 3, 5, 5 leave the two rarity-5 units.
					if (warFieldEnemyEntry.Rarity >= maxRarity)
					{
						if (warFieldEnemyEntry.Rarity > maxRarity)
						{
							// 最大レアリティを更新する
							maxRarity = warFieldEnemyEntry.Rarity;
							maxRarityUnits = new List<UserWarFieldChainDataEntry.EnemyUnitData>();
						}
						maxRarityUnits.Add(enemyUnitData);
					}
				}
			});
			UserWarFieldChainDataEntry.EnemyUnitData selectedUnit = null;
			// Returns null when no unit qualified, for example with an empty input list, and then
			// no unit is marked as main.
			if (maxRarityUnits.Count > 0) 
			{
				// 最大レアリティのUnitからランダムで選出する
				selectedUnit = maxRarityUnits[UnityEngine.Random.Range(0, maxRarityUnits.Count)];
			}
			return selectedUnit;
		}
	}
}
