/*
 * Shows the challenge power panel in one of three states: counting, challenges left, or gem
 * recovery needed. It does this by toggling paired objects and backgrounds and by setting the
 * status sprite. Initialize stores the master entry and the user model and draws once. UpdateView
 * can be called again later; without an argument it draws only the two non-counting states.
 */
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Controller
{
    public class ChallengePowerController : GameBehaviour
    {
        #region Serialize Fields

        [SerializeField] private UILabel enabledLabel;      //!< チャレンジ回数残量ラベル
        [SerializeField] private UILabel countingLabel;     //!< 集計までの残り時間ラベル
        [SerializeField] private UILabel necessaryGemLabel; //!< チャレンジ回数回復に必要なジェムの数ラベル

        [SerializeField] private GameObject enabledGO;      //!< チャレンジ回数が存在する場合に表示するオブジェクト
        [SerializeField] private GameObject countingGO;     //!< 集計中の場合に表示するオブジェクト
        [SerializeField] private GameObject necessaryGemGO; //!< チャレンジ回数不足の際に表示するオブジェクト

        [SerializeField] private GameObject enabledBG;        //!< チャレンジ回数存在時の背景
        [SerializeField] private GameObject unableBG;         //!< チャレンジ回数存在しない時の背景

        [SerializeField] private UISprite statusSprite;        //!< ステータスを示す画像

        [SerializeField] private string necessaryGemFormat = "x {0}";   //!< 回復に必要なジェムの個数表示を行うテキストの書式

        #endregion

        /// <summary>
        /// A fixed count shown in the recovery label. It is not read from the master entry or the
        /// user model.
        /// </summary>
        private static uint NecessaryGemNum = 5; //!< 回復に必要なジェムの個数。

        #region Private Field

        private Dao.MasterData.ChallengeWarFieldMasterEntry challengeWarFieldMaster;
        private Landetix.Model.ChallengeWarField.UserChallengeWarFieldModel userChallegeWarFieldModel;   //!< ユーザーモデル

        #endregion

        #region Unity Life Cycle

        private void OnDestroy()
        {
        }

        #endregion

        #region Public Method

        public void Initialize(Dao.MasterData.ChallengeWarFieldMasterEntry challengeWarFieldMaster,
                               Landetix.Model.ChallengeWarField.UserChallengeWarFieldModel userChallegeWarFieldModel,
                               bool isCounting)
        {
            this.challengeWarFieldMaster = challengeWarFieldMaster;
            this.userChallegeWarFieldModel = userChallegeWarFieldModel;
            this.UpdateView(isCounting);
        }

        /// <summary>
        /// 表示を行います。
        /// </summary>
        public void UpdateView(bool isCounting = false)
        {
            // The counting check comes first, so a user who still has power left sees the counting
            // state while counting is on.
            var count = this.userChallegeWarFieldModel.ChallengePower.Value;
            if (isCounting)
            {
                this.enabledGO.SetActive(false);
                this.countingGO.SetActive(true);
                this.necessaryGemGO.SetActive(false);

                this.enabledBG.SetActive(false);
                this.unableBG.SetActive(true);

                this.statusSprite.spriteName = "TextCounting";

                // Divided by 1000 to get seconds, the unit CountedAt is compared in here. The
                // remaining seconds become whole minutes; for example, 150 seconds left gives 2.
                long now = DateUtil.UnixTime() / 1000;
                uint min = (uint)((this.challengeWarFieldMaster.CountedAt - now) / 60);
                this.countingLabel.text = TeldaRel.Localize.Text.Get("challenge_war_field.challenge_power.curing_count", min);
            }
            else if (count > 0)
            {
                this.enabledGO.SetActive(true);
                this.countingGO.SetActive(false);
                this.necessaryGemGO.SetActive(false);

                this.enabledBG.SetActive(true);
                this.unableBG.SetActive(false);

                this.statusSprite.spriteName = "TextChallenge";

                this.enabledLabel.text = TeldaRel.Localize.Text.Get("challenge_war_field.challenge_power.enabled", count);
            }
            else
            {
                // With no power left, only the gem object is shown, on the enabled background.
                this.enabledGO.SetActive(false);
                this.countingGO.SetActive(false);
                this.necessaryGemGO.SetActive(true);

                this.enabledBG.SetActive(true);
                this.unableBG.SetActive(false);

                this.statusSprite.spriteName = "TextReChallenge";

                // With the default format and NecessaryGemNum of 5, the label reads "x 5".
                this.necessaryGemLabel.text = string.Format(this.necessaryGemFormat, NecessaryGemNum);
            }
        }

        #endregion
    }
}
