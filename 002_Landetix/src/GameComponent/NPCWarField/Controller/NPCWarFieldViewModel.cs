using Landetix.Model.WarField;
using Landetix.Model.WorldMap;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    /// <summary>
    /// NPC戦で使用する戦場のクラス
    /// </summary>
    public class NPCWarFieldViewModel : AbstractWarFieldViewModel
    {
        /// <summary>
        /// モデルを受け取るコンストラクタ
        /// </summary>
        /// <param name='model'>
        /// Model.
        /// </param>
        public NPCWarFieldViewModel(WarFieldModel model) : base(model)
        {
        }

        /// <summary>
        /// モデルと選択状態を受け取るコンストラクタ
        /// </summary>
        /// <param name='model'>
        /// Model.
        /// </param>
        /// <param name='isSelected'>
        /// If set to <c>true</c> is selected.
        /// </param>
        public NPCWarFieldViewModel(WarFieldModel model, bool isSelected) : base(model, isSelected)
        {
        }

        /// <summary>
        /// 地図上に表示するかどうか
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is displayed; otherwise, <c>false</c>.
        /// </value>
        public override bool IsDisplayed {
            // Always true, so every NPC war field is shown on the map whatever its selection state
            // or model holds; the base class value is never consulted, and no NPC field can be
            // hidden here.
            get {
                return true;
            }
        }
    }
}
