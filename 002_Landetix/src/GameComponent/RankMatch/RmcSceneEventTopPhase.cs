/*
 * Runs the rank-match event top screen as a phase coroutine. It frees cached resources and waits
 * for matching to finish. It then prepares session state according to the battle state it finds: a
 * fresh round, or a return after a battle. Next it configures the top view and the header, each
 * only if not already set up, shows the footer, unit tags, top view and enemy appearance, and
 * waits for all their completion callbacks. Picking a unit in the top view starts
 * GotoPreparePhase, which hides this UI, focuses the 3D view on the chosen unit and moves the
 * state machine to "Prepare". Session values live in RmcSessionAPI and RmcGlobalDataCache, which
 * the other phases also use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TeldaRel;
using TeldaRel.Scene;
using Landetix.Library.Boumaru;
using Landetix.Dao;
using Landetix.Dao.ImmutableDao;
using Landetix.Model;
using Landetix.Model.RankMatch;
using Landetix.Model.Tutorial;
using Landetix.GameComponent.RankMatch;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;

namespace Landetix.GameComponent.RankMatch {
    /// <summary>
    /// イベントトップのフェイズ。イベントのトップページです。
    /// </summary>
    public class RmcSceneEventTopPhase : RmcScenePhaseBase {
        /// <summary>
        /// The coroutine is started by name so that OnFinish can stop it with the same string;
        /// Unity's StopCoroutine(string) only stops coroutines that were started by name.
        /// </summary>
        public override void OnBegin(string prev) {
            StartCoroutine("PhaseLoop");
        }
        public override void OnFinish(string next) {
            // Only PhaseLoop is stopped here. Coroutines started from an IEnumerator, such as
            // GotoPreparePhase and PlayPointGainAnimRoutine, are not affected by this call.
            StopCoroutine("PhaseLoop");
        }

        private IEnumerator PhaseLoop() {
            RmcUIController ui = RmcUIController.Instance;

            // The same key is passed to Unguard near the end. Unguard runs before the wait for the
            // show animations, so touches are accepted again while those animations are still
            // playing.
            TouchGuardManager.Guard("RmcSceneEventTopPhase.Initialize");
            // リソースの非同期削除を行う
            CachedResourceManager manager = Singleton<CachedResourceManager>.Instance;
            // Queued disposals are handled first and then all cached resources are disposed. The
            // single frame yield that follows comes after both.
            manager.DisposeAllQueue();
            manager.DisposeAllResource();
            // 1フレーム待つ
            yield return null;

            // マッチングの完了を待つ (1秒を超えたら通信中表示)
            float matchingWaitStartTime = Time.time;
            // The indicator is opened at most once, and only when matching takes longer than one
            // second. For example, if the wait starts at Time.time 10.0, it opens on the first
            // frame after 11.0 and is closed once IsMatchingFinished becomes true.
            LoadingIndicator loadingIndicator = null;
            while (!RmcSessionAPI.IsMatchingFinished) {
                if (loadingIndicator == null && Time.time > matchingWaitStartTime + 1f) {
                    loadingIndicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);
                }
                yield return null;
            }
            if (loadingIndicator != null) {
                loadingIndicator.Close();
            }

            // 対戦前だった場合の初期化
            if (RmcSessionAPI.BattleState == RmcBattleState.NotInRound) {
                // A fresh round starts with empty unit and opponent caches. The session is reset
                // to the user's current deck and spot 1, the enemy retreat deadline becomes now
                // plus RemainingTimeToGoNextBattle, and the battle power used is set to 0. A
                // listing log is then sent.
                RmcGlobalDataCache.Instance.ClearUserUnitsCache();
                RmcGlobalDataCache.Instance.ClearOpponentsCache();

                RmcSessionAPI.DeckID = ModelFacade.Get<UserModel>().CurrentDeckID;
                RmcSessionAPI.SpotID = 1;
                RmcSessionAPI.EnemyRetreatTime = RmcTime.Now + RmcParams.RemainingTimeToGoNextBattle;
                RmcSessionAPI.TotalBattlePowerUsedInRound = 0;

                RmcHadoopLog.SendListingLog();

            // 対戦終了後だった場合の初期化
            } else if (RmcSessionAPI.BattleState == RmcBattleState.GoToNextBattle) {
                // ユニットの体力回復
                RmcUserAPI.RecoverUnitLifeForOneTurn(RmcGlobalDataCache.Instance.UserUnit(RmcSessionAPI.DeckID, 1));
                // After a battle, both unit slots (1 and 2) of the session deck recover one turn
                // of life. SpotID is then incremented, so the next opponent is faced.
                RmcUserAPI.RecoverUnitLifeForOneTurn(RmcGlobalDataCache.Instance.UserUnit(RmcSessionAPI.DeckID, 2));

                // 敵を進める
                RmcSessionAPI.SpotID++;
            }

            // 体力がゼロならフォーカスをもう一方へ移す
            IRmcUnitModel selectedUserUnit = RmcGlobalDataCache.Instance.UserUnit(RmcSessionAPI.DeckID, RmcSessionAPI.UnitID);
            // When the selected slot has no unit, focus flips to the other slot: 1 becomes 2, and
            // any other value becomes 1.
            if (selectedUserUnit == null) {
                RmcSessionAPI.UnitID = RmcSessionAPI.UnitID == 1 ? (byte)2 : (byte)1;
            }

            // ブーストを無効化
            RmcSessionAPI.IsBoost = false;

            // 編成タグのユニット選択チュートリアルを強制終了させる (終了するまでUGCボタンが押せなくなるの防止)
            TutorialProcessManager tutorialProcessManager = new TutorialProcessManagerBuilder().BuildByTutorialID(16);
            if (!tutorialProcessManager.IsCleared()) {
                Debug.Log("RankMatch: make it clear auto deck selection tutorial. This need to aviod the auto selection button being unavailable during the deck selection tutorial.");
                tutorialProcessManager.ClearTutorial();
            }

            // 対戦開始の前フェイズ
            if (RmcSessionAPI.BattleState != RmcBattleState.PrepareForNextBattle) {
                // The state is written and the DAO is flushed only when the state actually
                // changes. Re-entering the phase while already in PrepareForNextBattle causes no
                // extra update.
                RmcSessionAPI.BattleState = RmcBattleState.PrepareForNextBattle;
                RmcDaoAPI.UpdateDirtyDao();
            }

            // ユニット選択タグのフォーカス更新
            ui.UnitSelectionTagsCtrl.Setup();

            // 敵ポイントマスターリスト
            // スライドポイントゲージが使用しているため、タイマー情報もここで若干先読みしておきます
            Dictionary<uint, RmcPointAPI.BattlePoint> battlePoints = null;

            // UITopのSetup
            if (!RmcUITopControler.IsSetupDone) {
                // battlePoints is computed lazily and shared with the header block below, so
                // GetBattlePoints runs at most once per pass even when both controllers need
                // setup.
                uint currentSpotID = RmcSessionAPI.SpotID;
                Dictionary<uint, RmcOpponentModel> opponents = RmcGlobalDataCache.Instance.Opponents;
                if (battlePoints == null) {
                    battlePoints = RmcPointAPI.GetBattlePoints(opponents, RmcEventPeriodAPI.IsInFeverNow);
                }
                Dictionary<byte, IRmcUnitModel> userUnits = RmcGlobalDataCache.Instance.CurrentDeckUserUnits();
                long enemyRetreatTime = RmcSessionAPI.EnemyRetreatTime;
                long retreatInterval = RmcParams.RemainingTimeToGoNextBattle;
                // This callback always starts the transition. SelectUnitID only changes UnitID if
                // the deck has a unit in the chosen slot; otherwise the earlier UnitID is kept.
                Action<IRmcUnitModel> onSelectUnit = delegate(IRmcUnitModel unitModel) {
                    // ユニットを選択
                    SelectUnitID(RmcSessionAPI.DeckID, unitModel.UnitID);
                    // 編成フェイズへ
                    StartCoroutine(GotoPreparePhase());
                };
                bool justWonBattle = RmcGlobalDataCache.Instance.JustWonBattle;

                ui.UITopCtrl.Setup(currentSpotID, userUnits, opponents, enemyRetreatTime,
                                   retreatInterval, battlePoints, onSelectUnit, justWonBattle);
            }

            // HeaderCtrlのSetup
            if (!RmcHeaderController.IsSetupDone) {
                // Right after a win, the spot used for the last enemy point is one less than
                // SpotID. For example, SpotID 3 gives 2. The check against 0 keeps the unsigned
                // value from wrapping around.
                uint lastEnemyPointSpotID = RmcSessionAPI.SpotID;
                if (RmcGlobalDataCache.Instance.JustWonBattle && lastEnemyPointSpotID > 0) {
                    lastEnemyPointSpotID--;
                }
                Dictionary<uint, RmcOpponentModel> opponents = RmcGlobalDataCache.Instance.Opponents;
                if (battlePoints == null) {
                    battlePoints = RmcPointAPI.GetBattlePoints(opponents, RmcEventPeriodAPI.IsInFeverNow);
                }
                uint currentPoint = RmcPointAPI.GetDayTotalPoint(RmcEventPeriodAPI.CurrentDay);
                Dictionary<uint, uint> enemyPoints = new Dictionary<uint, uint>();
                // battlePoints must contain keys 1 through 5; a missing spot throws a
                // KeyNotFoundException here. Each Total is cast to uint.
                for (uint spotID = 1; spotID <= 5; spotID++) {
                    enemyPoints.Add(spotID, (uint)battlePoints[spotID].Total);
                }
                RmcEventPeriodDataEntry finalPeriodEntry = RmcEventPeriodAPI.GetFinalPeriodOfTheDay(RmcEventPeriodAPI.CurrentDay);
                // If the current day has no final period, the whole phase coroutine aborts with
                // this exception. Otherwise its End becomes the header's end time.
                if (finalPeriodEntry == null) {
                    throw new Exception("Could not get Today's FinalPeriod!");
                }
                long endTimeInSec = finalPeriodEntry.End;
                uint currentGradeID = RmcUserAPI.MyGrade;
                uint position = RmcSessionAPI.LastCheckedPosition;
                int leagueMemberNum = RmcLeagueAPI.GetLeagueMembersOfTerm(RmcSessionAPI.TermID).Count;
                // The grade change is computed from the current grade, the last checked position,
                // the member count of the session term's league, and today's total point.
                int gradeChangeNum = RmcLeagueAPI.GetGradeChange(currentGradeID, position, leagueMemberNum, currentPoint);
                int dayBasedOnSessionTermID = RmcEventPeriodAPI.GetDayOfTermID(RmcSessionAPI.TermID);
                bool isInHideRankingTime = RmcEventPeriodAPI.IsInHideRankingTimeNow(dayBasedOnSessionTermID);
                bool hasSeenHowToPlayView = RmcDaoAPI.RankSaveData.CompletedTutorialTypes.Contains(1);
                string howToPlayUrl = BoumaruUtils.GetEventHowToUrl(RmcSessionAPI.EventID);
                // The callback adds tutorial type 1, the same value that hasSeenHowToPlayView
                // checks. Later header setups therefore pass true for that flag.
                Action onClickHowToPlayButton = delegate {
                    // AddCompletedTutorialType() で DAO に対する Dirty フラグが立つ
                    RmcDaoAPI.RankSaveData.AddCompletedTutorialType(1);
                };
                ui.HeaderCtrl.Setup(RmcGlobalDataCache.Instance.BattlePowerModel.BattlePower, currentPoint,
                                    enemyPoints, lastEnemyPointSpotID, endTimeInSec, currentGradeID,
                                    gradeChangeNum, position, isInHideRankingTime, howToPlayUrl,
                                    hasSeenHowToPlayView, onClickHowToPlayButton);
            }

            ui.FooterCtrl.SetupTopState();

            // 実機ロード時用に出現先辺りで敵ユニットHPをセット
            {
                // If an opponent is cached for the current spot, its HP is applied before the
                // appearance effect below. If none is cached, nothing is set.
                uint currentSpotID = RmcSessionAPI.SpotID;
                {
                    Dictionary<uint, RmcOpponentModel> opponents = RmcGlobalDataCache.Instance.Opponents;
                    if (opponents.ContainsKey(currentSpotID)) {
                        IRmcUnitModel enemyUnitModel = opponents[currentSpotID].UnitModel;
                        Rmc3DFacade.SetEnemyUnitHp(enemyUnitModel);
                    }
                }
            }

            // 1フレーム待つ
            yield return null;

            // フレームごとに待ち数を増加デクリメントすれば任意の演出全てが終了するまで待てる
            int waitCount = 0;

            // Each header part is shown only when it is hidden, so re-entering the phase does not
            // show it twice.
            if (!ui.HeaderCtrl.IsStatusVisible) {
                ui.HeaderCtrl.ShowStatus();
            }

            if (!ui.HeaderCtrl.IsHelpButtonVisible) {
                ui.HeaderCtrl.ShowHelpButton();
            }

            if (!ui.HeaderCtrl.IsBattlePowerShopButtonVisible) {
                ui.HeaderCtrl.ShowBattlePowerIndicator();
            }

            // フッター
            ++waitCount;
            // The counter is incremented before each call, so a callback that fires immediately
            // cannot drop it below the number of pending animations. The final loop waits for all
            // four: footer, tags, top view and enemy appearance.
            ui.FooterCtrl.ShowTopState(delegate {
                --waitCount;
            });

            // UnitSelectionDeck
            ++waitCount;
            ui.UnitSelectionTagsCtrl.Show(delegate {
                --waitCount;
            });

            // UITopの演出
            ++waitCount;
            ui.UITopCtrl.Show(delegate {
                --waitCount;
            });

            // 敵ユニットの出現演出
            ++waitCount;
            Rmc3DFacade.AppearEnemyUnit(delegate {
                --waitCount;
            });


            // フッター表示
            HudManager.ShowFooter(HudMode.RankMatch, false);

            // 倒した戦闘からの復帰の場合は PP 増加エフェクトを再生
            if (RmcGlobalDataCache.Instance.JustWonBattle) {
                // The flag is cleared only after both setup blocks have read it. A later entry
                // therefore neither shifts the header's last enemy spot nor plays the effect
                // again.
                StartCoroutine(PlayPointGainAnimRoutine());
                RmcGlobalDataCache.Instance.JustWonBattle = false;
            }

            TouchGuardManager.Unguard("RmcSceneEventTopPhase.Initialize");

            // 画面が開くのを待つ
            while (waitCount > 0) {
                // PhaseLoop ends here without changing phase; leaving the top screen depends on
                // onSelectUnit.
                yield return null;
            }

        }

        /// <summary>
        /// 再生方法反映時の PP 増加エフェクトを再生するコルーチン
        /// </summary>
        /// <returns>コルーチン</returns>
        private IEnumerator PlayPointGainAnimRoutine() {
            // 前提となるの戦闘側の演出を待つ
            yield return new WaitForSeconds(0.5f);
            // エフェクトを再生
            RmcUIController.Instance.HeaderCtrl.PlayEnemyPointGainEffect();
        }

        /// <summary>
        /// Hides the top view, the header indicators and the footer, and moves the unit tags to
        /// their prepare position. It starts 3D unit selection, waits for the three hide callbacks
        /// and for at least 0.35 seconds of camera motion, then calls Goto("Prepare"), which in
        /// turn calls this phase's OnFinish.
        /// </summary>
        private IEnumerator GotoPreparePhase() {
            RmcUIController ui = RmcUIController.Instance;

            int waitCount = 0;
            ++waitCount;
            ui.UITopCtrl.Hide(delegate {
                --waitCount;
            });

            ui.HeaderCtrl.HideBattlePowerIndicator();

            ui.HeaderCtrl.HideHelpButton();

            ++waitCount;
            ui.UnitSelectionTagsCtrl.ChangeTagsPosToPrepare(delegate {
                --waitCount;
            });

            ++waitCount;
            ui.FooterCtrl.Hide(delegate {
                --waitCount;
            });

            HudManager.HideFooter();

            Rmc3DFacade.StartSelectUnit();

            // The deadline is fixed before any waiting, so the two waits overlap. If the hides
            // take 0.5 seconds, the second loop exits at once; if they take 0.2 seconds, it waits
            // about 0.15 seconds more.
            float cameraAnimEndTime = Time.time + 0.35f;
            // A UnitID of 1 selects slot 1; any other value selects slot 2.
            if (RmcSessionAPI.UnitID == 1) {
                Rmc3DFacade.SelectUnit(1);
            } else {
                Rmc3DFacade.SelectUnit(2);
            }
            while (waitCount > 0) {
                yield return null;
            }
            while (Time.time < cameraAnimEndTime) {
                yield return null;
            }

            RmcScenePhaseStateMachine.Instance.Goto("Prepare");
        }

        /// <summary>
        /// Hides the top view, the header status and indicators, and the unit tags, waits for the
        /// two hide callbacks, then switches to the "City" scene.
        /// </summary>
        private IEnumerator GotoTown() {
            RmcUIController ui = RmcUIController.Instance;

            int waitCount = 0;
            ++waitCount;
            ui.UITopCtrl.Hide(delegate {
                --waitCount;
            });
            ui.HeaderCtrl.HideStatus();
            ui.HeaderCtrl.HideBattlePowerIndicator();
            ui.HeaderCtrl.HideHelpButton();
            ++waitCount;
            ui.UnitSelectionTagsCtrl.Hide(delegate {
                --waitCount;
            });
            while (waitCount > 0) {
                yield return null;
            }

            SceneSwitchManager.SwitchToScene("City", null, null);
        }

        /// <summary>
        /// UnitID is written only when the deck has a unit in that slot.
        /// </summary>
        private void SelectUnitID(byte deckID, byte unitID) {
            IRmcUnitModel army = RmcGlobalDataCache.Instance.UserUnit(deckID, unitID);
            if (army != null) {
                RmcSessionAPI.UnitID = unitID;
            }
        }
    }
}
