using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.NPCWarField.Model
{
	/// <summary>
	/// Holds the units of one side. The turn and unit action steps are coroutines, so they are
	/// driven as enumerators in the order the war field calls them: turn begin, unit action begin
	/// and end, then turn end.
	/// </summary>
	public interface IDeck
	{
		/// <summary>
		/// Deck ID.
		/// </summary>
		uint ID { get; }

		/// <summary>
		/// Unit list.
		/// </summary>
		List<IUnit> Units { get; }

		/// <summary>
		/// Side.
		/// </summary>
		uint Side { get; }

		/// <summary>
		/// Current unit.
		/// </summary>
		IUnit CurrentUnit { get; }

		/// <summary>
		/// 諸々の初期化.
		/// </summary>
		/// <param name="warField">Warfield</param>
		/// <param name="player">Player</param>
		void PostInitialize(IWarField warField, IPlayer player);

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
		/// ユニットの行動終了処理ByWarField.
		/// </summary>
		/// <param name="currentUnit">Current Unit</param>
		IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit);

		/// <summary>
		/// ライフの合計.
		/// </summary>
		uint TotalRemainingLife();

		/// <summary>
		/// マス上に存在するユニット.
		/// </summary>
		List<IUnit> UnitsOnAnyArea();

		/// <summary>
		/// CurrentUnitを後回しにする.
		/// </summary>
		void PostponeCurrentUnit();

		/// <summary>
		/// 行動するユニットを選択する.
		/// </summary>
		IUnit SelectUnitForAction();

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
