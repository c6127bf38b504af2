using System.Collections;
using System.Collections.Generic;
using Landetix.Model.Character.Trait;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Unit.MoveTactic;
using Landetix.Model.Character;

namespace Landetix.GameComponent.NPCWarField.Model
{
	/// <summary>
	/// A group of characters that moves between areas. The move count is bounded by MaxMoveCount,
	/// and CurrentArea together with LastArea let MoveBack return to the previous area.
	/// RecoverEmptyLife has a flag overload and a callback overload; in the flag overload the skill
	/// gauge is reset by default. ForceMoveTo moves the unit regardless of the usual move rules.
	/// </summary>
	public interface IUnit : IModelBase
	{
		/// <summary>
		/// Characters.
		/// </summary>
		List<ICharacter> Characters { get; }

		/// <summary>
		/// Is main unit.
		/// </summary>
		bool IsMainUnit { get; }

		/// <summary>
		/// Main character (top slot character).
		/// </summary>
		ICharacter MainCharacter { get; }

		/// <summary>
		/// Unit name.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Unit ID.
		/// </summary>
		byte UnitID { get; }

		/// <summary>
		/// Side.
		/// </summary>
		uint Side { get; }

		/// <summary>
		/// Current area.
		/// </summary>
		IArea CurrentArea { get; }

		/// <summary>
		/// Last area.
		/// </summary>
		IArea LastArea { get; }

		/// <summary>
		/// Move count.
		/// </summary>
		uint MoveCount { get; }

		/// <summary>
		/// 最大移動回数.
		/// </summary>
		uint MaxMoveCount { get; }

		/// <summary>
		/// 状態異常攻撃.
		/// </summary>
		List<AbnormalStateID> AbnormalStateAttacks { get; }

		/// <summary>
		/// Move Tactic.
		/// </summary>
		IMoveTactic MoveTactic { get; }

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name='warField'>
		/// Warfield.
		/// </param>
		/// <param name='player'>
		/// Player.
		/// </param>
		/// <param name='deck'>
		/// Deck.
		/// </param>
		void PostInitialize(IWarField warField, IPlayer player, IDeck deck);

		/// <summary>
		/// ユニットの行動ByWarField.
		/// </summary>
		IEnumerator ProcessMainOfUnitAction();

		/// <summary>
		/// ユニットの行動終了処理ByWarField.
		/// </summary>
		/// <param name="currentUnit">Current Unit</param>
		IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit);

		/// <summary>
		/// 移動回数を追加.
		/// </summary>
		/// <param name="count"></param>
		void AddMaxMoveCount(uint count);

		/// <summary>
		/// 移動回数を変更.
		/// </summary>
		/// <param name="count"></param>
		void ChangeMaxMoveCount(uint count);

		/// <summary>
		/// 行動パターンの変更.
		/// </summary>
		/// <param name="moveTactic">変更したい行動パターン</param>
		void ChangeMoveTactic(IMoveTactic moveTactic);

		/// <summary>
		/// ユニットの最大ライフの合計.
		/// </summary>
		uint TotalMaxLife();

		/// <summary>
		/// ユニットのライフの合計.
		/// </summary>
		uint TotalRemainingLife();

		/// <summary>
		/// ユニットの前回ライフの合計.
		/// </summary>
		uint LastTotalRemainingLife();

		/// <summary>
		/// いずれかのキャラクターの生死判定.
		/// </summary>
		bool IsAlive();

		/// <summary>
		/// 後回しユニットのターンのために隣のエリアに軍隊が存在するか.
		/// </summary>
		bool IsNextAreasUnit();

		/// <summary>
		/// ライフ回復.
		/// </summary>
		/// <param name="rate">Recovery rate</param>
		uint RecoverLife(float rate);

		/// <summary>
		/// 空のライフを回復する.
		/// </summary>
		/// <param name='resetMoveCount'>
		/// 移動回数を0にする
		/// </param>
		/// <param name='isSklGaugeReset'>
		/// Is Skl Gauge reset.
		/// </param>
		/// <param name='isPostInitialize'>
		/// Is post initialize.
		/// </param>
		IEnumerator RecoverEmptyLife(bool resetMoveCount, bool isSklGaugeReset = true, bool isPostInitialize = false);

		/// <summary>
		/// 空のライフを回復するCoroutine
		/// </summary>
		/// <param name='callback'>
		/// コールバック.
		/// </param>
		IEnumerator RecoverEmptyLife(System.Action callback);

		/// <summary>
		/// 選択可能なエリアのリストを取得.
		/// </summary>
		/// <returns>ターゲットエリアリスト .</returns>
		List<IArea> GetCurrentSelectableAreas();

		/// <summary>
		/// 移動可能かどうか.
		/// </summary>
		bool CanMove();

		/// <summary>
		/// 指定されたエリアに入る.
		/// </summary>
		/// <param name="area">Area</param>
		bool MoveTo(IArea area);

		/// <summary>
		/// 1つ前の場所に戻る.
		/// </summary>
		bool MoveBack();

		/// <summary>
		/// 出現場所の取得.
		/// </summary>
		List<IArea> GetRespawnTargetAreas();

		/// <summary>
		/// ユニットのリスポーン位置を選択.
		/// </summary>
		/// <param name="area">Area</param>
		void SelectRespawnArea(IArea area);

		/// <summary>
		/// エリア効果の適用.
		/// </summary>
		IEnumerator ApplyAreaEffect();

		/// <summary>
		/// 占有エリアの更新.
		/// </summary>
		/// <param name="defeatedUnit">Defeated unit</param>
		IEnumerator OccupyCurrentArea(IUnit defeatedUnit);

		/// <summary>
		/// すべてのユニットの武将タイプによる効果を更新.
		/// </summary>
		void UpdateCharacterTypeEffects();

		/// <summary>
		/// ユニットのステータスを読みやすいテキストにする
		/// </summary>
		/// <returns>表示文字列</returns>
		string ToStatusString();

		/// <summary>
		/// セーブデータを読み込む.
		/// </summary>
		/// <param name="saveData">Save data.</param>
		void LoadSaveData(Dictionary<string, object> saveData);

		/// <summary>
		/// セーブデータを作る.
		/// </summary>
		/// <returns>セーブデータ</returns>
		Dictionary<string, object> ToSaveData();

        /// <summary>
        /// 強制的に指定されたエリアに移動する
        /// </summary>
        /// <param name="area"></param>
        bool ForceMoveTo(IArea area);
	}
}
