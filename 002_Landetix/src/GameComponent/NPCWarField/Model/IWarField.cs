using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.WarField.Model;
using Landetix.Model.NPCWarField;
using Landetix.Model.Battle;
using Landetix.Model.Deck;
using Landetix.Dao.PlayerData;

namespace Landetix.GameComponent.NPCWarField.Model
{
	/// <summary>
	/// Root model of a battle map. It holds the players, areas and the command dispatcher, and
	/// keeps the attacking and defending units for the current battle. InitializeCommandDispatcher
	/// should run before Update drives the dispatcher, and FinalizeCommandDispatcher ends it. Save
	/// returns a wait object, so callers must wait on it for the save to complete. In
	/// EnemyUnitIdMap each key is an int identifier used to store an enemy in the session, and each
	/// value is that enemy's character master ID.
	/// </summary>
	public interface IWarField : IModelBase
	{
		/// <summary>
		/// Carries the commands listed in CommandType through their processing steps.
		/// </summary>
		Landetix.GameComponent.NPCWarField.Model.Command.CommandDispatcher CommandDispatcher { get; }

		/// <summary>
		/// System generated ID.
		/// </summary>
		uint ID { get; }

		/// <summary>
		/// Range.
		/// </summary>
		global::Landetix.Model.NPCWarField.Range Range { get; }

		/// <summary>
		/// Title.
		/// </summary>
		string Title { get; }

		/// <summary>
		/// シナリオ情報.
		/// </summary>
		global::Landetix.Model.Scenario.ScenarioModel Scenario { get; }

		/// <summary>
		/// Difficulty.
		/// </summary>
		uint Difficulty { get; }

		/// <summary>
		/// Weather.
		/// </summary>
		byte Weather { get; }

		/// <summary>
		/// Terrain ID number.
		/// </summary>
		uint TerrainID { get; }

		/// <summary>
		/// Terrain scale.
		/// </summary>
		float TerrainScale { get; }

		/// <summary>
		/// Terrain field of view angle.
		/// </summary>
		float FieldOfView { get; }

		/// <summary>
		/// プレイヤーのリスト.
		/// </summary>
		List<IPlayer> Players { get; }

		/// <summary>
		/// エリアリスト.
		/// </summary>
		List<IArea> Areas { get; }

		/// <summary>
		/// エリアの経路探索.
		/// </summary>
		Landetix.GameComponent.NPCWarField.Model.Algorithm.AreaPathFinder AreaPathFinder { get; }

		/// <summary>
		/// 勝者のプレイヤー.
		/// </summary>
		IPlayer WinnerPlayer { get; }

		/// <summary>
		/// 移動中のユニット.
		/// </summary>
		IUnit CurrentMovingUnit { get; }

		/// <summary>
		/// 現在のバトル.
		/// </summary>
		Landetix.GameComponent.NPCWarField.Model.Battle.Battle CurrentBattle { get; }

		/// <summary>
		/// Attacking unit.
		/// </summary>
		IUnit AttackingUnit { get; }

		/// <summary>
		/// Defending unit.
		/// </summary>
		IUnit DefendingUnit { get; }

		/// <summary>
		/// Battle main flag.
		/// </summary>
		bool IsMainOfBattle { get; }

		/// <summary>
		/// Battle end flag.
		/// </summary>
		bool IsEndingOfBattle { get; }

		/// <summary>
		/// インスタンスの生成日時.
		/// </summary>
		long CreatedAt { get; }

		/// <summary>
		/// 戦闘デッキ.
		/// </summary>
		UserDeckModel CurrentBattleDeck { get; }

		/// <summary>
		/// 選択した援軍.
		/// </summary>
		global::Landetix.Model.Friend.FriendCharacterModel SelectedHelper { get; }
		
		/// <summary>
		/// 消費バトルパワー.
		/// </summary>
		uint UseBattlePower { get; }

		/// <summary>
		/// 敵陣営のキャラクターマスターID.
		/// </summary>
		Dictionary<int, uint> EnemyUnitIdMap { get; }

		/// <summary>
		/// Start area.
		/// </summary>
		IArea StartArea { get; set; }
		
		/// <summary>
		/// Goal area.
		/// </summary>
		IArea EndArea { get; set; }

		/// <summary>
		/// 再戦か否か.
		/// </summary>
		bool IsReplayBattle { get; set; }

		/// <summary>
		/// ユーザーの戦場情報.
		/// </summary>
		UserNPCWarFieldModel UserNPCWarFieldModel { get; }

		/// <summary>
		/// エリアルートデータ
		/// </summary>
		NPCAreas NPCAreas { get; }

		/// <summary>
		/// カットシーン
		/// </summary>
		NPCCutScenes NPCCutScenes { get; }

		/// <summary>
		/// 次のエリアIDを取得.
		/// </summary>
		uint GetNextAreaID();

		/// <summary>
		/// 初期化.
		/// </summary>
		void PostInitialize();

		/// <summary>
		/// コマンドディスパッチャの初期化.
		/// </summary>
		void InitializeCommandDispatcher();

		/// <summary>
		/// コマンドディスパッチャの終了.
		/// </summary>
		void FinalizeCommandDispatcher();

