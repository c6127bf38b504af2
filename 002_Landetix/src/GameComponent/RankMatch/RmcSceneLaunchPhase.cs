/*
 * Starts the rank match. It covers the screen with a background and looks up the event available
 * at the current time; if there is none, it shows an OK dialog and returns to the "City" scene.
 * Otherwise it initializes the rank match system behind a loading indicator, records participation
 * and session data, creates the 3D instance, and hides the background. It then jumps to the phase
 * named by the saved session checkpoint, so a stored session resumes at that phase.
 */
using System.Collections;
using UnityEngine;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.Dao.ImmutableDao;
using Landetix.Events;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch {
    /// <summary>
    /// 出撃準備の初期化するフェーズ。情報を集めます。
    /// </summary>
    public class RmcSceneLaunchPhase : RmcScenePhaseBase {
        public override void OnBegin(string prev) {
            StartCoroutine("PhaseLoop");
        }
        public override void OnFinish(string next) {
            StopCoroutine("PhaseLoop");
        }

        public IEnumerator PhaseLoop() {
            const string DialogTitle = "開戦期間外です";
            const string DialogMessage = "昇格戦の開催期間外となりましたため、これ以上先に進む事が出来ません。内政に戻ります。";

            // AfterSceneLoadBGController 自身を使うと別シーンへの遷移に影響するのでブラックアウトは自信のゲームオブジェクト配下に作成
            RmcUIController ui = RmcUIController.Instance;
            ui.AfterSceneLoadBGCtrl.ShowBGImmediately();

            // イベント情報を初期化
            long accessTime = RmcTime.Now;
            // A result of -1 means no event is available. accessTime is captured once, so both the
            // event ID lookup and the schedule lookup refer to the same moment.
            int availableEventID = RmcSystemAPI.AvailableEventID(accessTime);

            // イベントが見つからなかった場合
            if (availableEventID == -1) {
                // エラーダイアログを表示して、戻る
                AlertDialog dlg = AlertDialog.OpenOk(ui.gameObject.transform, DialogTitle, DialogMessage, null, true);
                // Waits until the player closes the dialog before switching scenes; the yield
                // break then ends the phase without touching session data.
                while (dlg.IsOpen) {
                    yield return null;
                }

                SceneSwitchManager.SwitchToScene("City", null, null);
                yield break;
            }

            EventSchedule masterSchedule = RmcSystemAPI.GetAvailableRankMatchEvent(accessTime);

            LoadingIndicator loadingIndicator = LoadingIndicator.OpenBottomLeftLoadingDialog();
            yield return StartCoroutine(RmcSystemAPI.InitializeRankMatchSystem(availableEventID));

            loadingIndicator.Close(); //遷移時に前シーンのLoadingIndicatorを残してしまうので閉じておく

            // ユーザが初参加の場合は、初参加かそれ以外かという情報をゲームコンポーネントの状態として持たせておく
            bool isFirstAccess = RmcDaoAPI.RankSaveData.ParticipateEventHistory.Contains(availableEventID) == false;
            RmcGlobalDataCache.Instance.ShouldShowEventOpeningLogo = isFirstAccess;

            if (isFirstAccess) {
                Debug.Log("--------------- initialize session.");
				// The session is reset only on the first access to this event. On later accesses
				// the saved session, including CheckPoint, is kept for the switch below.
				RmcSessionAPI.InitializeSession();
			}

            // 参加しているイベントを保存しておく
            RmcDaoAPI.RankSaveData.AddToParticipatedEventHistory(masterSchedule.EventID);

            // アクセスが発生するたびに判定猶予期間を きっかり指定 日後まで伸ばす。
            RmcDaoAPI.RankSaveData.AddDecideGradeAvailableTime(availableEventID, RmcEventPeriodAPI.GetFinalCalculatePeriod().Calculate);

            // 最終アクセス時刻を保存
            RmcSessionAPI.LastAccessTime = RmcTime.Now;
            RmcSessionAPI.EventID = masterSchedule.EventID;

            // 3D
            Rmc3DFacade.CreateInstance();
            Rmc3DFacade.CreateInstance3DObject();
            yield return null;

            ui.AfterSceneLoadBGCtrl.HideBG();

            // フェイズの切り替え
            switch (RmcSessionAPI.CheckPoint) {
                case RmcSessionCheckPoint.Entrance:
                    RmcScenePhaseStateMachine.Instance.Goto("Entrance");
                break;

                case RmcSessionCheckPoint.Battle:
                    RmcScenePhaseStateMachine.Instance.Goto("Battle");
                break;

                case RmcSessionCheckPoint.Result:
                    RmcScenePhaseStateMachine.Instance.Goto("Result");
                break;

                case RmcSessionCheckPoint.Finalize:
                    RmcScenePhaseStateMachine.Instance.Goto("Finalize");
                break;
            }
        }
    }
}
