/*
 * Drives the point result panel of a challenge war field. It shows the base score, then plays the
 * help-item, remaining-turn and loss or surrender adjustments one after another on the bonus
 * label, folds the bonus into the total, and switches background and font when the total crosses
 * score bands. Initialize reads the ranking and chain data and must run before StartAnimation. The
 * run ends in one of three ways: a limit alert, a hand-off to the high score controller (which
 * calls Show back), or the skip controller set to END. OnNextPhase, also reached by the back key,
 * then closes the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.ChallengeWarField.Model;
using Landetix.GameComponent.ChallengeWarField.Model.Ranking;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarField.Controller.Chain;
using Landetix.Library;
using UnityEngine;
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Scene;
using Landetix.GameComponent.WarFieldResult;
using Landetix.GameComponent.Common.Sound;
using TeldaRel.Localize;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Result
{
    public class ChallengeWarFieldPointResultController : GameBehaviour, IBackKeyAcceptable
    {
        /// <summary>
        /// Bounds in seconds for the count-up time from GetDuration, so a tiny change still
        /// animates briefly and a huge change never takes longer than one second.
        /// </summary>
        private const float MinDuration = 1f / 30f;
        private const float MaxDuration = 1f;

        [SerializeField]
        private UILabel totalPointLabel;
        [SerializeField]
        private UILabel totalPointEffectLabel;
        [SerializeField]
        private UILabel totalBonusPointLabel;
        /// <summary>
        /// Slots that receive bonus prefabs in the order bonuses are applied; bonusIndex picks the
        /// next free one.
        /// </summary>
        [SerializeField]
        private List<GameObject> bonusPanels;
        [SerializeField]
        private ChallengeWarFieldResultHighScoreController highScoreController;
        [SerializeField]
        private GameObject particleContainer;
        [SerializeField]
        private ChallengeWarFieldPointResultTransition transition;
        [SerializeField]
        private ChallengeWarFieldTotalPointBGController totalPointBGController;
        [SerializeField]
        private GameObject helpItemBonusPrefab;
        [SerializeField]
        private GameObject turnBonusPrefab;
        [SerializeField]
        private GameObject surrenderBonusPrefab;
        [SerializeField]
        private UIFont whiteFont;
        [SerializeField]
        private UIFont silverFont;
        [SerializeField]
        private UIFont goldFont;
        [SerializeField]
        private UIFont rainbowFont;
        [SerializeField]
        private StaticScoreBoardSettingSO scoreBoardSetting;
        /// <summary>
        /// Font size and effect per score band. SetFont and UpdateTotalScore read it in list order
        /// and stop at the first entry whose MinScore is above the score, so entries are expected
        /// in ascending MinScore.
        /// </summary>
        [SerializeField]
        private List<ScoreSetting> scoreFontSettings;

        /// <summary>
        /// One score band: from MinScore upward the total uses ScoreFontSize and, after bonuses,
        /// the particle prefab at EffectPrefabPath.
        /// </summary>
        [Serializable]
        public class ScoreSetting
        {
            public int MinScore;
            public int ScoreFontSize;
            public string EffectPrefabPath;
        }

        public enum ScoreStatus
        {
            White = 1,
            Silver = 2,
            Gold = 3,
            Rainbow = 4,
        }

        private ChallengeWarFieldPointResultData pointResultData; // リザルト画面で表示するデータ
        /// <summary>
        /// Next index into bonusPanels, reset to 0 in Initialize and advanced by each bonus step.
        /// The turn bonus needs a win and the deduction needs a loss or surrender, so one run uses
        /// at most two slots.
        /// </summary>
        private int bonusIndex;
        private SkipController skipController;
        private UserWarFieldChainDataEntry userWarFieldChainData;

        /// <summary>
        /// Particle prefab path chosen in UpdateTotalScore. It stays null when the bonus total is
        /// zero, and then neither ShowPointEffect nor the high score controller gets an effect.
        /// </summary>
        private string effectName;

        /// <summary>
        /// Set once the close sequence starts, so repeated taps or back presses cannot start
        /// HideRoutine twice.
        /// </summary>
        private bool isClosed;

        /// <summary>
        /// Invoked after HideRoutine finishes; the empty delegate lets it be called without a null
        /// check.
        /// </summary>
        public Action EndAnimation = delegate { };

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Initialize(ChallengeWarFieldMasterEntry challengeWarFieldMaster)
        {
            // Builds the result data from the user's ranking score for this event's key, mode and
            // opening time, plus the stored chain score entry; every later step reads and updates
            // this object.
            var rankingScore = new ChallengeWarFieldSakashoRankingMapper(challengeWarFieldMaster);
            var userRankingScore = new UserChallengeWarFieldRankingScore(rankingScore.RankingKey, rankingScore.Mode, rankingScore.OpenedAt);
            var userWarFieldChainScoreData = DaoExtension.GetFirstEntry<UserWarFieldChainScoreDataEntry>(TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainScoreData>());
            pointResultData = new ChallengeWarFieldPointResultData(userRankingScore, userWarFieldChainScoreData);

            // A ScoreUpperLimit of 0 means no limit is passed to the result data.
            if (challengeWarFieldMaster.ScoreUpperLimit != 0)
            {
                pointResultData.setScoreUpperLimit((int)challengeWarFieldMaster.ScoreUpperLimit);
            }

            userWarFieldChainData = DaoExtension.GetFirstEntry<UserWarFieldChainDataEntry>(TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainData>());
            bonusIndex = 0;
            // The bonus label starts from the stored BonusScore, and each bonus step counts up
            // from this value.
            totalBonusPointLabel.text = pointResultData.BonusScore.ToString();
            totalPointEffectLabel.gameObject.SetActive(false);
            skipController = gameObject.GetComponent<SkipController>();
            effectName = null;

            // The background starts in the band of the base score; PlayBGChangeAnimation moves it
            // later if the total lands in another band.
            StaticScoreBoardSettingSO.ScoreThreshold scoreThresholdSetting = scoreBoardSetting.GetThresholdSetting(pointResultData.BaseScore);
            totalPointBGController.Initialize(scoreThresholdSetting);

            highScoreController.Initialize();
            // The high score controller calls Show to bring this panel back after its own
            // presentation.
            highScoreController.ShowPointResult += Show;

            // 基礎ポイント
            var uiNumber = totalPointLabel.GetComponent<UINumber>();
            uiNumber.SetNumber(pointResultData.BaseScore);
            SetFont(pointResultData.BaseScore);
            totalPointLabel.gameObject.GetComponent<UIWidget>().alpha = 1;

            // The panel is hidden after setup. Unity cannot start a coroutine on an inactive
            // object, so the panel must be active again before StartAnimation.
            gameObject.SetActive(false);

            isClosed = false;
        }

        /// <summary>
        /// ポイントリザルトが描画されて最初のアニメーション開始
        /// </summary>
        public void StartAnimation()
        {
            StartCoroutine(StartAnimationRoutine());
        }

        private IEnumerator StartAnimationRoutine()
        {
            // Registers the panel for the back key, so Back (and through it OnNextPhase) handles
            // back presses until HideRoutine pops the entry.
            HistoryManager.PushBackableElem(this);

            // Counter pattern used throughout: the transition callback decrements it, and the loop
            // yields one frame at a time until it reaches zero.
            int waitCount = 1;
            transition.Show(() => { waitCount--; });
            while (waitCount > 0)
            {
                yield return null;
            }

            // ヘルプアイテムによる増減
            yield return StartCoroutine(AddHelpItemPoint());

            // 残りターン数に応じた増減
            yield return StartCoroutine(AddRemainTurnPoint());

            // 負けた/途中終了の減算
            yield return StartCoroutine(SurrenderDownPoint());

            // スコアの更新
            yield return StartCoroutine(UpdateTotalScore());

            // スコア上限超えたかどうか
            if (pointResultData.IsOverScoreUpperLimit())
            {
                // When the total exceeds the upper limit, an OK alert opens under the root's UI
                // Root child. UpdateChainScoreData runs once more and END is set only after the
                // player closes it. The yield break skips the high score path.
                AlertDialog.OpenOk(transform.root.FindChild("UI Root").transform, Text.Get("challenge_war_field.error.point_limitover.title"), Text.Get("challenge_war_field.error.point_limitover.msg"), () =>
                    {
                        pointResultData.UpdateChainScoreData();
                        skipController.SetEnd();
                    });
                yield break;
            }

            // On a new high score the panel waits one second and plays its high score exit. It
            // then passes the total and its band to the high score controller. ShowPointEffect is
            // deferred until that controller's confirm button is tapped.
            if (pointResultData.IsUpdateHighScore())
            {
                yield return new WaitForSeconds(1f);

                waitCount = 1;
                transition.HideForHighScore(() => { waitCount--; });
                while (waitCount > 0)
                {
                    yield return null;
                }

                // ハイスコアの更新
                StaticScoreBoardSettingSO.ScoreThreshold scoreThreshold = scoreBoardSetting.GetThresholdSetting(pointResultData.GetTotalScore());
                highScoreController.HighScore = pointResultData.GetTotalScore();
                highScoreController.UpdateHighScore(scoreThreshold);
                highScoreController.ConfirmButtonTap += ShowPointEffect;
                highScoreController.StartAnimation(effectName);
            }
            else
            {
                // Without a high score the effect plays at once and END is set, so the next
                // OnNextPhase closes the panel.
                ShowPointEffect();

                skipController.SetEnd();
            }
        }

        // ヘルプアイテムの数値更新
        private IEnumerator AddHelpItemPoint()
        {
            // Only the first help item in the settings whose master type is Score is applied; any
            // further score items are ignored.
            ChallengeWarFieldHelpItemMasterEntry helpItem = null;
            UserWarFieldChainSettingDataEntry settingData = DaoExtension.GetFirstEntry<UserWarFieldChainSettingDataEntry>(TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainSettingData>());
            if (settingData != null && settingData.HelpItemIDs != null)
            {
                // The help item master is looked up from the heap by its type name; it is needed
                // only when the settings list item IDs.
                var helpItemMaster = TeldaRel.Transaction.HeapManager.Get(typeof(ChallengeWarFieldHelpItemMaster).ToString()) as ChallengeWarFieldHelpItemMaster;

                foreach (var id in settingData.HelpItemIDs)
                {
                    ChallengeWarFieldHelpItemMasterEntry item = helpItemMaster.GetFirstMatchedEntry(e => e.ID == id);
                    if (item != null && item.Type == (int)ChallengeWarFieldHelpItemMasterEntry.HelpItemType.Score)
                    {
                        helpItem = item;
                        break;
                    }
                }
            }

            // ヘルプアイテムが使われていなかったら処理を飛ばす
            if (helpItem != null)
            {
                var bonusPanel = bonusPanels[bonusIndex];
                var prefab = helpItemBonusPrefab;
                var helpItemBonus = NGUITools.AddChild(bonusPanel, prefab);
                bonusIndex++;

                var rate = helpItem.EffectValue;
                // The bonus is a percentage of the base score, truncated toward zero: base 1234 at
                // rate 10 gives 123.
                var rateScore = (int)(pointResultData.BaseScore * rate / 100);

                var bonusController = helpItemBonus.GetComponent<ChallengeWarFieldResultBonusController>();
                bonusController.Initialize("+" + rate + "%");
                bonusController.StartAnimation();

                var uiNumber = totalBonusPointLabel.GetComponent<UINumber>();
                // Count-up time scales with the size of the change: 123 points gives 4.1 s,
                // clamped to 1 s.
                var duration = GetDuration(pointResultData.BonusScore, pointResultData.BonusScore + rateScore);
                uiNumber.TimeToComplete = duration;
                var rawWaitCount = 1;
                SetCountUpAnimation(uiNumber, pointResultData.BonusScore, pointResultData.BonusScore + rateScore, () => { rawWaitCount--; });
                var ae = StartCountUpSe();
                while (rawWaitCount > 0)
                {
                    yield return null;
                }
                // BonusScore changes only after the animation, because the from and to values
                // above are read from the old value.
                pointResultData.BonusScore += rateScore;
                // The count-up sound handle may be null; it is stopped once the number settles.
                if (ae != null)
                {
                    ae.Stop();
                    ae = null;
                }

                yield return new WaitForSeconds(0.2f);
            }
        }

        // ターン数ボーナス
        private IEnumerator AddRemainTurnPoint()
        {
            // The turn bonus applies only to a win with rounds left, and its rate grows linearly
            // with RemainingRound.
            if (userWarFieldChainData.Result == UserWarFieldChainDataEntry.ResultType.Win && userWarFieldChainData.RemainingRound > 0)
            {
                var bonusPanel = bonusPanels[bonusIndex];
                var prefab = turnBonusPrefab;
                var turnBonus = NGUITools.AddChild(bonusPanel, prefab);
                bonusIndex++;

                var rate = PointResultConst.TurnBonusRate * userWarFieldChainData.RemainingRound;
                // For example, base 2000 with a computed rate of 15 gives a bonus of 300.
                var remainTurnPoint = (int)(pointResultData.BaseScore * rate / 100);

                var bonusController = turnBonus.GetComponent<ChallengeWarFieldResultBonusController>();
                bonusController.Initialize("+" + rate + "%");
                bonusController.StartAnimation();

                var uiNumber = totalBonusPointLabel.GetComponent<UINumber>();
                var duration = GetDuration(pointResultData.BonusScore, pointResultData.BonusScore + remainTurnPoint);
                uiNumber.TimeToComplete = duration;
                var waitCount = 1;
                SetCountUpAnimation(uiNumber, pointResultData.BonusScore, pointResultData.BonusScore + remainTurnPoint, () => { waitCount--; });
                var ae = StartCountUpSe();
                while (waitCount > 0)
                {
                    yield return null;
                }
                pointResultData.BonusScore += remainTurnPoint;
                if (ae != null)
                {
                    ae.Stop();
                    ae = null;
                }

                yield return new WaitForSeconds(0.2f);
            }
        }

        // 負けた/途中終了のマイナス表記
        private IEnumerator SurrenderDownPoint()
        {
            // Loss and surrender both deduct a fixed percentage of the base score; a win skips
            // this step.
            if (userWarFieldChainData.Result == UserWarFieldChainDataEntry.ResultType.Lose || userWarFieldChainData.Result == UserWarFieldChainDataEntry.ResultType.Surrender)
            {
                var bonusPanel = bonusPanels[bonusIndex];
                var prefab = surrenderBonusPrefab;
                var surrenderBonus = NGUITools.AddChild(bonusPanel, prefab);
                bonusIndex++;

                var lossDownPoint = (int)(pointResultData.BaseScore * PointResultConst.SurrenderRate / 100);

                var bonusController = surrenderBonus.GetComponent<ChallengeWarFieldResultBonusController>();
                bonusController.Initialize("-" + PointResultConst.SurrenderRate + "%");
                bonusController.StartAnimation();

                var uiNumber = totalBonusPointLabel.GetComponent<UINumber>();
                // Duration uses the absolute difference, so a deduction animates as long as an
                // equal gain.
                var duration = GetDuration(pointResultData.BonusScore, pointResultData.BonusScore - lossDownPoint);
                uiNumber.TimeToComplete = duration;
                var waitCount = 1;
                SetCountUpAnimation(uiNumber, pointResultData.BonusScore, pointResultData.BonusScore - lossDownPoint, () => { waitCount--; });
                var ae = StartCountUpSe();
                while (waitCount > 0)
                {
                    yield return null;
                }
                pointResultData.BonusScore -= lossDownPoint;
                if (ae != null)
                {
                    ae.Stop();
                    ae = null;
                }

                yield return new WaitForSeconds(0.2f);
            }
        }

        // 最終スコアの更新
        private IEnumerator UpdateTotalScore()
        {
            // With no net bonus the totals are not animated, and effectName stays null from
            // Initialize; the chain score data is still updated below.
            if (pointResultData.BonusScore != 0)
            {
                var baseUiNumber = totalPointLabel.GetComponent<UINumber>();
                var bonusUiNumber = totalBonusPointLabel.GetComponent<UINumber>();

                // duration設定し直せば、UI表示はこっちで呼んだ時のtimeToCompleを経過する
                var duration = transition.GetDecideDirectionTime() * 5f / 8f;
                baseUiNumber.TimeToComplete = duration;
                bonusUiNumber.TimeToComplete = duration;
                // Only the total label's completion is awaited; the bonus label counts down to 0
                // over the same duration.
                var waitCount = 1;
                SetCountUpAnimation(baseUiNumber, pointResultData.BaseScore, pointResultData.GetTotalScore(), () => { waitCount--; });
                SetCountUpAnimation(bonusUiNumber, pointResultData.BonusScore, 0);

                // Background and font changes run in a parallel coroutine timed against the same
                // count-up.
                PlayBGChangeAnimation(pointResultData.BaseScore, pointResultData.GetTotalScore(), duration);

                var ae = StartCountUpSe();

                // The decide clip starts without a callback, so this routine waits on the
                // count-up, not on the clip.
                transition.DecideDirection(null);

                while (waitCount > 0)
                {
                    yield return null;
                }

                // A drum hit marks the end of the count-up.
                Singleton<DeALAudio>.Instance.Play("Common3DSE", "Drum2");

                if (ae != null)
                {
                    ae.Stop();
                    ae = null;
                }

                // 三重括弧のエフェクト
                totalPointEffectLabel.gameObject.SetActive(true);
                // The effect label mirrors the settled total text.
                totalPointEffectLabel.text = totalPointLabel.text;

                // Picks the effect of the highest band the total reaches. It checks the entries
                // before the last and stops at the first one whose MinScore is above the total.
                for (int i = 0; i < scoreFontSettings.Count - 1; i++)
                {
                    ScoreSetting setting = scoreFontSettings[i];
                    if (setting.MinScore <= pointResultData.GetTotalScore())
                    {
                        effectName = setting.EffectPrefabPath;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Stores the chain score after the bonuses, whether or not any bonus was applied.
            pointResultData.UpdateChainScoreData();
        }

        /// <summary>
        /// Sets the label to defaultValue first, so the count-up starts from that value rather than
        /// whatever the label last showed. It then sets the target with the completion callback;
        /// callers that do not wait pass no callback.
        /// </summary>
        private void SetCountUpAnimation(UINumber uiNumber,int defaultValue, int targetValue, Action callback = null)
        {
            uiNumber.SetNumber(defaultValue);
            uiNumber.SetNumber(targetValue, false, false, callback);
        }

        /// <summary>
        /// UINumberアニメーションの秒数を計算する
        /// </summary>
        /// <returns></returns>
        private float GetDuration(int v0, int v1)
        {
            // Thirty points per second, clamped to MinDuration and MaxDuration: a change of 15
            // takes 0.5 s, 300 takes 1 s, and 0 takes 1/30 s.
            int score = Mathf.Abs(v1 - v0);
            float sec = (float)score / 30f;
            sec = Mathf.Min(Mathf.Max(MinDuration, sec), MaxDuration);

            return sec;
        }

        private void ShowPointEffect()
        {
            // Nothing is spawned when no band was chosen. Otherwise the particle prefab is loaded
            // and parented to particleContainer, which HideRoutine hides.
            if (!string.IsNullOrEmpty(effectName))
            {
                var prefab = ParticlePrefabManager.LoadPrefab(effectName);
                NGUITools.AddChild(particleContainer, prefab);
            }
        }

        private AudioEvent StartCountUpSe()
        {
            // Returns the sound handle so the caller can stop the sound when its count-up ends;
            // callers check it for null.
            var audioEvent = Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "AddNumber");
            return audioEvent;
        }

        /// <summary>
        /// フォントを白・銀・金に更新する
        /// </summary>
        /// <param name="score"></param>
        private void SetFont(int score)
        {
            // The bitmap font comes from the score board band for the score, while the size comes
            // from scoreFontSettings.
            StaticScoreBoardSettingSO.ScoreThreshold scoreThresholdSetting = scoreBoardSetting.GetThresholdSetting(score);
            UIFont font = scoreThresholdSetting.NumberFont;

            int fontSize = 46; // デフォルトのフォントサイズ
            // Same band walk as in UpdateTotalScore: the last entry reached before one with a
            // higher MinScore sets the size, and 46 stays if none qualifies.
            for (int i = 0; i < scoreFontSettings.Count-1; i++)
            {
                ScoreSetting setting = scoreFontSettings[i];
                if (setting.MinScore <= score)
                {
                    fontSize = setting.ScoreFontSize;
                }
                else
                {
                    break;
                }
            }

            // The total label and its effect label get the same font and size, so the overlay
            // matches.
            totalPointLabel.GetComponent<UILabel>().bitmapFont = font;
            totalPointLabel.GetComponent<UILabel>().fontSize = fontSize;
            totalPointEffectLabel.GetComponent<UILabel>().bitmapFont = font;
            totalPointEffectLabel.GetComponent<UILabel>().fontSize = fontSize;
        }

        private void PlayBGChangeAnimation(int startValue, int targetValue, float duration)
        {
            StartCoroutine(PlayBGChangeAnimationRoutine(startValue, targetValue, duration));
        }

        private IEnumerator PlayBGChangeAnimationRoutine(int startValue, int targetValue, float duration)
        {
            StaticScoreBoardSettingSO.ScoreThreshold startScoreThreshold = scoreBoardSetting.GetThresholdSetting(startValue);
            StaticScoreBoardSettingSO.ScoreThreshold targetScoreThreshold = scoreBoardSetting.GetThresholdSetting(targetValue);

            // Bands are compared by MinScore; if the count stays within one band, neither
            // background nor font changes.
            if (startScoreThreshold.MinScore == targetScoreThreshold.MinScore)
            {
                yield break;
            }

            // Going up, the switch waits until the count passes the target band's lower edge;
            // going down, until it drops below the start band's lower edge. Crossing several bands
            // still switches only once, straight to the target band.
            if (startValue < targetValue)
            {
                float changeWaitTime = GetWaitTime(startValue, targetValue, duration, targetScoreThreshold.MinScore);
                if (changeWaitTime > 0)
                {
                    yield return new WaitForSeconds(changeWaitTime);
                }
                
                totalPointBGController.GradeUpBackground(targetScoreThreshold);
            }
            else
            {
                float changeWaitTime = GetWaitTime(startValue, targetValue, duration, startScoreThreshold.MinScore);
                if (changeWaitTime > 0)
                {
                    yield return new WaitForSeconds(changeWaitTime);
                }

                totalPointBGController.GradeDownBackground(targetScoreThreshold);
            }

            // The font follows the new band after the background switch.
            SetFont(targetValue);
        }

        /// <summary>
        /// Returns the time at which a count following start + (target - start) * sin(πt / (2 *
        /// duration)) reaches thresholdValue, i.e. t = duration * (2/π) * asin(rate), or 0 if the
        /// threshold is not crossed. Example: start 1000, target 2000, threshold 1500, duration 1 s
        /// gives rate 0.5, asin π/6 and t = 1/3 s. Going 900 to 2100 with threshold 2000 gives rate
        /// 0.917 and about 0.74 s.
        /// </summary>
        private float GetWaitTime(int startValue, int targetValue, float duration, int thresholdValue)
        {
            // Upward or equal: there is no wait if the start is already at or above the threshold
            // or the target stays below it. When start equals target one of these always holds, so
            // the division below never has a zero denominator.
            if (startValue <= targetValue)
            {
                if (startValue >= thresholdValue || targetValue < thresholdValue)
                {
                    return 0;
                }
            }

            // Downward: there is no wait if the target is still at or above the threshold or the
            // start is already below it.
            if (targetValue < startValue)
            {
                if (targetValue >= thresholdValue || startValue < thresholdValue)
                {
                    return 0;
                }
            }

            // Fraction of the way from start to target at which the threshold lies; after the
            // checks above it is between 0 and 1.
            float rate = (float)(thresholdValue - startValue) / (float)(targetValue - startValue);
            var time = duration * (2f / Mathf.PI) * Mathf.Asin(rate);
            return time;
        }
        
        public void OnNextPhase()
        {
            // Each call advances the skip controller. Once the state is END the panel closes, and
            // isClosed keeps later calls from closing it again.
            skipController.GoToNext();

            // 終了判定
            if (skipController.GetState() == SkipState.END && !isClosed)
            {
                isClosed = true;
                StartCoroutine(HideRoutine(EndAnimation));
            }
        }

        /// <summary>
        /// Hides spawned particles, plays the select sound and waits for the exit clip. It then
        /// pops the back-key entry pushed in StartAnimationRoutine, deactivates the panel and calls
        /// callback.
        /// </summary>
        public IEnumerator HideRoutine(Action callback)
        {
            particleContainer.gameObject.SetActive(false);
            Singleton<DeALAudio>.Instance.Play("CommonUISE", "Select_Normal");

            int waitCount = 1;
            transition.Hide(() => { waitCount--; });
            while (waitCount > 0)
            {
                yield return null;
            }

            HistoryManager.PopBackableElem();
            gameObject.SetActive(false);
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// ポイントリザルト表示
        /// </summary>
        public void Show()
        {
            // Reached through highScoreController.ShowPointResult: reactivates the panel and plays
            // the exit clip in reverse to bring it back. It then sets END so the next OnNextPhase
            // closes it.
            gameObject.SetActive(true);

            //ハイスコアの時
            transition.ShowForHighScore(null);
            skipController.SetEnd();
        }

        public void Back()
        {
            // The back key acts like a tap to the next phase.
            OnNextPhase();
        }
    }
}
