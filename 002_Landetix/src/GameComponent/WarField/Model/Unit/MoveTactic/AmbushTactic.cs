/*
 * A movement tactic that waits for opponents: each time an area is chosen, it looks only at the
 * areas connected to the unit's current one. If any of them holds a living unit on an opposing
 * side, one of those areas is picked at random; otherwise the unit stays where it is. The set of
 * opposing sides is computed once, in whichever of the three constructors is used, from the
 * players the war field reports as opponents of the unit's side.
 */
using System.Collections.Generic;
using Landetix.Model.WarField;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
    /// <summary>
    /// 隣接エリアの敵を狙う待ち伏せ移動戦術
    /// </summary>
    public class AmbushTactic : MoveTacticBase
    {
        /// <summary>
        /// 索敵対象のプレイヤーのサイド
        /// </summary>
        private HashSet<uint> opponentSideSet;

        /// <summary>
        /// コンストラクタ（委任）.
        /// </summary>
        /// <param name="unit">このタクティックを保持しているユニット</param>
        /// <param name="warField">戦場データ</param>
        /// <param name="warFieldEventMaster">イベント情報</param>
        public AmbushTactic(IUnit unit, IWarField warField, WarFieldEventMasterEntry warFieldEventMaster) : base(unit, warField, warFieldEventMaster)
        {
            // Every constructor fills the opponent side set after base setup, since SelectArea
            // reads it.
            InitializeOpponentSideSet(warField, unit.Side);
        }

        /// <summary>
        /// コンストラクタ（委任）
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="warField"></param>
        /// <param name="enemyUnit"></param>
        public AmbushTactic(IUnit unit, IWarField warField, EnemyUnit enemyUnit) : base(unit, warField, enemyUnit)
        {
            InitializeOpponentSideSet(warField, unit.Side);
        }

        /// <summary>
        /// コンストラクタ（委任）.
        /// </summary>
        /// <param name="unit">このタクティックを保持しているユニット</param>
        /// <param name="warField">戦場データ</param>
        /// <param name="targetArea">移動目標エリア</param>
        public AmbushTactic(IUnit unit, IWarField warField, IArea targetArea) : base(unit, warField, targetArea)
        {
            InitializeOpponentSideSet(warField, unit.Side);
        }

        /// <summary>
        /// 設置したプレイヤーの情報で初期化
        /// </summary>
        /// <param name="warField"></param>
        /// <param name="selfSide"></param>
        private void InitializeOpponentSideSet(IWarField warField, uint selfSide)
        {
            // Sides are captured at this point, so changes to the opponent list after construction
            // do not affect targeting.
            opponentSideSet = new HashSet<uint>();

            warField.GetOpponentPlayersBySide(selfSide).ForEach((IPlayer player) => {
                opponentSideSet.Add(player.Side);
            });
        }

        /// <summary>
        /// どのエリアに移動するか決める
        /// </summary>
        /// <returns>移動目標エリア</returns>
        public override IArea SelectArea()
        {
            // ユニットがエリアにいなかったら終了
            if (unit.CurrentArea == null)
            {
                // A unit that is in no area has nowhere to move from, so no area is chosen.
                return null;
            }

            // 隣接するエリアに一つでもユニットがいるならそのエリアを移動対象に
            List<IArea> areaList = unit.CurrentArea.ConnectedAreas.FindAll((IArea area) => {
                IUnit targetArea = area.CurrentUnits.Find((IUnit each) => 
                {
                    // Only living units whose side is in the opponent set count; units on other
                    // sides and dead units are ignored.
                    return opponentSideSet.Contains(each.Side) && each.IsAlive();
                });
                return targetArea != null;
            });

            // いないなら現在のエリアに留まる
            if (areaList.Count == 0)
            {
                return unit.CurrentArea;
            }

            // Range with int bounds excludes the upper bound, so each qualifying area has an equal
            // chance. With 3 areas the index is 0, 1 or 2.
            return areaList[UnityEngine.Random.Range(0, areaList.Count)];
        }
    }
}
