using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.NPCWarField.Model.WinCondition;
using Landetix.GameComponent.WarField.Model;
using Landetix.Model.WarField.Loot;

namespace Landetix.GameComponent.NPCWarField.Model
{
	/// <summary>
	/// One side in a war field. It owns a deck, counts its actions per turn, tracks its win
	/// conditions and collects dropped loot. Its turn, unit action and battle phases are coroutines
	/// stepped by the war field. StartAuto and StopAuto return true only when the auto state
	/// actually changed.
	/// </summary>
	public interface IPlayer : IModelBase
	{
		/// <summary>
		/// Side.
		/// </summary>
		uint Side { get; }

		/// <summary>
		/// Deck.
		/// </summary>
		IDeck Deck { get; }

		/// <summary>
		/// Action count per turn.
		/// </summary>
		uint ActionCountPerTurn { get; }

		/// <summary>
		/// Current action count.
		/// </summary>
		uint CurrentActionCount { get; }

		/// <summary>
		/// Win condition.
		/// </summary>
		IWinCondition WinCondition { get; }

		/// <summary>
		/// Primary condition.
		/// </summary>
		IWinCondition PrimaryWinCondition { get; }

		/// <summary>
		/// 勝利条件.
		/// </summary>
		List<List<string>> WinConditionDescriptions { get; }

		/// <summary>
		/// 敵の敗北条件.
		/// </summary>
		List<List<string>> WinConditionDescriptionsAsDefeatConditionOfOpponents { get; }

		/// <summary>
		/// 戦争イベントによる増援部隊.
		/// </summary>
		IUnit SpawningReinforcementUnit { get; }

		/// <summary>
		/// 処理中の戦場イベントマスター.
		/// </summary>
		WarFieldEventMasterEntry HandlingWarFieldEventMaster { get; }

		/// <summary>
		/// オート中か否か.
		/// </summary>
		bool IsAuto { get; }

		/// <summary>
		/// 諸々の初期化.
		/// </summary>
		/// <param name="warField">Warfield</param>
		void PostInitialize(IWarField warField);

		/// <summary>
		/// ターン開始処理ByWarField.
		/// </summary>
		IEnumerator ProcessBeginningOfTurn();

		/// <summary>
		/// ターン終了処理ByWarField.
		/// </summary>
		IEnumerator ProcessEndingOfTurn();

		/// <summary>
		/// ユニットの行動開始処理ByWarField.
		/// </summary>
		IEnumerator ProcessBeginningOfUnitAction();

		/// <summary>
		/// ユニットの行動処理ByWarField.
		/// </summary>
		IEnumerator ProcessMainOfUnitAction();

		/// <summary>
		/// ユニットの行動終了処理ByWarField.
		/// </summary>
		/// <param name="currentUnit">Current Unit</param>
		IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit);

		/// <summary>
		/// 戦闘が終了したときの処理.
		/// </summary>
		IEnumerator ProcessEndingOfBattle();

		/// <summary>
		/// 移動が停止したときの処理.
		/// </summary>
		IEnumerator MovingUnitStopped();

		/// <summary>
		/// エリア占有による増援部隊のスポーン処理.
		/// </summary>
		/// <param name="area">占有されたエリア</param>
		IEnumerator SpawnReinforcementsOnOccupyArea(IArea area);

		/// <summary>
		/// 残りの行動回数.
		/// </summary>
		uint RemainingActionCount();

		/// <summary>
		/// 行動回数を追加.
		/// </summary>
		/// <param name="count"></param>
		void AddActionCountPerTurn(uint count);

		/// <summary>
		/// 行動回数を変更.
		/// </summary>
		/// <param name="count"></param>
		void ChangeActionCountPerTurn(uint count);

		/// <summary>
		/// 指定した種類のドロップ数.
		/// </summary>
		/// <param name="lootType">リソースタイプ</param>
		/// <returns>ドロップ数</returns>
		uint GetDroppedLootCount(uint lootType);

		/// <summary>
		/// ドロップされた報酬リストを取得する.
		/// </summary>
		/// <param name="lootType">Resource type</param>
		/// <returns>報酬リスト</returns>
		List<ILootModel> GetDroppedLoots(uint lootType);

		/// <summary>
		/// オートを開始する.
		/// @return オートを開始したらTrue
		/// </summary>
		bool StartAuto();

		/// <summary>
		/// オートを中止する.
		/// @return オートを中止したらTrue
		/// </summary>
		bool StopAuto();

		/// <summary>
		/// すべてのユニットの武将タイプによる効果を更新.
		/// </summary>
		void UpdateCharacterTypeEffects();

		/// <summary>
		/// 指定したユニットのライフを回復する.
		/// </summary>
		/// <param name='unit'>ユニット</param>
		/// <param name='callback'>
		/// コールバック.
		/// </param>
		void RecoverEmptyLife(IUnit unit, System.Action callback = null);

		/// <summary>
		/// 指定したユニットのライフを回復する(SklGauge 維持).
		/// </summary>
		/// <param name='unit'>ユニット</param>
		/// <param name='callback'>
		/// コールバック.
		/// </param>
		void RecoverEmptyLifeWithoutSklGauge(IUnit unit, System.Action callback = null);

		/// <summary>
		/// 報酬のドロップ.
		/// </summary>
		/// <param name="loot">Loot</param>
		void DropLoot(Landetix.Model.WarField.Loot.ILootModel loot);

		/// <summary>
		/// セーブデータを読み込む.
		/// </summary>
		/// <param name="saveData">Dictionary of saved data</param>
		void LoadSaveData(Dictionary<string, object> saveData);

		/// <summary>
		/// セーブデータを作成する.
		/// </summary>
		/// <returns>
		/// セーブデータ
		/// </returns>
		Dictionary<string, object> ToSaveData();
	}
}
