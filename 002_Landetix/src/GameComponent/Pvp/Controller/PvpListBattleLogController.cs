/*
 * Renders one battle-log row. Assigning PvpListBattleLog stores the entry and redraws the whole
 * row from it: the character icon, the win or lose background and result sprites, the label
 * colours, the rating-change text and number, the opponent name, the relative time and the grade
 * icon. Initialize passes the cache and the inspector's shader to the icon and must run before the
 * first assignment.
 */
using Landetix.GameComponent.Pvp.Model;
using UnityEngine;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpListBattleLogController : GameBehaviour
    {
        /// <summary>
        /// These sprite names and colours are inspector values. A result of Won picks the win
        /// variants, and every other result picks the lose ones.
        /// </summary>
        [SerializeField]
        private string backgroundSpriteNameWin = "PvpDefendListBGWIN 1";
        [SerializeField]
        private string backgroundSpriteNameLose = "PvpDefendListBGLOSE 1";
        [SerializeField]
        private string resultSpriteNameWin = "PvpDefendTxtWIN 1";
        [SerializeField]
        private string resultSpriteNameLose = "PvpDefendTxtLOSE 1";
        [SerializeField]
        private Shader characterImageShader;
        [SerializeField]
        private Color winLabelColor = new Color32(255, 239, 189, 255);
        [SerializeField]
        private Color loseLabelColor = new Color32(142, 185, 242, 255);
        /// <summary>
        /// The line spacing used for the first rating label when it shows a single message; the
        /// normal rating text resets the spacing to 0.
        /// </summary>
        [SerializeField]
        private int ratingDiffLabel1SpacingYForSimple = 4;
        [SerializeField]
        private PvpListBattleLogCharacterIconController pvpListBattleLogCharacterIconController;
        [SerializeField]
        private UISprite backgroundSprite;
        [SerializeField]
        private UISprite resultSprite;
        [SerializeField]
        private UILabel opponentPlayerNameLabel;
        [SerializeField]
        private UILabel ratingDiffLabel;
        [SerializeField]
        private UILabel ratingDiffTextLabel1;
        [SerializeField]
        private UILabel ratingDiffTextLabel2;
        [SerializeField]
        private UILabel createdAtLabel;
        [SerializeField]
        private UISprite gradeSprite;

        private IPvpListBattleLog pvpListBattleLog;

        /// <summary>
        /// The setter always redraws the row, even when given the entry it already holds.
        /// </summary>
        public IPvpListBattleLog PvpListBattleLog
        {
            get
            {
                return pvpListBattleLog;
            }

            set
            {
                SetPvpListBattleLog(value);
            }
        }

        public void Initialize(IResourceCache resourceCache)
        {
            pvpListBattleLogCharacterIconController.Initialize(resourceCache, characterImageShader);
        }

        public void Show()
        {
            GetComponent<Animation>().Play("ListIN");
        }

        private void SetPvpListBattleLog(IPvpListBattleLog pvpListBattleLog)
        {
            this.pvpListBattleLog = pvpListBattleLog;
            // The main character is always passed as disclosed, so a null main character shows the
            // empty-slot marker instead of the secret one.
            this.pvpListBattleLogCharacterIconController.Setup(pvpListBattleLog.MainCharacter, true);
            UpdateView();
        }

        private void UpdateView()
        {
            UpdateBackgroundSprite();
            UpdateResultSprite();
            UpdateLabelColor();
            UpdateRatingLabel1();
            UpdateRatingDiffLabel();
            UpdateRatingLabel2();
            UpdateOpponentPlayerName();
            UpdateCreatedAtLabel();
            UpdateGradeSprite();
        }

        private void UpdateBackgroundSprite()
        {
            this.backgroundSprite.spriteName = (this.PvpListBattleLog.ResultType == PvpBattleResultType.Won
                ? this.backgroundSpriteNameWin
                : this.backgroundSpriteNameLose);
        }

        private void UpdateResultSprite()
        {
            this.resultSprite.spriteName = (this.PvpListBattleLog.ResultType == PvpBattleResultType.Won
                ? this.resultSpriteNameWin
                : this.resultSpriteNameLose);
        }

        private void UpdateLabelColor()
        {
            // Only gradientBottom is set, so each label's top gradient colour stays as it already
            // was.
            Color color = this.PvpListBattleLog.ResultType == PvpBattleResultType.Won ? this.winLabelColor : this.loseLabelColor;
            this.ratingDiffLabel.gradientBottom = color;
            this.ratingDiffTextLabel1.gradientBottom = color;
            this.ratingDiffTextLabel2.gradientBottom = color;
        }

        /// <summary>
        /// The branches are tested in order. A missing diff gives the failure text. A zero diff
        /// gives the no-change-at-max text when the rating exceeded the display maximum or the
        /// battle was Won, and the no-change-at-min text when the battle was Lost. Every other
        /// case, including a zero diff whose result is neither Won nor Lost, uses the normal text
        /// with spacing 0.
        /// </summary>
        private void UpdateRatingLabel1()
        {
            if (PvpListBattleLog.RatingDiff.HasValue == false)
            {
                this.ratingDiffTextLabel1.text = TeldaRel.Localize.Text.Get("pvp.battle_log.rating_diff_failed");
                this.ratingDiffTextLabel1.spacingY = this.ratingDiffLabel1SpacingYForSimple;
            }
            else if (PvpListBattleLog.RatingDiff.Value == 0 && PvpListBattleLog.ExceededDispMaximumRating)
            {
                this.ratingDiffTextLabel1.text = TeldaRel.Localize.Text.Get("pvp.battle_log.rating_diff_no_diff_max");
                this.ratingDiffTextLabel1.spacingY = this.ratingDiffLabel1SpacingYForSimple;
            }
            else if (PvpListBattleLog.RatingDiff.Value == 0 && PvpListBattleLog.ResultType == PvpBattleResultType.Won)
            {
                this.ratingDiffTextLabel1.text = TeldaRel.Localize.Text.Get("pvp.battle_log.rating_diff_no_diff_max");
                this.ratingDiffTextLabel1.spacingY = this.ratingDiffLabel1SpacingYForSimple;
            }
            else if (PvpListBattleLog.RatingDiff.Value == 0 && PvpListBattleLog.ResultType == PvpBattleResultType.Lost)
            {
                this.ratingDiffTextLabel1.text = TeldaRel.Localize.Text.Get("pvp.battle_log.rating_diff_no_diff_min");
                this.ratingDiffTextLabel1.spacingY = this.ratingDiffLabel1SpacingYForSimple;
            }
            else
            {
                this.ratingDiffTextLabel1.text = TeldaRel.Localize.Text.Get("pvp.battle_log.rating_diff");
                this.ratingDiffTextLabel1.spacingY = 0;
            }
        }

        /// <summary>
        /// Shows the size of the change without its sign; for example, a diff of -12 shows 12. A
        /// missing or zero diff leaves the label empty, matching the single-message branches above.
        /// </summary>
        private void UpdateRatingDiffLabel()
        {
            if (PvpListBattleLog.RatingDiff.HasValue == false || PvpListBattleLog.RatingDiff.Value == 0)
            {
                this.ratingDiffLabel.text = string.Empty;
            }
            else
            {
                this.ratingDiffLabel.text = string.Format("{0:D}", System.Math.Abs(PvpListBattleLog.RatingDiff.Value));
            }
        }

        /// <summary>
        /// A non-zero diff picks the text by sign; for example, 25 shows the up text and -12 shows
        /// the down text. The lifted &gt;= compares the value directly, since HasValue has already
        /// been checked.
        /// </summary>
        private void UpdateRatingLabel2()
        {
            if (PvpListBattleLog.RatingDiff.HasValue == false || PvpListBattleLog.RatingDiff.Value == 0)
            {
                ratingDiffTextLabel2.text = string.Empty;
            }
            else
            {
                ratingDiffTextLabel2.text = PvpListBattleLog.RatingDiff >= 0 ?
                    TeldaRel.Localize.Text.Get("pvp.battle_log.rating_diff_up") :
                    TeldaRel.Localize.Text.Get("pvp.battle_log.rating_diff_down");
            }
        }

        private void UpdateOpponentPlayerName()
        {
            this.opponentPlayerNameLabel.text = PvpListBattleLog.OpponentPlayerName;
        }

        private void UpdateCreatedAtLabel()
        {
            this.createdAtLabel.text = string.Format("{0}", DateUtil.RelativeTimeString(PvpListBattleLog.CreatedAt));
        }

        /// <summary>
        /// Grade must not be null. It is upper-cased into the sprite name, so "s" gives
        /// "PvpIconRankS".
        /// </summary>
        private void UpdateGradeSprite()
        {
            this.gradeSprite.spriteName = string.Format("PvpIconRank{0}", PvpListBattleLog.Grade.ToUpper());
        }
    }
}
