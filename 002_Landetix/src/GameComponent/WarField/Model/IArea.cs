using Landetix.Dao.MasterData;
using Landetix.Model.WarField;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.NPCWarField.Model.Graph;

namespace Landetix.GameComponent.WarField.Model {
    /// <summary>
    /// One area of the war field: its ownership, the units in it and its links to other areas. Save
    /// data goes through LoadSaveData and ToSaveData.
    /// </summary>
    public interface IArea {
        /// <summary>
        ///     現在の所有プレイヤーを取得する
        /// </summary>
        IPlayer CurrentOwnerPlayer { get; }

        /// <summary>
        ///     陣の取得判正で使われる現在の所有サイド
        /// </summary>
        uint CurrentOwnerSide { get; }

        /// <summary>
        ///     現在このエリアにいるユニットのリスト
        /// </summary>
        List<IUnit> CurrentUnits { get; }

        /// <summary>
        ///     接続エリアのリスト
        /// </summary>
        List<IArea> ConnectedAreas { get; }

        /// <summary>
        ///     接続するエリアを再帰的に探索する。ただし、陣取得ユーザーが所有しているものに限る
        /// </summary>
        List<IArea> RecursiveConnectedAreasOwnedByCurrentOwnerSide { get; }

        /// <summary>
        ///     始点となるルートのリスト
        /// </summary>
        List<IRoute> StartingRoutes { get; }

        /// <summary>
        ///     ルートノード
        /// </summary>
        Node RouteNode { get; }

        /// <summary>
        ///     エリア ID
        /// </summary>
        uint ID { get; }

        /// <summary>
        ///     エリアのタイトル
        /// </summary>
        string Title { get; }

        /// <summary>
        ///     エリアのタイプ
        ///     1:普通エリア
        ///     2:前線エリア
        ///     3:本陣エリア
        ///     4:本陣エリア（復活）
        /// </summary>
        uint AreaType { get; }

        /// <summary>
        /// 特殊エリアのタイプ
        /// </summary>
        SpecialAreaType SpecialAreaType { get; }

        /// <summary>
        ///     初期位置
        /// </summary>
        Vector2 Position { get; }

        /// <summary>
        ///     場のタイプ
        /// </summary>
        uint StageType { get; }

        /// <summary>
        ///     天候
        ///     1:武運日和
        ///     2:武運台風
        ///     3:武運暗雲
        ///     4:不動
        ///     5:奇運桜吹雪
        ///     6:奇運奇雨
        ///     7:無常
        /// </summary>
        uint WeatherType { get; }

        /// <summary>
        /// The scene object that represents this area.
        /// </summary>
        GameObject GetGameObject();

        /// <summary>
        /// この後、Modelの初期化開始
        /// </summary>
        void PostInitialize(IWarField warField);

        /// <summary>
        /// Unitのソートインデックスを更新する
        /// </summary>
        void UpdateUnitAlignmentIndex();

        /// <summary>
        /// 指定エリアとつながってるかどうかを返します
        /// </summary>
        /// <returns><c>true</c>, if to was ised, <c>false</c> otherwise.</returns>
        /// <param name="area">Area.</param>
        bool IsConnectedTo(IArea area);

        /// <summary>
        /// 指定したユニットがこのエリアにいるかどうかを返します
        /// </summary>
        /// <returns><c>true</c> if this instance contains the specified unit; otherwise, <c>false</c>.</returns>
        /// <param name="unit">Unit.</param>
        bool ContainsUnit(IUnit unit);

        /// <summary>
        /// 指定したユニットをこのエリアに追加する
        /// </summary>
        /// <returns><c>true</c> if this instance add unit the specified unit; otherwise, <c>false</c>.</returns>
        /// <param name="unit">Unit.</param>
        bool AddUnit(IUnit unit);

        /// <summary>
        /// 指定したユニットをこのエリアから削除する
        /// </summary>
        /// <returns><c>true</c> if this instance remove unit the specified unit; otherwise, <c>false</c>.</returns>
        /// <param name="unit">Unit.</param>
        bool RemoveUnit(IUnit unit);

        /// <summary>
        ///     エリアの所有プレイヤーを変える
        /// </summary>
        bool ChangeOwnerPlayer(IPlayer player);

        /// <summary>
        /// エリア選択
        /// </summary>
        bool Select();

        /// <summary>
        /// 指定したユニットをセレクト状態にする
        /// </summary>
        bool SelectWithUnit(IPlayer player, IUnit unit);

        /// <summary>
        /// 着地後の処理
        /// </summary>
        /// <param name="unit">Unit.</param>
        IEnumerator AfterSettled(IUnit unit);

        /// <summary>
        /// このエリアの存命中のユニットのリストを取得する
        /// </summary>
        /// <returns>The units alive.</returns>
        List<IUnit> GetUnitsAlive();

        /// <summary>
        /// このエリアの指定したプレイヤーの存命中のユニットのリストを取得する
        /// </summary>
        /// <returns>The units alive.</returns>
        List<IUnit> GetUnitsAlive(IPlayer player);

        /// <summary>
        /// このエリアから接続されているエリアにいて、指定したプレイヤーの存命中のユニットのリストを取得する
        /// </summary>
        /// <returns>The units alive.</returns>
        List<IUnit> GetUnitsAliveAtConnectedAreas(IPlayer player);

        /// <summary>
        /// このエリアの存命中のアラインしたユニットのリストを取得する
        /// </summary>
        /// <returns>The units alive.</returns>
        List<IUnit> GetAlignedUnitsAlive();

        /// <summary>
        /// 指定したプレイヤーの味方ユニットのリストを取得する
        /// </summary>
        /// <returns>The buddy units.</returns>
        List<IUnit> GetBuddyUnits(IPlayer player);

        /// <summary>
        /// 指定したプレイヤーの敵ユニットのリストを取得する
        /// </summary>
        /// <returns>The opponent units.</returns>
        List<IUnit> GetOpponentUnits(IPlayer player);

        /// <summary>
        /// ユニットが回復するライフの割合を取得する。ブーストを含む
        /// </summary>
        /// <returns>The fever boost life recovery rate.</returns>
        float GetLifeRecoveryRate(IUnit unit);

        /// <summary>
        /// 指定したトリガーグループの状態を取得する
        /// </summary>
        bool GetTriggerGroupStatus(uint triggerGroup);

        /// <summary>
        /// 特殊エリアのレイドボス状態を解除する
        /// </summary>
        /// <param name="eventMaster">特殊エリアに使われるレイドイベントマスターデータ</param>
        IEnumerator TurnOnSpecialArea(WarFieldEventMasterEntry eventMaster);

        /// <summary>
        /// 特殊エリアを初期化する
        /// </summary>
        /// <param name="unit">Unit.</param>
        IEnumerator TurnOffSpecialArea(IUnit unit);

        /// <summary>
        /// 現在の状態をデバッグ用の文字列で返す
        /// </summary>
        string ToStatusString();

        /// <summary>
        /// セーブデータで初期化する
        /// </summary>
        void LoadSaveData(Dictionary<string, object> saveData);

        /// <summary>
        /// 現在の状態をセーブデータにする
        /// </summary>
        Dictionary<string, object> ToSaveData();
    }
}
