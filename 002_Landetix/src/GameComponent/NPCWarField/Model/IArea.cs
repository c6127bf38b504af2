using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.NPCWarField.Model
{
	/// <summary>
	/// A map area that holds units and links to other areas through routes and a graph node. The
	/// ownership, unit lists and connections change during play and are saved through ToSaveData
	/// and restored through LoadSaveData.
	/// </summary>
	public interface IArea : IModelBase
	{
		/// <summary>
		/// 現在の所有プレイヤー.
		/// </summary>
		IPlayer CurrentOwnerPlayer { get; }

		/// <summary>
		/// 現在の所有Side.
		/// </summary>
		uint CurrentOwnerSide { get; }

		/// <summary>
		/// エリアにいるユニット.
		/// </summary>
		List<IUnit> CurrentUnits { get; }

		/// <summary>
		/// 接続しているエリア.
		/// </summary>
		List<IArea> ConnectedAreas { get; }

		/// <summary>
		/// 現在の所有Sideが所有する、再帰的に接続しているエリア.
		/// </summary>
		List<IArea> RecursiveConnectedAreasOwnedByCurrentOwnerSide { get; }

		/// <summary>
		/// このエリアから始まるルート.
		/// </summary>
		List<IRoute> StartingRoutes { get; }

		/// <summary>
		/// ルートのノード.
		/// </summary>
		Graph.Node RouteNode { get; }

		/// <summary>
		/// Area ID.
		/// </summary>
		uint ID { get; }

		/// <summary>
		/// Title.
		/// </summary>
		string Title { get; }

		/// <summary>
		/// エリアの種類.
		/// </summary>
		uint AreaType { get; }

		/// <summary>
		/// 位置.
		/// </summary>
		Vector2 Position { get; }

		/// <summary>
		/// ステージの種類.
		/// </summary>
		uint StageType { get; }

		/// <summary>
		/// 天候の種類.
		/// </summary>
		uint WeatherType { get; }

		/// <summary>
		/// エリア番号.
		/// </summary>
		uint AreaNumber { get; set; }

		/// <summary>
		/// 諸々の初期化.
		/// </summary>
		/// <param name="warField">Warfield</param>
		void PostInitialize(IWarField warField);

		/// <summary>
		/// ユニットを一列に並べる.
		/// </summary>
		void UpdateUnitAlignmentIndex();

		/// <summary>
		/// 指定したエリアと接続しているか.
		/// </summary>
		bool IsConnectedTo(IArea area);

		/// <summary>
		/// 指定したユニットがいるか.
		/// </summary>
		bool ContainsUnit(IUnit unit);

		/// <summary>
		/// ユニットを追加する.
		/// </summary>
		bool AddUnit(IUnit unit);

		/// <summary>
		/// ユニットを並べ替える.
		/// </summary>
		void SortUnits();

		/// <summary>
		/// ユニットを取り除く.
		/// </summary>
		bool RemoveUnit(IUnit unit);

		/// <summary>
		/// 所有プレイヤーを変更する.
		/// </summary>
		bool ChangeOwnerPlayer(IPlayer player);

		/// <summary>
		/// エリアを選択する.
		/// </summary>
		bool Select();

		/// <summary>
		/// ユニットと共にエリアを選択する.
		/// </summary>
		bool SelectWithUnit(IPlayer player, IUnit unit);

		/// <summary>
		/// 生存しているユニット.
		/// </summary>
		List<IUnit> GetUnitsAlive();

		/// <summary>
		/// 指定したプレイヤーの生存しているユニット.
		/// </summary>
		List<IUnit> GetUnitsAlive(IPlayer player);

		/// <summary>
		/// 接続しているエリアにいる、指定したプレイヤーの生存しているユニット.
		/// </summary>
		List<IUnit> GetUnitsAliveAtConnectedAreas(IPlayer player);

		/// <summary>
		/// 並べられた生存しているユニット.
		/// </summary>
		List<IUnit> GetAlignedUnitsAlive();

		/// <summary>
		/// 並べられたユニット.
		/// </summary>
		List<IUnit> GetAlignedUnits();

		/// <summary>
		/// 味方のユニット.
		/// </summary>
		List<IUnit> GetBuddyUnits(IPlayer player);

		/// <summary>
		/// 生存している敵のユニット.
		/// </summary>
		List<IUnit> GetOpponentAliveUnits(IPlayer player);

		/// <summary>
		/// 全ての敵のユニット.
		/// </summary>
		List<IUnit> GetOpponentAllUnits(IPlayer player);

		/// <summary>
		/// ライフ回復率.
		/// </summary>
		float GetLifeRecoveryRate(IUnit unit);

		/// <summary>
		/// エリアのステータスを表示文字列にする.
		/// </summary>
		string ToStatusString();

		/// <summary>
		/// セーブデータを読み込む.
		/// </summary>
		/// <param name="saveData">Save data.</param>
		void LoadSaveData(Dictionary<string, object> saveData);

		/// <summary>
		/// 接続しているエリアを取り除く.
		/// </summary>
		void RemoveConnectedArea(IArea area);

		/// <summary>
		/// セーブデータを作成する.
		/// </summary>
		/// <returns>
		/// セーブデータ
		/// </returns>
		Dictionary<string, object> ToSaveData();

		/// <summary>
		/// 防御ユニットを戦死させる.
		/// </summary>
		void ApplyDeadToDefendingUnits();
	}
}
