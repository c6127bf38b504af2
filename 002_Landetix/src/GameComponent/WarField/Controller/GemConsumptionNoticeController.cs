/*
 * Holds a label for a gem amount and decides whether a remaining continue count is low enough to
 * show a notice.
 */
namespace Landetix.GameComponent.WarField.Controller {
    public class GemConsumptionNoticeController : GameBehaviour {
        #region Fields and Properties

        public UILabel countLabel;

        #endregion

        #region Control

        public void Setup(uint amount) {
            this.countLabel.text = amount.ToString();
        }

        private uint remainingContinueCountThreshold = 10;

        #endregion

        #region Utility

        /// <summary>
        /// The threshold is inclusive: with the default 10, a count of 10 shows the notice and 11
        /// does not.
        /// </summary>
        public bool ShouldShowRemainingContinueCountNotice(uint remainingContinueCount) {
            return (remainingContinueCount <= this.remainingContinueCountThreshold);
        }

        #endregion
    }
}
