/*
 * Sets up an automatically controlled allied side. It chooses which opponent unit to target first
 * in an area, builds a win condition from a stored type, and caps actions per turn by the number
 * of units on the field. Initialize must precede PostInitialize, which reads the stored
 * win-condition type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.Model.WarField;
using Landetix.GameComponent.WarField.Model.Algorithm;
using Landetix.GameComponent.WarField.Model.WinCondition;
using Landetix.GameComponent.WarField.Model.Deck;

namespace Landetix.GameComponent.WarField.Model.Player {

	/// <summary>
	/// 味方プレイヤークラス
	/// </summary>
	public class Friend : NonUserBase {
		
		/// <summary>
		/// 自動で行動させる味方ユニットの一次行動対象プレイヤーを取得する
		/// </summary>
		/// <returns>一次行動対象プレイヤー、なければNull</returns>
		/// <param name="area">対象のエリア</param> 
		public override IUnit SelectFirstOrderOpponentUnit(IArea area) {
			// The main unit is pushed to the end so that any other opponent unit is picked before
			// it. [Main, A, B] becomes [A, B, Main] and returns A, while [Main] alone returns
			// Main.
			List<IUnit> units = area.GetOpponentUnits(this);
			
			// An area with no opponent units gives null rather than an index error.
			if (units.Count == 0) {
				return null;
			}
			
			// メインユニットを最後尾に持ってくる
			IUnit mainUnit = units.Find(unit => {
				return unit.IsMainUnit;
			});
			if (mainUnit != null) {
				units.Remove(mainUnit);
				units.Add(mainUnit);
			}
			
			return units[0];
		}

		/// <summary>
		/// 味方陣営の勝利条件 
		/// </summary>
		private uint userWinConditionType;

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
		/// <param name="userWinConditionType">味方陣営の勝利条件種別</param>
		public void Initialize(
			uint side, 
			Deck.Friend deck, 
			List<WarFieldEventMasterEntry> warFieldEventMasters,
			List<UserWarFieldEventPreLotDataEntry> userWarFieldEventPreLotDataList,
			List<UserWarFieldEventTriggerLotDataEntry> userWarFieldEventTriggerLotDataList,
			uint? masterSide, 
			uint userWinConditionType
		) {
			// Unlike the enemy side, the master side is passed through here.
			this.Initialize(side, deck, warFieldEventMasters, userWarFieldEventPreLotDataList, userWarFieldEventTriggerLotDataList, masterSide);
			this.userWinConditionType = userWinConditionType;
		}

		/// <summary>
		/// 関連のあるオブジェクトを参照する必要のある処理を記述する。
		/// </summary>
		/// <param name="warField">陣形の参照クラス</param>
		/// <param name="chainData">チェインデータ</param>
		public override void PostInitialize(IWarField warField, WarFieldChainData chainData) {
			base.PostInitialize(warField, chainData);
			this.ResetActionCountPerTurn();
			// The condition is built from the stored type. If it is exactly OccupyHomeArea or
			// OccupyObjectiveArea, it is swapped for a NullWinCondition, so these two area-capture
			// goals give this side no win condition. Subclasses of them do not match this exact
			// type comparison.
			this.WinCondition = new WinConditionFactory().Create(this.userWinConditionType, this, this.WarField);
			System.Type winCondition = this.WinCondition.GetType();
			if (winCondition == typeof(OccupyHomeArea) || winCondition == typeof(OccupyObjectiveArea)) {
				this.WinCondition = new NullWinCondition(this, this.WarField);
			}
			(this.Deck as Deck.Friend).PostInitialize(warField, this, chainData);
		}	
		
		/// <summary>
		/// ターン開始時に発生する処理を記述します。<br />
		/// PlayerBaseから継承した味方プレイヤー特有の処理があります。
		/// </summary>
		/// <returns>終了するまで繰り返されます</returns>
		public override IEnumerator ProcessBeginningOfTurn() {

			/* 共通処理 */
			IEnumerator baseRoutine = base.ProcessBeginningOfTurn();
			// Each step of the base routine is yielded one by one before the action count is
			// recomputed.
			while (baseRoutine.MoveNext()) {
				yield return null;
			}
			
			/* 共通処理 */
			this.ResetActionCountPerTurn();
			
			yield break;
		}
		
		/// <summary>
		/// ターン開始時の行動回数をユニット数により再計算します。
		/// </summary>
		protected override void ResetActionCountPerTurn() {
			// Same cap as the enemy side. With 4 initial actions and 1 unit on the field, the
			// result is 1.
			this.ActionCountPerTurn = (uint)Math.Min(
				this.WarField.GetInitialActionCountPerTurn(this.Side),
				this.Deck.UnitsOnAnyArea().Count
			);
		}
	}
}
