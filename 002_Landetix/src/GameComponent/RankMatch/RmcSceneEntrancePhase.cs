/*
 * Runs the entrance step of the rank-match scene as one coroutine, PhaseLoop, started when the
 * phase begins. It records a session checkpoint, refreshes masters, picks the BGM and settles
 * rewards and the user grade through background jobs. It then either ends on an out-of-event view,
 * jumps straight to "Top" when a round is still in progress, or shows the header, footer and
 * advance UI and waits for the player's tap. That tap runs OnTapGoToTopButton, which checks the
 * deck, event state, inventory capacity, deck cost and battle power in that order before starting
 * matchmaking and GotoTop. Session state lives in RmcSessionAPI and HeapManager keys that other
 * phases also read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TeldaRel;
using TeldaRel.Localize;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;
using Landetix.GameComponent.Common;
using Landetix.Model;
using Landetix.Model.RankMatch;
using Landetix.Model.SceneParameter;

using AlertDialog = Landetix.GameComponent.Common.UI.AlertDialog;
using BgType = Landetix.GameComponent.Common.UI.BackgroundColorFilter.BgFilterType;
using HudManager = Landetix.GameComponent.Hud.HudManager;
using HudMode = Landetix.GameComponent.Hud.HudMode;
using InventoryModel=Landetix.Model.Inventory.InventoryModel;
using SceneSwitcher = Landetix.GameComponent.Common.SceneSwitcher;
using UIMisc = Landetix.GameComponent.Common.UI.UIMisc;
using UserModel = Landetix.Model.UserModel;
using Landetix.GameComponent.Common.StateMachine;



namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// Entrance phase of the rank-match phase state machine; it leaves by calling Goto("Top"),
    /// either straight from PhaseLoop when a round is in progress or from GotoTop after a
    /// successful tap.
    /// </summary>
    public class RmcSceneEntrancePhase : RmcScenePhaseBase
    {
        public RmcSceneEntrancePhase()
        {
        }

        /// <summary>
        /// PhaseLoop is started by its string name so that OnFinish can stop it with the same
        /// string. Unity runs the coroutine at once up to its first yield, so any of its steps that
        /// do not yield run before the setup flags below are reset.
        /// </summary>
        public override void OnBegin(string prev)
        {
            StartCoroutine("PhaseLoop");

            // 毎回初期化しないと、セットアップしたつもりの表示が出ていない可能性がある
            RmcHeaderController.IsSetupDone = false;
            RmcUITopControler.IsSetupDone = false;
            RmcUIPrepareController.IsSetupDone = false;
        }

        /// <summary>
        /// Only stops PhaseLoop; coroutines started here from an IEnumerator, such as GotoTop or
        /// the period views, keep running.
        /// </summary>
        public override void OnFinish(string next)
        {
            StopCoroutine("PhaseLoop");
        }

        /// <summary>
        /// Steps run in a fixed order: masters, BGM, rewards, event-state branch, league
        /// membership, day-change dialog, position refresh, weather, then either the in-round jump
        /// to Top or the header and advance UI. The end and calculating branches stop early with
        /// yield break and never reach the header setup.
        /// </summary>
        public IEnumerator PhaseLoop()
        {
            // Sesssionチェックポイントの記録
            RmcSessionAPI.CheckPoint = RmcSessionCheckPoint.Entrance;

            // ローカルに保存したDaoを更新する
            RmcDaoAPI.UpdateDirtyDao();

            // Cached once and used for every view controller in the rest of the loop.
            RmcUIController ui = RmcUIController.Instance;

            // 古い場合はマスターを更新する
            IEnumerator getBoumaruMasters = RmcTransactionAPI.GetAllBoumaruMasterIfOld();
            // The nested enumerator is stepped by hand, so each of its steps takes exactly one
            // frame and any value it yields, such as a wait object, is ignored.
            while (getBoumaruMasters.MoveNext())
            {
                yield return null;
            }

            // Read before LastAccessEntranceTime is overwritten, so lastAccessDay and
            // previousFeverState describe the previous entrance and can be compared with the
            // current one.
            long lastAccessTime = RmcSessionAPI.LastAccessEntranceTime;
            long accessTime = RmcTime.Now;
            int lastAccessDay = RmcEventPeriodAPI.GetDay(lastAccessTime);
            int accessDay = RmcEventPeriodAPI.GetDay(accessTime);

            // 現時刻のtermIDをセッションへ
            int accessTerm = RmcEventPeriodAPI.GetTermID(accessTime);

            // エントランス時刻を更新する
            RmcSessionAPI.LastAccessEntranceTime = accessTime;
            // Later steps read the term from the session rather than from accessTerm: the
            // next-period lookup uses TermID + 1, and the position and league-size queries use
            // TermID.
            RmcSessionAPI.TermID = accessTerm;

            // イベント状態の取得
            RmcEventState currentEventState = RmcEventPeriodAPI.GetEventState(accessTime);
            RmcFeverState previousFeverState = RmcEventPeriodAPI.GetFeverState(lastAccessTime);
            RmcFeverState currentFeverState = RmcEventPeriodAPI.GetFeverState(accessTime);

            // Sunny is the default; NotAvailable or Calclating gives Truce, and otherwise an
            // active fever gives Fever. For example, a calculating period during a fever still
            // gives Truce, because the event-state test comes first.
            RmcBGMState nextBGMState = RmcBGMState.Sunny;

            // BGMステートの決定
            if (currentEventState == RmcEventState.NotAvailable
                || currentEventState == RmcEventState.Calclating)
            {
                nextBGMState = RmcBGMState.Truce;
            }
            else if (currentFeverState == RmcFeverState.Fever)
            {
                nextBGMState = RmcBGMState.Fever;
            }

            RmcBGMState currentBGMState = RmcSoundController.Instance.BGMState;

            // もし現在と次のステートが違えば、切っかえを待つ
            if (currentBGMState != nextBGMState)
            {
                // The wait gives up 3 seconds of Time.time after it starts, and SetBGMState is
                // called whether or not the bank finished loading.
                float bgmBankWaitStartTime = Time.time;

                while (!RmcSoundController.Instance.IsBGMBankLoaded(nextBGMState))
                {
                    // 無限ループを阻害するタイムアウト用。実際にはSparkのストリーミング問題で、
                    // ここで待ち状態が解除されても裏でBGM Bankのロードが続いているので、ゲーム全体の
                    // 安定性を保つためにタイムアウト仕様は変更しないでください

                    if (Time.time >= bgmBankWaitStartTime + 3)
                    {
                        break;
                    }

                    yield return null;
                }

                RmcSoundController.Instance.SetBGMState(nextBGMState);
            }

            // 報酬関連
            List<RmcRewardAPI.RewardsInfo> rewards = new List<RmcRewardAPI.RewardsInfo>();
            List<RmcRewardAPI.RewardsInfo> rewardsFailed = new List<RmcRewardAPI.RewardsInfo>();
            Job checkRewardsJob = new Job(
                RmcRewardAPI.CheckRewards(accessTime, rewards, rewardsFailed),
                "RmcSceneEntrancePhase.CheckRewards");
            JobManager.Run(checkRewardsJob);

            // Runs in parallel with the reward check; neither job is waited on until after the
            // optional title logo.
            Job updateUserGradeJob = new Job(
                RmcTransactionAPI.UpdateUserGradeIfOld(),
                "RmcSceneEntrancePhase.UpdateUserGrade"
            );
            JobManager.Run(updateUserGradeJob);

            if (RmcGlobalDataCache.Instance.ShouldShowEventOpeningLogo)
            {
                // The flag is cleared before the logo plays, so the logo is not shown again on the
                // next entrance unless something sets the flag again.
                RmcGlobalDataCache.Instance.ShouldShowEventOpeningLogo = false;
                string titleLogoTexturePath = RmcParams.TitleLogoTexturePath(RmcSystemAPI.EventID);
                ui.UITitleCtrl.TexturePath = titleLogoTexturePath;
                ui.UITitleCtrl.Initialize();

                // The null test ends the wait if the title controller has been destroyed before
                // reporting IsEnded.
                while (ui.UITitleCtrl != null && !ui.UITitleCtrl.IsEnded)
                {
                    // タイトルロゴ演出終了まで待つ
                    yield return null;
                }
            }

            // Both jobs must finish, because the reward lists are used right after and the grade
            // may feed the header and league data later.
            while (!checkRewardsJob.IsDone || !updateUserGradeJob.IsDone)
            {
                yield return null;
            }

            // Rewards are granted first, then the history is written from both the granted and the
            // failed lists, and only then are the granted ones displayed.
            RmcRewardAPI.GiveRewardsToPlayer(rewards);
            RmcRewardAPI.UpdateGotRewardHistory(rewards, rewardsFailed);

            IEnumerator display = RmcCommonTransaction.DisplayRewards(ui.Root.gameObject, rewards);
            while (display.MoveNext()) { yield return null; }
            // ここまで報酬処理関連

            if (currentEventState == RmcEventState.NotAvailable)
            {
                // The end view is started without waiting and with hideUI false, since no header
                // or footer has been shown yet in this loop. FixAcquiredPointIfInRound checks the
                // battle state itself.
                StartCoroutine(ShowEndEventPeriodView(false));
                // 接触リストを捨てる
                RemoveOpponentCandidatesCache();

                FixAcquiredPointIfInRound(accessTime);
                yield break;
            }
            else if (currentEventState == RmcEventState.Calclating)
            {
                // Calculating state: the following term decides the view. If it has no period, the
                // end view is shown; otherwise the out-of-period view gets the next day and that
                // period's start time.
                var nextPeriodData = RmcEventPeriodAPI.GetEventPeriodOfTermID(RmcSessionAPI.TermID + 1);

                if (nextPeriodData == null)
                {
                    StartCoroutine(ShowEndEventPeriodView(false));
                }
                else
                {
                    // メンテナンス画面を表示する
                    long nextPeriodStartTime = nextPeriodData.Start;
                    StartCoroutine(ShowOutOfEventPeriodView(accessDay + 1, nextPeriodStartTime, false));
                }

                // 接触リストを捨てる
                RemoveOpponentCandidatesCache();

                if (RmcSessionAPI.BattleState != RmcBattleState.NotInRound)
                {
                    FixAcquiredPointIfInRound(accessTime);
                }

                yield break;
            }
            else
            {
                // The point is captured before FixAcquiredPointIfInRound runs, so the time-limit
                // view shows the value as it stood before fixing. The loop waits for that view to
                // close.
                bool isEnemyRetreated = RmcSessionAPI.CheckEnemyRetreated(accessTime);
                if (isEnemyRetreated)
                {
                    uint retreatedPoint = RmcSessionAPI.AcquiredPoint;
                    FixAcquiredPointIfInRound(accessTime);
                    yield return StartCoroutine(ShowTimeLimitView(retreatedPoint));
                }
            }

            // リーグメンバーをクライアントまたは、サーバから取得する
            if (RmcLeagueAPI.GetLeagueMembers(accessDay).Count < 10)
            {
                // クライアント持ち以上のリーグメンバーを要求
                yield return StartCoroutine(
                    RmcTransactionAPI.GetLeagueMember(new int[] { accessDay },
                                                        RmcDaoAPI.LeagueMemberData));

                // Runs when fewer than 10 members are held locally for today. If the server fetch
                // still yields none, the user is entered into the league. If the list is still
                // empty after that, the exception ends PhaseLoop.
                if (RmcLeagueAPI.GetLeagueMembers(accessDay).Count == 0)
                {
                    // ここでリーグレスポンスにいなければエラー
                    yield return StartCoroutine(
                        RmcTransactionAPI.EntryToLeague(accessDay, RmcDaoAPI.LeagueMemberData));
                    if (RmcLeagueAPI.GetLeagueMembers(accessDay).Count == 0)
                    {
                        throw new Exception("failed to entry user to the league at day " + accessDay);
                    }
                }
            }

            // 次の日に入っていたらここで報酬ダイアログ
            if (accessDay != lastAccessDay)
            {
                // Runs only when the day differs from the previous entrance. The league parameters
                // for the current grade feed the opening dialog, and the loop waits until that
                // dialog is hidden.
                RmcLeagueMakingParamDataEntry leagueData =
                    RmcLeagueAPI.GetLeagueMakingParam(RmcUserAPI.MyGrade);

                // 接触リストを捨てる
                RemoveOpponentCandidatesCache();

                uint gradeID = leagueData.Grade;
                int up3Num = leagueData.Up3;
                int up2Num = leagueData.Up2;
                int up1Num = leagueData.Up1;

                ui.UIOpeningCtrl.Setup(accessDay, gradeID, up3Num, up2Num, up1Num);
                yield return null;

                ui.UIOpeningCtrl.Show();

                while (ui.UIOpeningCtrl.IsVisible)
                {
                    yield return null;
                }
            }

            // ---- 順位状態の更新
            long lastPositionUpdateTime = 0;

            object lastPositionUpdateTimeObject = HeapManager.Get("RankMatch.LastPositionUpdateTime");
            if (lastPositionUpdateTimeObject != null)
            {
                lastPositionUpdateTime = (long)lastPositionUpdateTimeObject;
            }

            // The ranking screen's position info is consumed once, since it is removed right after
            // being read. It only updates the local time and the session position, not the heap
            // timestamp.
            var rankingPositionInfo = HeapManager.Get("RankMatch.RankingPositionInfoKey")
                as RmcRankingDataRetriever.RankingPositionInfo;
            HeapManager.Remove("RankMatch.RankingPositionInfoKey");

            // ランキング画面からの順位情報が存在し、最終更新時刻より新しければ、それで
            // 最終更新時刻を更新する（サーバリクエスト不要）
            if (rankingPositionInfo != null
                && rankingPositionInfo.CheckedTime > lastPositionUpdateTime)
            {
                lastPositionUpdateTime = rankingPositionInfo.CheckedTime;
                RmcSessionAPI.LastCheckedPosition = rankingPositionInfo.Position;
            }

            // The position is refreshed when the last update is more than 1800 units old. For
            // example, with a last update of 1000, a current time of 2801 refreshes and 2800 does
            // not.
            if (lastPositionUpdateTime + 1800 < RmcTime.Now)
            {
                // ローカルか通信で順位を更新する
                RmcLeagueAPI.PositionInfo userPositionInfo = new RmcLeagueAPI.PositionInfo();

                IEnumerator getUserPos = RmcLeagueAPI.GetUserPosition(RmcSessionAPI.TermID, userPositionInfo);

                while (getUserPos.MoveNext())
                {
                    yield return null;
                }

                // Only this branch rewrites the heap timestamp; Remove before Add replaces the old
                // entry.
                RmcSessionAPI.LastCheckedPosition = userPositionInfo.Position;
                lastPositionUpdateTime = RmcTime.Now;
                HeapManager.Remove("RankMatch.LastPositionUpdateTime");
                HeapManager.Add("RankMatch.LastPositionUpdateTime", lastPositionUpdateTime);
            }
            // ---- ここまで順位状態の更新


            // ---- 周囲情報の演出
            RmcSessionAPI.FeverState = currentFeverState;
            // Weather is applied on every entrance, in the session, the 3D view and the footer.
            // The fever end time is set only while a fever is active.
            Rmc3DFacade.SetWeather(currentFeverState);

            // フィーバー終了時刻を取得して表示
            if (currentFeverState == RmcFeverState.Fever)
            {
                long limitTime = RmcEventPeriodAPI.GetFevertimePeriod(accessTime).End;
                ui.FooterCtrl.SetFeverLimitTime(limitTime);
            }

            ui.FooterCtrl.SetWeather(currentFeverState);

            // The storm view plays only on a change since the previous entrance: Setup(true) when
            // a fever starts, and Setup(false) when one ends.
            if (previousFeverState != currentFeverState)
            {
                if (currentFeverState == RmcFeverState.Fever)
                {
                    ui.UIStormCtrl.Setup(true);
                    yield return null;
                    ui.UIStormCtrl.Show();

                    while (ui.UIStormCtrl.IsVisible)
                    {
                        yield return null;
                    }
                }
                else if (previousFeverState == RmcFeverState.Fever
                            && currentFeverState != RmcFeverState.Fever)
                {
                    ui.UIStormCtrl.Setup(false);
                    yield return null;
                    ui.UIStormCtrl.Show();

                    while (ui.UIStormCtrl.IsVisible)
                    {
                        yield return null;
                    }
                }
            }
            // ---- ここまで周囲情報の演出

            if (RmcSessionAPI.BattleState != RmcBattleState.NotInRound)
            {
                // A round is still in progress, so the header and advance UI are skipped, the deck
                // units appear and the phase moves to Top.
                SetupAndAppearUserUnits3D();
                RmcScenePhaseStateMachine.Instance.Goto("Top");
                yield break;
            }

            // ---- ヘッダへの情報渡しと演出
            uint currentPoint = RmcPointAPI.GetDayTotalPoint(RmcEventPeriodAPI.CurrentDay);
            // Always 0 here; it is passed as the spot ID to the header.
            uint currentSpotID = 0;
            // The end of today's final period becomes the header's end time; a missing entry ends
            // PhaseLoop with an exception.
            RmcEventPeriodDataEntry finalPeriodEntry = RmcEventPeriodAPI.GetFinalPeriodOfTheDay(RmcEventPeriodAPI.CurrentDay);
            if (finalPeriodEntry == null)
            {
                throw new Exception("Could not get Today's FinalPeriod!");
            }
            long endTimeInSec = finalPeriodEntry.End;

            uint currentGradeID = RmcUserAPI.MyGrade;
            uint position = RmcSessionAPI.LastCheckedPosition;
            int leagueMemberNum = RmcLeagueAPI.GetLeagueMembersOfTerm(RmcSessionAPI.TermID).Count;
            // The grade change shown in the header is computed from the grade, the last checked
            // position, the term's league size and today's point total.
            int gradeChangeNum = RmcLeagueAPI.GetGradeChange(currentGradeID, position, leagueMemberNum, currentPoint);

            // 順位の秘匿確認
            bool isInHideRankingTime = RmcEventPeriodAPI.IsInHideRankingTimeNow(accessDay);

            // ヘッダ上のヘルプボタンを表示するかどうかの判定を取得
            bool hasSeenHowToPlayView = RmcDaoAPI.RankSaveData.CompletedTutorialTypes.Contains((int)RmcTutorialType.VisitHowToPlay);
            // The help button is marked as seen once VisitHowToPlay is in the completed tutorial
            // types, and tapping it adds that type.
            string howToPlayUrl = Library.Boumaru.BoumaruUtils.GetEventHowToUrl(RmcSessionAPI.EventID);

            Action onClickHowToPlayButton = delegate ()
            {
                RmcDaoAPI.RankSaveData.AddCompletedTutorialType((int)RmcTutorialType.VisitHowToPlay);
            };

            // ヘッダの表示
            ui.HeaderCtrl.Setup(RmcDaoAPI.UserSaveData.BattlePower, currentPoint, null,
                                currentSpotID, endTimeInSec, currentGradeID, gradeChangeNum, position,
                                isInHideRankingTime,
                                howToPlayUrl, hasSeenHowToPlayView,
                                onClickHowToPlayButton);
            // The advance button is wired to OnTapGoToTopButton, which is how this phase normally
            // moves on after the loop ends.
            ui.FooterCtrl.SetupAdvanceState(OnTapGoToTopButton);
            ui.UIAdvanceCtrl.Setup();

            // A frame passes between the setup calls and the show calls.
            yield return null;

            ui.HeaderCtrl.ShowStatus();
            ui.HeaderCtrl.ShowHelpButton();
            ui.FooterCtrl.ShowAdvanceState();
            ui.UIAdvanceCtrl.Show();
            HudManager.ShowFooter(HudMode.RankMatch, true);
            // ---- ここまでヘッダへの情報渡しと演出

            Rmc3DFacade.TorchView3D_ResetZoom();
            yield return new WaitForSeconds(0.05f);  // 先行フレームを渡さないと、直前のリセットがありアニメしない
            Rmc3DFacade.TorchView3D_ZoomIn();
        }

        /// <summary>
        /// Sets HP for the current deck's units and plays the friend-unit appearance; onFinish runs
        /// when AppearUnitFriend calls it, and GotoTop relies on this to count down its wait.
        /// </summary>
        private void SetupAndAppearUserUnits3D(Action onFinish = null)
        {
            Dictionary<byte, IRmcUnitModel> deckUserUnits = RmcGlobalDataCache.Instance.CurrentDeckUserUnits();

            Rmc3DFacade.SetUserUnitsHp(deckUserUnits, false);
            Rmc3DFacade.AppearUnitFriend(onFinish);
        }

        /// <summary>
        /// Header elements are hidden without waiting, while the advance panel and the footer each
        /// decrement waitCount from their hide callbacks. Touch input stays guarded until both
        /// report, under a key that Guard and Unguard must share.
        /// </summary>
        private IEnumerator HideUI()
        {
            TouchGuardManager.Guard("RmcSceneEntrancePhase.CloseUIAndWait");
            RmcUIController ui = RmcUIController.Instance;

            int waitCount = 0;

            if (ui.HeaderCtrl.IsStatusVisible)
            {
                ui.HeaderCtrl.HideStatus();
            }
            
            if (ui.HeaderCtrl.IsBattlePowerRecoverItemVisible)
            {
                ui.HeaderCtrl.HideBattlePowerRecoverItemButton();
            }
            
            if (ui.HeaderCtrl.IsHelpButtonVisible)
            {
                ui.HeaderCtrl.HideHelpButton();
            }
            
            if (ui.HeaderCtrl.IsBattlePowerShopButtonVisible)
            {
                ui.HeaderCtrl.HideBattlePowerIndicator();
            }

            // The counter is incremented before each Hide call, so a callback that fires at once
            // cannot bring it to zero before the other hide has started.
            ++waitCount;
            ui.UIAdvanceCtrl.Hide(() => --waitCount);
            ++waitCount;
            ui.FooterCtrl.Hide(() => --waitCount);

            // すべてが終わるまで待機
            while (waitCount > 0)
            {
                yield return null;
            }

            TouchGuardManager.Unguard("RmcSceneEntrancePhase.CloseUIAndWait");
        }

        /// <summary>
        /// Shows the maintenance view for the next period and switches the HUD footer to
        /// OnlyToCity. It does not wait for the view to close, and the touch guard is released
        /// right after Show.
        /// </summary>
        private IEnumerator ShowOutOfEventPeriodView(int nextDay, long nextPeriodStartTime, bool hideUI = false)
        {
            if (hideUI)
            {
                yield return StartCoroutine(HideUI());
            }

            TouchGuardManager.Guard("RmcSceneEntrancePhase.ShowOutOfEventPeriodView");
            RmcUIController ui = RmcUIController.Instance;

            ui.UIOutOfEventPeriodCtrl.Setup(nextDay, nextPeriodStartTime);
            yield return null;
            ui.UIOutOfEventPeriodCtrl.Show();

            HudManager.ShowFooter(HudMode.OnlyToCity, false);

            TouchGuardManager.Unguard("RmcSceneEntrancePhase.ShowOutOfEventPeriodView");
        }

        /// <summary>
        /// Same flow as ShowOutOfEventPeriodView, with the end-of-event view and no period data.
        /// </summary>
        private IEnumerator ShowEndEventPeriodView(bool hideUI = false)
        {
            if (hideUI)
            {
                yield return StartCoroutine(HideUI());
            }

            TouchGuardManager.Guard("RmcSceneEntrancePhase.ShowEndEventPeriodView");
            RmcUIController ui = RmcUIController.Instance;

            ui.UIEndEventPeriodCtrl.Setup();
            yield return null;
            ui.UIEndEventPeriodCtrl.Show();

            HudManager.ShowFooter(HudMode.OnlyToCity, false);

            TouchGuardManager.Unguard("RmcSceneEntrancePhase.ShowEndEventPeriodView");
        }

        /// <summary>
        /// Blocks until the time-limit view closes, then destroys that controller's GameObject.
        /// </summary>
        private IEnumerator ShowTimeLimitView(uint point)
        {
            RmcUITimeLimitController ctrl = RmcUIController.Instance.UITimeLimitCtrl;
            ctrl.Point = point;
            ctrl.Open();

            while (ctrl.IsOpen)
            {
                yield return null;
            }

            GameObject.Destroy(ctrl.gameObject);
        }

        /// <summary>
        /// Returns true only when every check passes and a round is started; each blocking case
        /// shows its own UI and returns false. The checks run in this order: empty deck, event
        /// state, character capacity, deck cost, then battle power. Battle power is spent only
        /// after all the others pass.
        /// </summary>
        private bool OnTapGoToTopButton()
        {
            RmcUIController ui = RmcUIController.Instance;

            // デッキIDのセット
            RmcSessionAPI.DeckID = RmcDaoAPI.UserSaveData.CurrentDeckID;

            // 出撃するデッキでユニットが組まれていない場合はアラートを出す
            RmcGlobalDataCache cache = RmcGlobalDataCache.Instance;
            // The unit cache is cleared first so the empty-deck test does not use units cached
            // earlier.
            cache.ClearUserUnitsCache();
            // The deck counts as empty only when both the front and the back slot have no unit.
            if (cache.UserUnit(RmcSessionAPI.DeckID, (byte)RmcPositionType.Front) == null
                && cache.UserUnit(RmcSessionAPI.DeckID, (byte)RmcPositionType.Back) == null)
            {
                string localMessageTitle = Text.Get("rankmatch.error_invalid_deck_title");
                string localMessageContents = Text.Get("rankmatch.error_invalid_deck_description", RmcSessionAPI.DeckID);
                AlertDialog.OpenOk(null, localMessageTitle, localMessageContents);
                return false;
            }

            // イベントの開催時間内かどうかを判定
            long currentTime = RmcTime.Now;
            int currentDay = RmcEventPeriodAPI.GetDay(currentTime);
            RmcEventState currentEventState = RmcEventPeriodAPI.GetEventState(currentTime);
            // The event state is checked again at tap time, since it may have changed after the
            // entrance. hideUI is true because the header, footer and advance panel are on screen
            // by now.
            if (currentEventState == RmcEventState.NotAvailable)
            {
                StartCoroutine(ShowEndEventPeriodView(true));
                RemoveOpponentCandidatesCache();
                RmcSoundController.Instance.SetBGMState(RmcBGMState.Truce);

                return false;
            }
            else if (currentEventState == RmcEventState.Calclating)
            {
                var nextPeriodData = RmcEventPeriodAPI.GetEventPeriodOfTermID(RmcSessionAPI.TermID + 1);

                if (nextPeriodData == null)
                {
                    StartCoroutine(ShowEndEventPeriodView(true));
                }
                else
                {
                    long nextPeriodStartTime = nextPeriodData.Start;
                    StartCoroutine(ShowOutOfEventPeriodView(currentDay + 1, nextPeriodStartTime, true));
                }

                // 接触リストを捨てる
                RemoveOpponentCandidatesCache();
                RmcSoundController.Instance.SetBGMState(RmcBGMState.Truce);
                return false;
            }

            // キャラクター数上限超過状態なら出撃不可
            if (InventoryModel.IsCharacterCountAboveCapacity())
            {
                // Over capacity: the banishment flow runs first, and its callback checks capacity
                // again. If still over, a fixing window opens, and on close the player goes to the
                // City scene if still over or gets the footer back if not.
                HudManager.Footer.Hide(null, false);

                CharacterBanishment.AutoBanishment.ProcessBeforeCapacityOverFixing.Execute(
                    this.gameObject,
                    ui.Root.gameObject,
                    BgType.WARFIELD,
                    () => {
                        if (InventoryModel.IsCharacterCountAboveCapacity())
                        {
                            Shop.CapacityOverFixingWindow window = UIMisc.AddChildWithResourceLoadAndGetComponent(
                                ui.Root.gameObject, "Prefabs/Shop/CapacityOverFixingWindow",
                                typeof(Shop.CapacityOverFixingWindow)) as Shop.CapacityOverFixingWindow;
                            UIMisc.ToForefront(window.gameObject, false);
                            window.BgColorFilterActive = true;
                            window.BgColorFilterType
                                = Landetix.GameComponent.Shop.ShopDialog.BgFilterType.WARFIELD;
                            window.DestroyOnClose = true;
                            window.OnDialogCloseAction += () => {
                                if (InventoryModel.IsCharacterCountAboveCapacity())
                                {
                                    SceneSwitcher.SwitchScene(Scenes.City);
                                }
                                else
                                {
                                    HudManager.ShowFooter(HudMode.RankMatch, true);
                                }
                            };
                        }
                        else
                        {
                            HudManager.ShowFooter(HudMode.RankMatch, true);
                        }
                    }
                );

                return false;
            }

            // デッキの消費コスト超過状態の判定。超過なら出撃させない
            // そもそもデッキの総コスト超過はできないようになっているが、RMのコストがキャラのコストより厳しく
            // なることがあるための防衛的処理。
            UserModel userModel = ModelFacade.Get<UserModel>();
            // The deck is built from UserModel.CurrentDeckID, not from RmcSessionAPI.DeckID set
            // above.
            var userDeckModel = new Landetix.Model.Deck.UserDeckModelBuilder().BuildByID(userModel.CurrentDeckID);
            if (IsDeckCostOver(userDeckModel, userModel))
            {
                HudManager.Footer.Hide(null, false);

                var uiRoot = ui.Root.gameObject;
                var deckCostOverPrefab = Resources.Load<GameObject>("Prefabs/Common/DeckCostOverDialog");

                // The dialog is added under the dialog panel and anchored to it. Its first button
                // opens deck organizing with a callback that returns to RankMatch, and its second
                // goes to City.
                GameObject deckCostOverGO = NGUITools.AddChild(ui.DialogPanel.gameObject, deckCostOverPrefab);
                deckCostOverGO.GetComponent<UIWidget>().SetAnchor(ui.DialogPanel.transform);
                UIMisc.ToForefront(deckCostOverGO, false);
                WorldMap.Dialog.DeckCostOverDialogController deckCostOver =
                    deckCostOverGO.GetComponentInChildren<WorldMap.Dialog.DeckCostOverDialogController>();

                Action exchangeToDeckOrganizeScene = delegate ()
                {
                    SceneSwitcher.SwitchScene(Scenes.RankMatch);
                };

                DeckOrganizeSceneParameter sceneParameter = new DeckOrganizeSceneParameter(
                    DeckOrganizeSceneParameter.InnerSceneType.Select,
                    null, null, null, null, null, false, exchangeToDeckOrganizeScene, null);

                deckCostOver.Initialize(() =>
                {
                    SceneSwitcher.SwitchScene(Scenes.DeckOrganize, sceneParameter);
                },
                () =>
                {
                    SceneSwitcher.SwitchScene(Scenes.City);
                }, true);

                // Closing the dialog restores the rank-match footer and destroys the dialog
                // object.
                deckCostOver.OnDialogClosed += () =>
                {
                    HudManager.ShowFooter(HudMode.RankMatch, false);
                    GameObject.Destroy(deckCostOverGO);
                };

                deckCostOver.Open();

                return false;
            }

            // バトルパワーの消費
            RmcBattlePowerModel battlePowerModel = RmcGlobalDataCache.Instance.BattlePowerModel;
            // Battle power is reduced by the cost of a new round. If Reduce fails, only an error
            // is logged and the tap returns false, while the deck ID set earlier stays in the
            // session.
            bool isOk = battlePowerModel.Reduce(RmcParams.BattlePowerToGoNewRound);
            if (isOk == false)
            {
                // バトルパワーは足りない契約になっているので、この事態はプログラムのバグ
                Debug.LogError(string.Format("BattlePower is not enought! Current BattlePower:{0}.", battlePowerModel.Value));
                return false;
            }

            // 接触リストの取得
            RmcSessionAPI.IsMatchingFinished = false;
            // IsMatchingFinished is set false before the search starts and true in its completion
            // callback, so the flag tracks this search only.
            Job job = new Job(RmcMatchAPI.SearchAndSaveOpponentsRoutine(RmcUserAPI.MyGrade, RmcSessionAPI.LastCheckedPosition,
                delegate (Dictionary<uint, RmcOpponentModel> opponent)
                {
                    RmcSessionAPI.IsMatchingFinished = true;
                }), 
                "RankMatch.MatchMakingTransaction");
            JobManager.Run(job);

            // GotoTop is started but not awaited, so the tap returns true while the transition is
            // still running.
            StartCoroutine(GotoTop());
            return true;
        }

        /// <summary>
        /// Validates against DeckCostMax cast to uint and reports true only for a CostOver error;
        /// any other validation error is ignored here.
        /// </summary>
        private bool IsDeckCostOver(Landetix.Model.Deck.UserDeckModel userDeckModel, UserModel userModel)
        {
            var deckValidationErrorList = userDeckModel.Validate((uint)userModel.DeckCostMax);
            return deckValidationErrorList.Contains(Landetix.Model.Deck.ValidationError.CostOver);
        }

        /// <summary>
        /// Touch input stays guarded until the switch to Top. When battle power is below its
        /// maximum, a 1-second wait comes first. Then the footer hide, the advance hide and the
        /// unit appearance each count down waitCount, and the top UI is instantiated before
        /// Goto("Top").
        /// </summary>
        private IEnumerator GotoTop(Action onNextScene = null)
        {
            TouchGuardManager.Guard("RmcSceneEntrancePhase.GotoTop");
            RmcUIController ui = RmcUIController.Instance;

            RmcBattlePowerModel battlePowerModel = RmcGlobalDataCache.Instance.BattlePowerModel;
            if (battlePowerModel.Value < BattlePower.MaxValue)
            {
                yield return new WaitForSeconds(1f);
            }

            int waitCount = 0;

            ++waitCount;
            ui.FooterCtrl.Hide(() => --waitCount);
            ++waitCount;
            ui.UIAdvanceCtrl.Hide(() => --waitCount);
            // The third count is released by the onFinish callback given to
            // SetupAndAppearUserUnits3D.
            ++waitCount;

            SetupAndAppearUserUnits3D(() => --waitCount);

            while (waitCount > 0)
            {
                yield return null;
            }

            ui.UITopCtrl.InstantiateIfNecessary();

            if (onNextScene != null)
            {
                onNextScene();
            }

            RmcScenePhaseStateMachine.Instance.Goto("Top");
            TouchGuardManager.Unguard("RmcSceneEntrancePhase.GotoTop");
        }

        /// <summary>
        /// Hides the footer, then calls onNextScene and switches to the City scene; onNextScene
        /// must not be null because it is invoked without a check.
        /// </summary>
        private IEnumerator GotoTown(Action onNextScene)
        {
            RmcUIController ui = RmcUIController.Instance;

            int waitCount = 0;
            ++waitCount;
            ui.FooterCtrl.Hide(() => --waitCount);

            while (waitCount > 0)
            {
                yield return null;
            }

            onNextScene();
            SceneSwitchManager.SwitchToScene("City", null, null);
        }

        /// <summary>
        /// Drops the cached opponent candidates stored under the "RmcOpponentCandidatesHolder" key.
        /// </summary>
        private void RemoveOpponentCandidatesCache()
        {
            HeapManager.Remove("RmcOpponentCandidatesHolder");
        }

        /// <summary>
        /// Acts only while a round is in progress. The point is read before fixing, so the round
        /// log gets the value as it stood before. Setting NotInRound makes a second call do
        /// nothing, and the dirty Dao data is saved at the end.
        /// </summary>
        private void FixAcquiredPointIfInRound(long accessTime)
        {
            if (RmcSessionAPI.BattleState != RmcBattleState.NotInRound)
            {
                // 点けんは終了しているので、確定させる。点けん取得中はメニュー表示の値を使いたいので。
                uint point = RmcSessionAPI.AcquiredPoint;
                RmcSessionAPI.FixAcquiredPointInRound(accessTime);
                RmcSessionAPI.BattleState = RmcBattleState.NotInRound;
                RmcHadoopLog.SendRoundLog(point, true);

                HeapManager.UpdateDirtyDao();
            }
        }
    }
}
