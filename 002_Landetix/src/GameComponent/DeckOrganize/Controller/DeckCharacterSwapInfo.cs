/*
 * Carries the details of one character swap inside a single deck. It pairs the dragged unit, slot
 * and character with the unit, slot and character they were dropped on. It has no behavior, so the
 * code that receives it decides how the swap is applied.
 */
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.DeckOrganize.Controller {
    /// <summary>
    /// デッキ内のキャラクター入れ替え情報。
    /// </summary>
    public class DeckCharacterSwapInfo {
        /// <summary>
        /// 書き換え対象のデッキ
        /// </summary>
        public byte DeckID { get; set; }

        /// <summary>
        /// ドラッグされたスロットの番号(それが何だったかは関係ない)
        /// </summary>
        public byte DragTargetUnitID { get; set; }

        /// <summary>
        /// Together with DragTargetUnitID, this gives the position the drag started from.
        /// </summary>
        public byte DragTargetSlotID { get; set; }

        /// <summary>
        /// ドラッグされた対象
        /// </summary>
        public IOrganizedSpecialFeatureUserCharacter DragTargetCharacter { get; set; }

        /// <summary>
        /// ドロップされたスロットの番号(それが何だったかは関係ない)
        /// </summary>
        public byte DropTargetUnitID { get; set; }

        /// <summary>
        /// Together with DropTargetUnitID, this gives the position the drag ended on.
        /// </summary>
        public byte DropTargetSlotID { get; set; }

        /// <summary>
        /// ドロップされた対象
        /// </summary>
        public IOrganizedSpecialFeatureUserCharacter DropTargetCharacter { get; set; }
    }
}
