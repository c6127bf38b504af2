/*
 * Shared behaviour for computer-controlled sides: automatic unit actions and reinforcement
 * spawning. Reinforcements come from event masters of type 202, triggered by round, by capture of
 * a user-owned area, by a unit change, or by a special area turning off. Other units wait on a
 * standby component for a given round. Every spawn goes through SpawnReinforcement, which updates
 * the event process count, raises the action count and waits for the dispatched spawn command
 * before the unit occupies its area. Skipping battles is always reported as enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using Landetix.GameComponent.WarField.Model.Algorithm;
using Landetix.GameComponent.WarField.Model.Command;
using Landetix.GameComponent.WarField.Model.Unit;

namespace Landetix.GameComponent.WarField.Model.Player {

	/// <summary>
	/// 敵プレイヤー、及び、味方プレイヤーのディスクリプタクラスです。
	/// </summary>
	public abstract class NonUserBase : PlayerBase {

		protected NonUserBase() {
		}
		/// <summary>
		/// 移動経路探索ヘルパ
		/// </summary>
		protected AreaPathFinder areaPathFinder;
		 
		/// <summary>
		/// The getter always returns true, and any value set is discarded.
		/// </summary>
		public override bool SkipBattleEnabled {
			get {
				return true;
			}
			set {
			}
		}

		/// <summary>
		/// 初期化関数
		/// 初期化処理はこの関数で行います。
		/// </summary>
		/// <param name="side">陣営</param>
		/// <param name="deck">山札</param>
		/// <param name="warFieldEventMasters">イベントマスタ情報の一覧</param>
		/// <param name="userWarFieldEventPreLotDataList">ユーザーの事前抽選イベント情報の一覧</param>
		/// <param name="userWarFieldEventTriggerLotDataList">ユーザーの発動型抽選イベント情報の一覧</param>
		/// <param name="masterSide">一括操作要求を提供する対象</param>
		public void Initialize(
			uint side, 
			Deck.NonUserBase deck,
			List<WarFieldEventMasterEntry> warFieldEventMasters,
			List<UserWarFieldEventPreLotDataEntry> userWarFieldEventPreLotDataList,
			List<UserWarFieldEventTriggerLotDataEntry> userWarFieldEventTriggerLotDataList,
			uint? masterSide = null 
		) {
			// Base setup runs first. Then the deck is attached and the skill and reserved-loot
			// lists start out empty.
			this.Initialize(side, warFieldEventMasters, userWarFieldEventPreLotDataList, userWarFieldEventTriggerLotDataList, masterSide);
			this.Deck = deck;
			this.skills = new List<ISkill>();
			this.reservedLoots = new List<ILootModel>();
		}

		/// <summary>
		/// 関連のあるオブジェクトを参照する必要のある処理を記述する。 
		/// </summary>
		/// <param name="warField">陣形の参照クラス</param>
		/// <param name="chainData">チェインデータ</param>
		public override void PostInitialize(IWarField warField, Landetix.GameComponent.WarField.Model.Chain.WarFieldChainData chainData) {
			base.PostInitialize(warField, chainData);
			// Both sides derived from this class act automatically, and the count of actions taken
			// starts at zero.
			this.IsAuto = true;
			this.CurrentActionCount = 0;
		}

		/// <summary>
		/// ターン開始時に発生する処理を記述します。 <br />
		/// PlayerBaseから継承した敵・味方プレイヤー特有の処理があります。
		/// </summary>
		/// <returns>終了するまで繰り返されます</returns>
		public override IEnumerator ProcessBeginningOfTurn() {
			
			/* 共通処理 */
			IEnumerator baseRoutine = base.ProcessBeginningOfTurn();
			while (baseRoutine.MoveNext()) {
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// ユニットアクションのメイン処理(攻撃・待機)
		/// </summary>
		/// <returns>終了するまで繰り返されます</returns>
		public override IEnumerator ProcessMainOfUnitAction() {
			// 現在処理対象となるプレイヤーでない場合は処理しない
			if (this != this.WarField.GetCurrentPlayer()) {
				// Only the player whose turn it is acts. Any other player returns immediately.
				yield break;
			}
			
			Debug.Log("Process unit action of non-user player");
 			
			// 現在戦闘対象のユニットを取得
			IUnit unit = this.Deck.CurrentUnit;
			if (unit == null) {
				Debug.Log("No current unit.");
				// With no current unit there is nothing to run, so the routine ends after logging.
				yield break;
			}
			
			// ユニットアクション
			IEnumerator unitRoutine = unit.ProcessMainOfUnitAction();
			// The unit's own action routine is yielded step by step until it finishes.
			while (unitRoutine.MoveNext()) {
				yield return null;
			}
			yield break;
		}
		
		/// <summary>
		/// ターン開始時の処理内で呼び出される増援生成処理
		/// </summary>
		/// <returns>終了するまで繰り返されます</returns>
		protected override IEnumerator SpawnReinforcementsOnBeginningOfTurn() {
			uint round = this.WarField.CurrentRound;
			
			List<WarFieldEventMasterEntry> eventMasters = null;
			// Only events stored under type 202 are considered. An event is dropped once its
			// process count is above zero, so each one fires at most once through this path. The
			// rest must match the current round.
			if (this.warFieldEventMastersByType.ContainsKey(202)) {
				eventMasters = this.warFieldEventMastersByType[202].FindAll(each=> {
		
					// 事前抽選で実行回数が付与されている場合、その回数で処理をスキップする。
					if (this.warFieldEventProcessCountMap.ContainsKey(each.ID) && this.warFieldEventProcessCountMap[each.ID]>0) {
						return false;
					}

					return (each.Turn == round);
				});
			}
			if (eventMasters != null && eventMasters.Count > 0) {
				// 増援生成処理
				IEnumerator routine = this.SpawnReinforcements(eventMasters);
				while (routine.MoveNext()) {
					yield return null;
				}
			}
			
			// 待機状態の増援生成処理
			IEnumerator standbyRoutine = this.SpawnReinforcementsWithStandby(round);
			while (standbyRoutine.MoveNext()) {
				yield return null;
			}
		}

		/// <summary>
		/// 拠点確保時の増援生成処理
		/// </summary>
		/// <param name="area">対象となる拠点</param>
		/// <returns>終了するまで繰り返されます</returns>
		public override IEnumerator SpawnReinforcementsOnOccupyArea(IArea area) {
			// Only an area now owned by the user side triggers reinforcements.
			if (area == null || area.CurrentOwnerSide != Model.Side.User) {
				yield break;
			}
			uint areaID = area.ID;
			List<WarFieldEventMasterEntry> eventMasters = null;
			if (this.warFieldEventMastersByType.ContainsKey(202)) {
				eventMasters = this.warFieldEventMastersByType[202].FindAll(each=> {

					// 事前抽選で実行回数が付与されている場合、その回数で処理をスキップする。
					if (this.warFieldEventProcessCountMap.ContainsKey(each.ID) && this.warFieldEventProcessCountMap[each.ID] > 0) {
						return false;
					}

					// 占領した拠点のIDが含まれているか
					return (each.WarFieldAreaIDs.Find(eachAreaID => {
						return eachAreaID == areaID;
					}) != 0);
				});
			}
			if (eventMasters == null || eventMasters.Count == 0) {
				yield break;
			}
			IEnumerator routine = this.SpawnReinforcements(eventMasters);
			while (routine.MoveNext()) {
				yield return null;
			}
		}

		/// <summary>
		/// ユニットが切り替わった時の増援生成処理
		/// </summary>
		/// <param name="originEnemyUnit">元のユニット</param>
		/// <param name="changedEnemyUnit">変更後のユニット</param>
		/// <param name="eventMaster">対象のイベントマスタ情報</param>
		/// <returns>終了するまで繰り返されます</returns>
		public override IEnumerator SpawnReinforcementsOnChangeUnit(IUnit originEnemyUnit, IUnit changedEnemyUnit, WarFieldEventMasterEntry eventMaster) {
			Unit.NonUserBase nonUserUnit = changedEnemyUnit as Unit.NonUserBase;
			// Only non-user units can be spawned. Any other unit type ends the routine without
			// effect.
			if (nonUserUnit == null) {
				yield break;
			}
			// The replaced unit is kept visible while the spawn runs and cleared afterwards. The
			// new unit appears in the area it already holds, not in a chosen one.
			this.DisappearedUnit = originEnemyUnit;

			IEnumerator spawnReinforcementRoutine = this.SpawnReinforcement(nonUserUnit, nonUserUnit.CurrentArea, eventMaster);
			while (spawnReinforcementRoutine.MoveNext()) {
				yield return null;
			}
			// 処理毎のイベント終了処理
			this.DisappearedUnit = null;
			yield break;
		}

		/// <summary>
		/// ターン制限型特殊エリアが無効になった時の増援生成処理
		/// </summary>
		/// <param name="eventMaster">対象のイベントマスタ情報</param>
		/// <returns>終了するまで繰り返されます</returns>
		public override IEnumerator SpawnReinforcementsOnTurnOffSpecialArea(WarFieldEventMasterEntry eventMaster) {
			// The single event is wrapped in a list so it goes through the same rate and pre-lot
			// checks as other events.
			List<WarFieldEventMasterEntry> eventMasters = new List<WarFieldEventMasterEntry>();
			eventMasters.Add(eventMaster);
			IEnumerator spawnReinforcementRoutine = this.SpawnReinforcements(eventMasters);
			while (spawnReinforcementRoutine.MoveNext()) {
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// 増援生成処理
		/// </summary>
		/// <param name="eventMasters">イベントマスタ情報の一覧</param>
		/// <returns>終了するまで繰り返されます</returns>
		protected virtual IEnumerator SpawnReinforcements(List<WarFieldEventMasterEntry> eventMasters) {
			
			// ユニットとエネミーユニットのIDをDictionaryで紐づけ
			Dictionary<uint, Unit.NonUserBase> unitByEnemyUnitID = new Dictionary<uint, Unit.NonUserBase>();
			// Each deck unit is expected to be a Unit.NonUserBase with a distinct EnemeyUnitID,
			// because Dictionary.Add throws on a repeated key.
			this.Deck.Units.ForEach(unit => {
				Unit.NonUserBase nonUserUnit = unit as Unit.NonUserBase;
				unitByEnemyUnitID.Add(nonUserUnit.EnemeyUnitID, nonUserUnit);
			});

			// イベントマスタ情報の一覧から増援生成
			foreach (WarFieldEventMasterEntry eventMaster in eventMasters) {
				// Events naming no unit (ID 0), or a unit that is not in this deck, are skipped.
				if (eventMaster.WarFieldEnemyUnitID == 0 || !unitByEnemyUnitID.ContainsKey(eventMaster.WarFieldEnemyUnitID)) {
					continue;
				}
				// A pre-lot group takes precedence over Rate. Such an event fires only if its ID
				// was chosen in the pre-lottery, and with neither setting it always fires.
				if (eventMaster.PreLotGroup != null) {
					// 事前抽選で選ばれているかを確認
					if (!this.ValidPreLotEventIDSet.Contains(eventMaster.ID)) {
						continue;
					}
				} else if (eventMaster.Rate != null) {
					// 処理実行確率の判定
					float rate = Random.Range(0.0f, 1.0f);
					// 分母10000
					if (rate >= (float)eventMaster.Rate.Value * 0.0001f) {
						continue;
					}
				}

				// 確率計算と成功時に増援生成をかける（共通）
				Unit.NonUserBase unit = unitByEnemyUnitID[eventMaster.WarFieldEnemyUnitID];
				// 配置エリアの選択
				IArea selectedArea = this.SelectSpawnArea(unit.InitialAreaID);
				// If no area can be chosen, this event is passed over and the loop moves on to the
				// next.
				if (selectedArea != null) {
					IEnumerator spawnReinforcementRoutine = this.SpawnReinforcement(unit, selectedArea, eventMaster);
					while (spawnReinforcementRoutine.MoveNext()) {
						yield return null;
					}
				}
			}
			yield break;
		}

		/// <summary>
		/// 増援生成処理（待機状態の増援） 
		/// </summary>
		/// <param name="round">ラウンド</param>
		/// <returns>終了するまで繰り返されます</returns>
		private IEnumerator SpawnReinforcementsWithStandby(uint round) {
			// A unit is spawned here only if it carries a UnitSpawnStandby whose SpawnRound equals
			// the current round.
			foreach (IUnit unit in this.Deck.Units) {
				Unit.NonUserBase nonUserUnit = unit as Unit.NonUserBase;
				if (nonUserUnit == null) {
					continue;
				}
				UnitSpawnStandby unitSpawnStandby = nonUserUnit.GetComponent<UnitSpawnStandby>();
				if (unitSpawnStandby == null) {
					continue;
				}
				if (unitSpawnStandby.SpawnRound != round) {
					continue;
				}
				// The area chosen here can be null; then the unit is not spawned.
				IArea selectedArea = this.SelectSpawnArea(nonUserUnit.InitialAreaID);
				if (selectedArea == null) {
					continue;
				}
				// No event master is given, so no event process count is incremented for standby
				// spawns.
				IEnumerator spawnReinforcementRoutine = this.SpawnReinforcement(nonUserUnit, selectedArea, null);
				while (spawnReinforcementRoutine.MoveNext()) {
					yield return null;
				}
				
				// Removing the component after spawning stops the unit from being picked up again
				// by later checks.
				GameObject.Destroy(unitSpawnStandby);
			}
			yield break;
		}

		/// <summary>
		/// 増援の生成
		/// </summary>
		/// <param name="unit">ユニット</param>
		/// <param name="area">エリア</param>
		/// <param name="eventMaster">イベント情報</param>
		/// <returns>終了するまで繰り返されます</returns>
		private IEnumerator SpawnReinforcement(Unit.NonUserBase unit, IArea area, WarFieldEventMasterEntry eventMaster) {
			if (eventMaster != null) {
				// Raising the count is what makes the round and area filters skip this event from
				// then on.
				this.IncrementWarFieldEventProcessCount(eventMaster.ID);
			}
			unit.SpawnReinforcement(this, area);
			// The spawned unit's moves are added but capped at the side's initial count. With a
			// cap of 3 and a current count of 1, MaxMoveCount 1 gives 2, and a current count of 3
			// stays at 3.
			this.ActionCountPerTurn = System.Math.Min(
				this.WarField.GetInitialActionCountPerTurn(this.Side),
				this.ActionCountPerTurn + unit.MaxMoveCount
			);
			
			// 増援演出
			this.SpawningReinforcementUnit = unit;
			this.HandlingWarFieldEventMaster = eventMaster;
			bool completed = false;
			this.WarField.CommandDispatcher.Dispatch(CommandType.SpawningReinforcementUnit, this, delegate () {
				completed = true;
			});
			// The routine waits here, yielding each step, until the dispatcher invokes the
			// completion callback.
			while (!completed) {
				yield return null;
			}

			// Taking the area happens only after the spawn command has completed.
			IEnumerator completeSpawningReinforcementRoutine = unit.OccupyCurrentArea(null, true);
			while (completeSpawningReinforcementRoutine.MoveNext()) {
				yield return null;
			}

			this.SpawningReinforcementUnit = null;
			this.HandlingWarFieldEventMaster = null;
			yield break; 
		}

		/// <summary>
		/// 配置エリアの選択
		/// </summary>
		/// <param name="initialAreaID">配置されるエリアのID</param>
		/// <returns>配置可能エリア</returns>
		private IArea SelectSpawnArea(uint initialAreaID) {
			IArea selectedArea = null;
			List<IArea> vacateAreas = null;
			
			HashSet<IPlayer> opponentPlayerSet = new HashSet<IPlayer>();
			this.WarField.GetOpponentPlayersBySide(this.Side).ForEach(player => {
				opponentPlayerSet.Add(player);
			});

			// With an initial area set, that area is used if no opponent unit stands in it.
			// Otherwise the choice falls back to a random area with no opponent units that no
			// opponent owns. The special-area type is not checked here.
			if (initialAreaID > 0) {
				
				/** ユニットが重なっていないエリアの一覧 */ 
				List<IArea> vacateAreasWithoutOpponentUnit = this.WarField.Areas.FindAll(area => {
					return area.GetOpponentUnits(this).Count == 0;
				});
				
				/** 初期配置エリアを取得 */
				selectedArea = this.WarField.GetAreaByID(initialAreaID);

				// NOTE:対象エリアにユニットがおるようなら他をランダム(保険)
				if (!vacateAreasWithoutOpponentUnit.Contains(selectedArea)) {
					selectedArea = null;
					vacateAreas = vacateAreasWithoutOpponentUnit.FindAll(area => {
						return area.CurrentOwnerPlayer == null || !opponentPlayerSet.Contains(area.CurrentOwnerPlayer);
					});
				}
			} else {
				/** 配置可能なエリア一覧 */
				vacateAreas = this.WarField.Areas.FindAll(area =>
					(area.CurrentOwnerPlayer == null || !opponentPlayerSet.Contains(area.CurrentOwnerPlayer)) && 
					area.SpecialAreaType == SpecialAreaType.Normal
				);
			}

			// ユニットがいないエリアをランダムに選択する
			if (selectedArea == null && vacateAreas.Count > 0) {
				// The int overload excludes the upper bound, so the index stays within 0 to
				// Count-1.
				int random = Random.Range(0, vacateAreas.Count);
				selectedArea = vacateAreas[random];
			}

			return selectedArea;
		}

		/// <summary>
		/// 増援の情報
		/// </summary>
		protected class Reinforcement {

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="unit">ユニット</param>
			/// <param name="warFieldEventMaster">イベントマスタの情報</param>
			public Reinforcement(IUnit unit, WarFieldEventMasterEntry warFieldEventMaster) {
				// Pairs a unit with the event master that spawns it. Both values are fixed at
				// construction.
				this.Unit = unit;
				this.WarFieldEventMaster = warFieldEventMaster;
			}

			/// <summary>
			/// ユニット
			/// </summary>
			public IUnit Unit { get; private set; }

			/// <summary>
			/// イベントマスタの情報
			/// </summary>
			public WarFieldEventMasterEntry WarFieldEventMaster { get; private set; }
		}
	}
}
