/*
 * Shows a before amount and an after amount for a money requirement. The arrow and the after value
 * animate in and out as the after amount moves between null and a value. BeforeMoney only formats
 * its label, showing null as empty text. AfterMoney plays show or hide animations on those
 * transitions, updates the number widget only when it differs, and for negative values turns the
 * label red and loops "Missing".
 */
using MateAnimatorExt;
using Landetix.GameComponent.CharacterReinforce.Controller;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.CharacterReinforce.Controller
{
    public class RequiredMoneyController : GameBehaviour
    {
        [SerializeField]
        private UILabel beforeMoneyLabel;

        [SerializeField]
        private UILabel afterMoneyLabel;

        [SerializeField]
        private UINumber afterMoneyNumber;

        [SerializeField]
        private AnimatorData arrowAnimation;

        [SerializeField]
        private AnimatorData afterMoneyMainAnimation;

        [SerializeField]
        private AnimatorData afterMoneySubAnimation;

        /// <summary>
        /// These start at 0, not null, so the first non-null AfterMoney does not play "Show"; only
        /// a change from null to a value does.
        /// </summary>
        private int? beforeMoney = 0;
        private int? afterMoney = 0;

        #region プロパティ

        public int? BeforeMoney
        {
            get
            {
                return this.beforeMoney;
            }

            set
            {
                this.SetBeforeMoney(value);
            }
        }

        public int? AfterMoney
        {
            get
            {
                return this.afterMoney;
            }

            set
            {
                this.SetAfterMoney(value);
            }
        }

        #endregion

        private void SetBeforeMoney(int? value)
        {
            this.beforeMoney = value;
            this.beforeMoneyLabel.text = value.HasValue ? value.Value.ToString() : string.Empty;
        }

        /// <summary>
        /// Example: null to 500 plays Show, sets the number to 500, turns the label white and plays
        /// "HasRequiredMoney". 500 to -20 keeps the arrow, updates the number, turns the label red
        /// and loops "Missing". -20 to null calls SetNumber with -20 and true flags, then plays
        /// Hide, leaving the color and sub animation as they were.
        /// </summary>
        private void SetAfterMoney(int? value)
        {
            // 以下の条件を元に処理している。

            // 矢印を出現、消滅
            // マイナスなら赤
            // 金額が遷移したら数値表示を更新する

            // nullから値が入ったら表示

            if (this.afterMoney == null && value != null)
            {
                this.arrowAnimation.PlayAtTime("Show", 0f, false);
                this.afterMoneyMainAnimation.PlayAtTime("Show", 0f, false);
            }

            // 値が入っていたのからnull入ったら閉じる。
            if (this.afterMoney != null && value == null)
            {
                this.afterMoneyNumber.SetNumber(this.afterMoney.Value, true, true, null);
                this.arrowAnimation.PlayAtTime("Hide", 0f, false);
                this.afterMoneyMainAnimation.PlayAtTime("Hide", 0f, false);
            }

            // Assigned only after both transition checks, which compare against the previous
            // value.
            this.afterMoney = value;

            if (this.afterMoney != null)
            {
                // Skips SetNumber when the widget already shows this amount.
                if (this.afterMoneyNumber.Number != this.afterMoney.Value)
                {
                    this.afterMoneyNumber.SetNumber(this.afterMoney.Value, false, false, null);
                }

                if (this.afterMoney.Value < 0)
                {
                    this.afterMoneyLabel.color = Color.red;
                    this.afterMoneySubAnimation.PlayAtTime("Missing", 0f, true);
                }
                else
                {
                    this.afterMoneyLabel.color = Color.white;
                    this.afterMoneySubAnimation.PlayAtTime("HasRequiredMoney", 0f, false);
                }
            }
        }
    }
}