		/// <summary>
		/// コマンドディスパッチャのUpdate処理.
		/// </summary>
		void Update();

		/// <summary>
		/// 戦場の開始.
		/// </summary>
		void Run();

		/// <summary>
		/// ユニットを一列に並べる.
		/// </summary>
		void UpdateUnitAlignmentIndex();

		/// <summary>
		/// 目的のエリアをSideで取得.
		/// </summary>
		IArea GetObjectiveAreaBySide(uint side);

		/// <summary>
		/// ユーザーのユニットの初期エリアを取得.
		/// </summary>
		IArea GetInitialAreaOfUserUnit(IUnit unit);

		/// <summary>
		/// SideでプレイヤーをGet.
		/// </summary>
		/// <param name="side">Player side</param>
		IPlayer GetPlayerBySide(uint side);

		/// <summary>
		/// Sideの対戦相手のプレイヤーを取得.
		/// </summary>
		/// <param name="side">Player side</param>
		List<IPlayer> GetOpponentPlayersBySide(uint side);

		/// <summary>
		/// 現在のプレイヤーを取得.
		/// </summary>
		IPlayer GetCurrentPlayer();

		/// <summary>
		/// 移動中のユニットを設定する.
		/// </summary>
		/// <param name="unit">移動ユニット</param>
		void SetMovingUnit(IUnit unit);

		/// <summary>
		/// ユニットの行動を再開する.
		/// </summary>
		/// <returns>ユニットが存在すればtrue</returns>
		bool RestartUnitAction();

		/// <summary>
		/// 戦闘に参加する軍隊を作る。<br />
		/// <br />
		/// 攻撃ユニットと防御ユニットからWarFieldにセットします。
		/// </summary>
		/// <param name="attackingUnit">攻撃ユニット</param>
		/// <param name="defendingUnit">防御ユニット</param>
		void SetUnitsInBattle(IUnit attackingUnit, IUnit defendingUnit);

		/// <summary>
		/// 戦闘結果を保存する.<br />
		/// ユーザーが戦闘を終了したとき.
		/// </summary>
		/// <param name="battleResult">戦闘結果</param>
		void FinishBattle(global::Landetix.Model.Battle.BattleResult battleResult);

		/// <summary>
		/// 連戦のエリアを設定する.
		/// </summary>
		/// <param name="area">エリア</param>
		void SetAreaInSerialBattle(IArea area);

		/// <summary>
		/// コンティニュー後に戦闘を再開する.
		/// </summary>
		void RestartBattleAfterContinue();

		/// <summary>
		/// 勝ちプレイヤーを設定する.
		/// </summary>
		/// <param name="player">勝ったプレーヤー</param>
		void SetWinnerPlayer(IPlayer player);

		/// <summary>
		/// 強制的に勝利させる.
		/// </summary>
		bool ForcedToWin();

		/// <summary>
		/// セーブされたセッションデータでWarFieldデータを更新する.
		/// </summary>
		/// <param name="session">保存されたデータが入ったセッション</param>
		void LoadSaveData(UserNPCWarFieldSessionDataEntry session);

		/// <summary>
		/// セーブデータを作成する.
		/// </summary>
		/// <returns>
		/// セーブデータ
		/// </returns>
		Dictionary<string, object> ToSaveData();

		/// <summary>
		/// 保存する.
		/// </summary>
		/// <returns>
		/// Wait object
		/// </returns>
		TeldaRel.IWaitObject Save();

		/// <summary>
		/// 戦闘を再開する.
		/// </summary>
		void RestartBattle();

		/// <summary>
		/// 戦闘を中止する.
		/// </summary>
		void RetireBattle();

		/// <summary>
		/// 戦闘に使う武将のデッキを設定する.
		/// </summary>
		/// <param name="userDeckModel">デッキ</param>
		void SetCurrentBattleDeck(UserDeckModel userDeckModel);

		/// <summary>
		/// 攻撃ユニットを最新情報に更新する.
		/// </summary>
		void UpdateAttackingUnit();

		/// <summary>
		/// 援軍を設定する.
		/// </summary>
		/// <param name="characterModel">キャラクターモデル</param>
		void SetSelectedHelper(Landetix.Model.Friend.FriendCharacterModel characterModel);

		/// <summary>
		/// 戦闘処理に入ることをリクエストする.
		/// </summary>
		/// <param name="onFinish">処理が終了した時に実行するコールバック</param>
		void EnterIntoBattle(System.Action onFinish);

		/// <summary>
		/// バトルを実行する.
		/// </summary>
		/// <param name="useBP">use battle point.</param>
		void ExecuteBattle(uint useBP);

		/// <summary>
		/// 敵陣営のキャラクターマスターIDを設定する.
		/// </summary>
		/// <param name="enemyUnitIdMap">Key: セッションで保存するための敵キャラクター識別ID[int] Value: 敵キャラクターID[uint]</param>
		void SetEnemyUnitIdMap(Dictionary<int, uint> enemyUnitIdMap);

		/// <summary>
		/// 次のバトルへ遷移できるかどうか.
		/// </summary>
		bool CanTapNextBattle();

		/// <summary>
		/// バトル終了時に実行する処理.
		/// </summary>
		void ClearBattle();
	}
}
