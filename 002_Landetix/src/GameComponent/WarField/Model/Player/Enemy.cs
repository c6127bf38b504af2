/*
 * Sets up an automatically controlled enemy side. Initialize stores the win-condition type, and
 * PostInitialize later uses it to build a composite win condition. At turn start, the number of
 * actions is capped by how many units are on the field.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.Model.WarField;
using Landetix.GameComponent.WarField.Model.WinCondition;
using Landetix.GameComponent.WarField.Model.Deck;

namespace Landetix.GameComponent.WarField.Model.Player {

	/// <summary>
	/// 敵プレイヤークラス
	/// </summary>
	public class Enemy : NonUserBase {

		/// <summary>
		/// 敵陣営の勝利条件
		/// </summary>
		private uint opponentWinConditionType;

		/// <summary>
		/// 初期化関数
		/// 初期化処理はこの関数で行います。
		/// </summary>
		/// <param name="side">陣営</param>
		/// <param name="deck">山札</param>
		/// <param name="warFieldEventMasters">イベントマスタ情報の一覧</param>
		/// <param name="userWarFieldEventPreLotDataList">ユーザーの事前抽選イベント情報の一覧</param>
		/// <param name="userWarFieldEventTriggerLotDataList">ユーザーの発動型抽選イベント情報の一覧</param>
		/// <param name="opponentWinConditionType">敵陣営の勝利条件種別</param>
		public void Initialize(uint side, Deck.Enemy deck, List<WarFieldEventMasterEntry> warFieldEventMasters, List<UserWarFieldEventPreLotDataEntry> userWarFieldEventPreLotDataList, List<UserWarFieldEventTriggerLotDataEntry> userWarFieldEventTriggerLotDataList, uint opponentWinConditionType) {
			// The base overload is given no master side. The win-condition type is stored here but
			// only read in PostInitialize, so Initialize has to run before it.
			this.Initialize(side, deck, warFieldEventMasters, userWarFieldEventPreLotDataList, userWarFieldEventTriggerLotDataList, null);
			this.opponentWinConditionType = opponentWinConditionType;
		}

		/// <summary>
		/// 関連オブジェクト設定ののちに行われる初期化処理を記述します。
		/// </summary>
		/// <param name="warField">陣形の参照クラス</param>
		/// <param name="chainData">チェインデータ</param>
		public override void PostInitialize(IWarField warField, WarFieldChainData chainData) {
			// ResetActionCountPerTurn reads this.WarField and this.Deck, so it runs only after the
			// base post-initialization.
			base.PostInitialize(warField, chainData);
			this.ResetActionCountPerTurn();
			
			// 勝利条件を生成
			// 勝利条件(複合条件)指定
			IWinCondition defeatAllWinCondition = new DefeatAll(this, this.WarField);
			// Each inner list is one entry of the composite, and DefeatAll is always the first.
			List<List<IWinCondition>> compositeWinConditions = new List<List<IWinCondition>> { new List<IWinCondition> { defeatAllWinCondition } };
			// 敵陣営の勝利条件を取得し、勝利条件リストに加える。
			// また、取得された勝利条件が「ターン数経過」を条件に含むかにより、追加処理を行う。
			IWinCondition winCondition = new WinConditionFactory().Create(this.opponentWinConditionType, this, this.WarField);
			// RoundLimit is added only when the factory's condition does not already contain it.
			// For example, with no RoundLimit there and an objective area present, the entries are
			// [DefeatAll], [RoundLimit], [OccupyObjectiveArea].
			if (!winCondition.ContainsTypeCombination(new HashSet<Type> { typeof(RoundLimit) })) {
				IWinCondition roundLimitWinCondition = new RoundLimit(this, this.WarField);
				compositeWinConditions.Add(new List<IWinCondition> { roundLimitWinCondition });
			}
			// 拠点が存在する場合は「拠点を占領する」も勝利条件リストに加える。
			IArea objectiveArea = this.WarField.GetObjectiveAreaBySide(this.Side);
			// An objective-area condition is added only when the field has an objective area for
			// this side.
			if (objectiveArea != null) {
				IWinCondition occupyObjectiveAreaWinCondition = new OccupyObjectiveArea(this, this.WarField);
				compositeWinConditions.Add(new List<IWinCondition> { occupyObjectiveAreaWinCondition });
			}
			// 複合勝利条件をセット
			IWinCondition compositeCondition = new CompositeCondition(this, this.WarField, compositeWinConditions);
			this.WinCondition = compositeCondition;

			(this.Deck as Deck.Enemy).PostInitialize(warField, this, chainData);
		}	
		
		/// <summary>
		/// ターン開始時に発生する処理を記述します。
		/// PlayerBaseから継承した敵プレイヤー特有の処理があります。
		/// </summary>
		/// <returns>終了するまで繰り返されます</returns>
		public override IEnumerator ProcessBeginningOfTurn() {

			/* 共通処理 */
			IEnumerator baseRoutine = base.ProcessBeginningOfTurn();
			// Each step of the base turn-start routine is passed on as one yield, so callers see
			// it advance step by step.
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
			// For example, an initial count of 3 with 2 units on the field gives 2, and with 5
			// units it gives 3.
			this.ActionCountPerTurn = (uint)Math.Min(
				this.WarField.GetInitialActionCountPerTurn(this.Side),
				this.Deck.UnitsOnAnyArea().Count
			);
		}
	}
}
