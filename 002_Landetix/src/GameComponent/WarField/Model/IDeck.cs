using Landetix.GameComponent.WarField.Model.Chain;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model {
    /// <summary>
    /// A side's deck of units, driven by round, turn and action steps. The coroutines must be run
    /// in game order: turn begin, unit action begin and end, finish, turn end, round end.
    /// </summary>
    public interface IDeck {
        /// <summary>
        /// デッキ ID
        /// </summary>
        uint ID { get; }

        /// <summary>
        /// デッキに所属しているユニットのリスト
        /// </summary>
        List<IUnit> Units { get; }

        /// <summary>
        /// デッキの所属している陣営
        /// </summary>
        uint Side { get; }

        /// <summary>
        /// 現在アクションを行うユニットを取得する
        /// </summary>
        IUnit CurrentUnit { get; }

        /// <summary>
        /// この後、Modelの初期化開始
        /// </summary>
        void PostInitialize(IWarField warField, IPlayer player, WarFieldChainData chainData);

        /// <summary>
        /// Roundの終了処理
        /// </summary>
        IEnumerator ProcessEndingOfRound();

        /// <summary>
        /// Turnのスタート時の処理
        /// </summary>
        IEnumerator ProcessBeginningOfTurn();

        /// <summary>
        /// Turnの終了時の処理
        /// </summary>
        IEnumerator ProcessEndingOfTurn();

        /// <summary>
        /// Unitのアクションの開始時処理
        /// </summary>
        IEnumerator ProcessBeginningOfUnitAction();

        /// <summary>
        /// Unitのアクションの終了時処理
        /// </summary>
        IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit);

        /// <summary>
        /// アクションの終了時の処理を終わらせるための処理
        /// </summary>
        IEnumerator FinishEndingOfUnitAction();

        /// <summary>
        /// このデッキにある、全てのキャラクターの残りライフの値
        /// </summary>
        /// <returns>The remaining life.</returns>
        uint TotalRemainingLife();
        
        /// <summary>
        /// このデッキに所属しているユニットのうち、どこかのエリアに所属しているユニットのリスト
        /// </summary>
        /// <returns>The units on any area.</returns>
        List<IUnit> UnitsOnAnyArea();

        /// <summary>
        /// 現在のユニットを後にまわす
        /// </summary>
        void PostponeCurrentUnit();

        /// <summary>
        /// アクタクタ-が指定しているユニットを代表して選び返す
        /// </summary>
        IUnit SelectUnitForAction();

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
