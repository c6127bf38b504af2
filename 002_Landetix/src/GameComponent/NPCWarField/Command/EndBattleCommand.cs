/*
 * Runs the end-of-battle step as a coroutine. It reads the NPC war field session and branches on
 * whether the attacking unit survived. If the attacker lived and no opponent in its area is alive,
 * WinThreeBattles does the following in order: resets the session, records the area, starts a save
 * job, shows the win dialog, then the friend-request view, then the area-count animation and the
 * next units' entrance, and finally waits for the job. If the attacker died, Lose skips the job
 * during a replay, shows the lose dialog, and either keeps the replay parameter or restores the
 * area's enemy units. Both branches end in CheckReplayOnFinishCommand, which reads the
 * isSelectedReplay flag that only the lose dialog's replay button sets.
 */
using System.Collections;
using System.Collections.Generic;

using BattleResult = global::Landetix.GameComponent.NPCWarField.BattleResult;
using ComponentCommon = global::Landetix.GameComponent.Common;
using Controller = global::Landetix.GameComponent.NPCWarField.Controller;
using Dao = global::Landetix.Dao;
using Friend = global::Landetix.GameComponent.Friend;
using UI = global::Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.NPCWarField.Command
{
    using UI = global::Landetix.GameComponent.Common.UI;
    /// <summary>
    /// バトル終了後の処理。
    /// 勝利時はリザルトとフレンド募集を表示し、次のユニットを登場させる。
    /// 敗北時は敗北リザルト（リプレイ可否）を表示する。
    /// </summary>
    public class EndBattleCommand : CommandBase
    {
        public override IEnumerator Execute()
        {
            // GetNPCWarFieldSession throws when no session exists, so nothing below runs without
            // one.
            Dao.PlayerData.UserNPCWarFieldSessionDataEntry session = GetNPCWarFieldSession();

            // Reset on every run because OpenUpdateAreaCountCoroutine reads isWin later to decide
            // whether to play the clear-count animation or just call back.
            this.isWin = false;

            //// 攻撃ユニットの勝利
            var attackingUnit = this.WarField.AttackingUnit;
            var attackingPlayer = this.WarField.GetPlayerBySide(attackingUnit.Side);
            // Opponents are taken relative to the attacker's own player. The same list feeds both
            // the win check below and the loser-side list further down.
            var opponentUnits = attackingUnit.CurrentArea.GetOpponentAliveUnits(attackingPlayer);

            // An alive attacker counts as a win only if the filtered list below is empty. If any
            // opponent is still alive, no dialog is shown and the command goes straight to the
            // replay check.
            if (attackingUnit.IsAlive())
            {
                // 倒された敵ユニットがいるからといって、生存している敵ユニットがいないとはかぎらない。
                // たとえば、体が2あるのがいるから。
                List<Model.IUnit> livingOpponentUnits =
                    opponentUnits.FindAll(opponentUnit => opponentUnit.IsAlive());

                if (livingOpponentUnits.Count == 0)
                {
                    // エリアをクリアしたのでリザルトを表示する
                    bool waitWinProcess = true;

                    this.isWin = true;

                    // WinThreeBattles runs as a separate coroutine. This loop polls once per frame
                    // until its onFinish clears the flag, which happens only after the dialogs,
                    // the friend-request flow and the save job have all finished.
                    this.StartCoroutine(this.WinThreeBattles(session, () =>
                    {
                        waitWinProcess = false;
                    }));

                    while (waitWinProcess)
                    {
                        yield return null;
                    }
                }

                // On this path the lose dialog is never opened, so unless isSelectedReplay was
                // already true, the stored replay parameter is removed and IsReplayBattle is
                // cleared.
                this.CheckReplayOnFinishCommand();
                yield break;
            }

            //// 以下、攻撃ユニットの敗北処理
            var defendingUnit = this.WarField.DefendingUnit;

            // バトルした敵ユニット以外の敵ユニットは最後に登場させたいので、
            // ここで別のリストに移す
            var opponentUnitControllers = new List<Controller.UnitController>();

            opponentUnits.ForEach(opponentUnit =>
            {
                // This is a reference comparison, so only the exact unit instance that fought is
                // excluded.
                if (opponentUnit != defendingUnit)
                {
                    opponentUnitControllers.Add(this.WarFieldController.GetUnitControllerByUnit(opponentUnit));
                }
            });

            // 攻撃ユニットの退場演出が終わるまで待つ
            if (attackingUnit.IsAlive() == false)
            {
                // If no controller is found for the dead attacker, there is nothing to wait for
                // and the exit wait is skipped.
                Controller.UnitController uc = this.WarFieldController.GetUnitControllerByUnit(attackingUnit);

                if(uc != null)
                {
                    // Waits until the attacker's controller no longer reports HasAppeared, so the
                    // exit effect finishes before other units enter.
                    while (uc.HasAppeared)
                    {
                        yield return null;
                    }
                }
            }

            // AppearUnits is started with zero delay and runs alongside Lose. Its flag is only
            // checked after Lose completes, so both have finished before the replay check.
            bool waitAppearing = true;

            // バトルした敵ユニット以外のユニットを登場させる
            this.StartCoroutine(this.WarFieldController.AppearUnits(0, () =>
            {
                waitAppearing = false;
            }, true));

            if (attackingUnit.IsAlive() == false)
            {
                // Set false only by Lose's onFinish, which fires after the lose dialog, the
                // optional friend request, unit recovery and the save job.
                bool waitLoseProcess = true;

                // 失敗処理
                this.StartCoroutine(Lose(session, () =>
                {
                    waitLoseProcess = false;
                }));

                while (waitLoseProcess)
                {
                    yield return null;
                }
            }

            //最後の出現演出が終わるまで呼び出さない
            while(waitAppearing)
            {
                yield return null;
            }

            this.CheckReplayOnFinishCommand();
            yield break;
        }

        /// <summary>
        /// Chooses the replay state once the battle flow is over. A chosen replay requires the
        /// BattleInitParam under replayParamKey to still be stored, otherwise it throws. In every
        /// other case the parameter is removed, so no stale replay data carries into the next
        /// battle.
        /// </summary>
        private void CheckReplayOnFinishCommand()
        {
            if (this.isSelectedReplay)
            {
                if (TeldaRel.Transaction.HeapManager.Get(this.replayParamKey) == null)
                {
                    throw new System.Exception("npc battle replay param dose not exist in HeapManager");
                }

                this.WarField.IsReplayBattle = true;
            }
            else
            {
                TeldaRel.Transaction.HeapManager.Remove(this.replayParamKey);
                this.WarField.IsReplayBattle = false;
            }
        }

        private void OnCloseWin()
        {
            Debug.Log("DebugNPCBattleResultRoot::OnCloseWin");
        }

        private void OnCloseLose()
        {
            Debug.Log("DebugNPCBattleResultRoot::OnCloseLose");
        }

        /// <summary>
        /// This is the only place isSelectedReplay becomes true. It is subscribed to the replay
        /// button before the caller's callback, so the flag is already set when onCloseLoseDialog
        /// reads it.
        /// </summary>
        private void OnReplay()
        {
            Debug.Log("DebugNPCBattleResultRoot::OnReplay");
            this.isSelectedReplay = true;
        }

        private void OnGatchaTop()
        {
            Debug.Log("DebugNPCBattleResultRoot::OnCloseLose");
        }

        /// <summary>
        /// Set true in Execute when the area is cleared. Read by OpenUpdateAreaCountCoroutine after
        /// the friend-request view closes.
        /// </summary>
        private bool isWin = false;

        /// <summary>
        /// Drives both Lose (whether to skip the friend request and unit recovery) and
        /// CheckReplayOnFinishCommand.
        /// </summary>
        private bool isSelectedReplay = false;

        /// <summary>
        /// HeapManager key of the stored BattleInitParam. Lose, OpenLoseDialog and
        /// CheckReplayOnFinishCommand each look it up.
        /// </summary>
        private readonly string replayParamKey = "NPCWarField.ForReplay.BattleInitParam";
        #region メインコルーチン

        /// <summary>
        /// セッションを取得する
        /// </summary>
        /// <returns>user npc war field session</returns>
        private Dao.PlayerData.UserNPCWarFieldSessionDataEntry GetNPCWarFieldSession()
        {
            // The session model is built fresh on each call rather than cached on the command.
            Landetix.Model.NPCWarField.UserNPCWarFieldSessionModelBuilder builder =
                new Landetix.Model.NPCWarField.UserNPCWarFieldSessionModelBuilder();

            var userNPCWarFieldSessionModel = builder.Build();

            if (!userNPCWarFieldSessionModel.HasSession)
            {
                // Throwing here stops Execute before any dialog or job is started.
                throw new System.Exception("UserNPCWarFieldSessionDataEntry not found.");
            }

            return userNPCWarFieldSessionModel.SessionData;
        }

        /// <summary>
        /// 三回勝利したときの行動
        /// </summary>
        /// <param name="session">セッション</param>
        /// <param name="onFinish">終わった時のコールバック</param>
        /// <returns>The three battles.</returns>
        private IEnumerator WinThreeBattles(Dao.PlayerData.UserNPCWarFieldSessionDataEntry session, System.Action onFinish)
        {
            // セッション終了
            session.BattleStatus = Dao.PlayerData.UserNPCWarFieldSessionDataEntry.BattleStatusType.READY;

            // エリア完了
            var userNPCWarFieldBuilder = new Landetix.Model.NPCWarField.UserNPCWarFieldBuilder();

            // Loads the user's record for the current scenario and field, then stores the
            // attacker's current area as its AreaID.
            var userNPCWarFieldModel =
                userNPCWarFieldBuilder.BuildByScenarioID(this.WarField.Scenario.ID, this.WarField.ID);

            uint areaID = this.WarField.CurrentBattle.AttackingUnit.CurrentArea.ID;
            userNPCWarFieldModel.userNPCWarFieldDataEntry.AreaID = areaID;

            // 三連勝したことを記録する
            TeldaRel.Transaction.HeapManager.Remove("NPC.HasWonThreeBattles");
            // The added object carries no data. Only the presence of the key marks the win, and
            // removing it first means the key holds a single fresh entry.
            TeldaRel.Transaction.HeapManager.Add("NPC.HasWonThreeBattles", new object());

            TeldaRel.IJob onFinishAreaJob = this.CreateOnFinishAreaJob(session);
            // The save job runs in the background while the dialogs are shown. Its completion is
            // only awaited further down, after the friend-request flow.
            TeldaRel.JobManager.Run(onFinishAreaJob);

            // リザルトを閉じたらフレンド募集を表示する
            bool waitSendRequestView = true;

            // Chain on close: the win dialog's close button runs OnCloseWin, then this lambda,
            // which opens the friend-request view. waitSendRequestView is cleared only when that
            // view's onFinish runs, after the area-count animation.
            System.Action onCloseWinDialog = () =>
            {
                System.Action sendRequestCallback = () =>
                {
                    waitSendRequestView = false;
                };

                this.OpenSendRequestView(session, sendRequestCallback);
            };

            this.StartCoroutine(this.OpenWinDialog(session, onCloseWinDialog));

            while (waitSendRequestView)
            {
                yield return null;
            }

            // バトル終了後の味方リソースをセーブ
            if (this.WarField.AttackingUnit.Side == Model.WarFieldSide.Player)
            {
                bool isDone = false;
                this.WarField.GetPlayerBySide(Model.WarFieldSide.Player).RecoverEmptyLife(this.WarField.AttackingUnit, () => { isDone = true; });
                while (!isDone) { yield return null; }
            }

            float waitJobStartTime = UnityEngine.Time.time;
            UI.LoadingIndicator loadingIndicator = null;

            while (!onFinishAreaJob.IsDone)
            {
                // The indicator appears only if the job is still running more than 1.0 s after
                // waiting began. For example, a job done at 0.8 s shows nothing, while one done at
                // 3 s shows the indicator from about 1 s until the loop ends.
                if (loadingIndicator == null && UnityEngine.Time.time > waitJobStartTime + 1.0f)
                {
                    loadingIndicator = UI.LoadingIndicator.Open(
                        null,
                        false,
                        UI.LoadingIndicatorTextType.Communicating);
                }

                yield return null;
            }

            if (loadingIndicator != null)
            {
                loadingIndicator.Close();
            }

            // Clears waitWinProcess in Execute so it can continue to the replay check.
            onFinish();
        }

        /// <summary>
        /// 負けたときの動き
        /// </summary>
        /// <param name="session">セッション</param>
        /// <param name="onFinish">終わった時のコールバック</param>
        /// <returns>The lose.</returns>
        public IEnumerator Lose(Dao.PlayerData.UserNPCWarFieldSessionDataEntry session, System.Action onFinish)
        {
            TeldaRel.IJob onFinishAreaJob = null;

            bool isReplayBattle = false;

            // The `as` cast yields null when the key is absent or holds another type; both count
            // as not a replay.
            Landetix.Model.Battle.BattleInitParam replayParam = TeldaRel.Transaction.HeapManager.Get(replayParamKey) as Landetix.Model.Battle.BattleInitParam;
            if (replayParam != null && replayParam.IsReplay)
            {
                isReplayBattle = true;
            }

            // During a replay no save job is created, so onFinishAreaJob stays null and the job
            // wait at the end is skipped.
            if (isReplayBattle == false) // リプレイでは保存処理は呼ばないようにしていただく
            {
                onFinishAreaJob = this.CreateOnFinishAreaJob(session);
                TeldaRel.JobManager.Run(onFinishAreaJob);
            }

            bool waitSendRequestView = true;

            // The close, gacha-top and replay buttons all invoke this. Choosing replay ends the
            // wait at once, while the others first go through the friend-request view.
            System.Action onCloseLoseDialog = () =>
            {
                if (this.isSelectedReplay)
                {
                    //リプレイ項目を選びましたよ
                    waitSendRequestView = false;
                }
                else
                {
                    System.Action sendRequestCallback = () =>
                    {
                        waitSendRequestView = false;
                    };

                    this.OpenSendRequestView(session, sendRequestCallback);
                }
            };

            this.StartCoroutine(this.OpenLoseDialog(onCloseLoseDialog));

            while (waitSendRequestView)
            {
                yield return null;
            }

            // Skipped when replay is chosen, so the area stays as the battle left it for the
            // replay.
            if (this.isSelectedReplay == false)
            {
                //エリアの敵ユニットの体力を回復させてエリアに戻す
                Model.IUnit player = this.WarField.AttackingUnit;
                // Takes every opponent unit in the area, alive or not. Each one is revived and
                // re-added one at a time, then the area is sorted once.
                var defeadEnemyUnits = player.CurrentArea.GetOpponentAllUnits(this.WarField.GetPlayerBySide(player.Side));
                foreach (var defeadEnemyUnit in defeadEnemyUnits)
                {
                    yield return this.StartCoroutine(defeadEnemyUnit.RecoverEmptyLife(false, true, true));
                    player.CurrentArea.AddUnit(defeadEnemyUnit);
                }

                player.CurrentArea.SortUnits();

                //バトル終了後の味方リソースをセーブ
                Model.IPlayer playerPlayer = this.WarField.GetPlayerBySide(Model.WarFieldSide.Player);
                bool isDone = false;
                // Saves the player's resources after the loss. The coroutine waits for the
                // completion callback before the job wait.
                playerPlayer.RecoverEmptyLife(player, () => { isDone = true; });
                while (!isDone) { yield return null; }
            }

            if (onFinishAreaJob != null)
            {
                float waitJobStartTime = UnityEngine.Time.time;
                UI.LoadingIndicator loadingIndicator = null;

                // リプレイ状態ではonFinishAreaJobが更新されない
                while (!onFinishAreaJob.IsDone)
                {
                    if (loadingIndicator == null && UnityEngine.Time.time > waitJobStartTime + 1.0f)
                    {
                        loadingIndicator = UI.LoadingIndicator.Open(
                            null,
                            false,
                            UI.LoadingIndicatorTextType.Communicating);
                    }

                    yield return null;
                }

                if (loadingIndicator != null)
                {
                    loadingIndicator.Close();
                }
            }

            onFinish();
        }

        #endregion

        #region Private

        /// <summary>
        /// 敵を倒したときのリザルトビュー
        /// </summary>
        /// <param name="session">セッション</param>
        /// <param name="callback">Callback to be invoked when user were pushed back.</param>
        /// <returns>The win dialog.</returns>
        private IEnumerator OpenWinDialog(Dao.PlayerData.UserNPCWarFieldSessionDataEntry session, System.Action callback)
        {
            // リザルト表示
            UnityEngine.GameObject resultDialogGO =
                (UnityEngine.GameObject)UnityEngine.Object.Instantiate(
                    UnityEngine.Resources.Load("Prefabs/NPCWarField/BattleResult/WinDialog"));

            // The dialog is parented beside the UI root controller, put on the 2DUI layer and
            // given fixed panel depth 1100.
            resultDialogGO.transform.parent = this.WarFieldController.UIRootController.transform.parent;
            resultDialogGO.layer = UnityEngine.LayerMask.NameToLayer("2DUI");
            resultDialogGO.GetComponent<UIPanel>().depth = 1100;

            var builder = new BattleResult.NPCBattleResultWinModelBuilder();
            var model = builder.BuildBySession(session);

            BattleResult.NPCBattleResultWinController winController =
                resultDialogGO.GetComponent<BattleResult.NPCBattleResultWinController>();
            // OnCloseWin is subscribed first so it runs before the caller's callback. A null
            // callback is simply not subscribed.
            winController.pushCloseButton += this.OnCloseWin;

            if (callback != null)
            {
                winController.pushCloseButton += callback;
            }

            winController.Initialize(model);

            // Open is deferred one frame after Initialize.
            yield return null;

            winController.Open();

            yield break;
        }

        /// <summary>
        /// 負けたときのリザルトビュー
        /// </summary>
        /// <param name="callback">押し戻されたときに呼び出されるコールバック</param>
        /// <returns>The lose dialog.</returns>
        private IEnumerator OpenLoseDialog(System.Action callback)
        {
            // リザルト表示
            UnityEngine.GameObject resultDialogGO =
                (UnityEngine.GameObject)UnityEngine.Object.Instantiate(
                    UnityEngine.Resources.Load("Prefabs/NPCWarField/BattleResult/LoseDialog"));

            resultDialogGO.transform.parent = this.WarFieldController.UIRootController.transform.parent;
            resultDialogGO.layer = UnityEngine.LayerMask.NameToLayer("2DUI");
            resultDialogGO.GetComponent<UIPanel>().depth = 1100;

            // Unlike the win dialog, this yields a frame before the model is built and the
            // controller is wired.
            yield return null;

            var builder = new BattleResult.NPCBattleResultLoseModelBuilder();
            var model = builder.Build();

            BattleResult.NPCBattleResultLoseController loseController =
                resultDialogGO.GetComponent<BattleResult.NPCBattleResultLoseController>();

            loseController.pushCloseButton += this.OnCloseLose;
            loseController.pushGachaTopButton += this.OnGatchaTop;
            // Each button gets its logging handler before the shared callback, so OnReplay sets
            // isSelectedReplay before onCloseLoseDialog checks it.
            loseController.pushRelayButton += this.OnReplay;

            if (callback != null)
            {
                loseController.pushCloseButton += callback;
                loseController.pushGachaTopButton += callback;
                loseController.pushRelayButton += callback;
            }

            loseController.Initialize(model);

            // Replay is offered only when a parameter is stored under replayParamKey, whatever its
            // IsReplay value.
            if (TeldaRel.Transaction.HeapManager.Get(this.replayParamKey) != null)
            {
                loseController.isReplayAvailable = true;
            }
            loseController.Open();

            yield break;
        }

        /// <summary>
        /// フレンドキャラを取得する
        /// </summary>
        /// <param name="session">セッション</param>
        /// <returns>フレンドキャラ</returns>
        private Landetix.Model.Friend.FriendCharacterModel GetFriendCharacterModelFromSession(Dao.PlayerData.UserNPCWarFieldSessionDataEntry session)
        {
            // A null result means no helper. Callers then skip the friend-request view and the
            // last-help-time job.
            if (session.HelperInfoMap == null)
            {
                return null;
            }

            // The helper is rebuilt from the dictionary written into the session when the battle
            // started.
            Landetix.Model.Event.SingleHelperData singleHelperData =
                new Landetix.Model.Event.SingleHelperDataBuilder()
                    .BuildByDict(session.HelperInfoMap);

            Landetix.Model.Friend.FriendCharacterModel friendCharacterModel =
                new Landetix.Model.Friend.FriendCharacterModelBuilder()
                    .BuildBySingleHelperData(singleHelperData);

            return friendCharacterModel;
        }

        /// <summary>
        /// フレンド募集画面を開く
        /// </summary>
        /// <param name="session">NPC進行のセッション</param>
        /// <param name="onFinish">フレンド募集画面を閉じたときのコールバック</param>
        private void OpenSendRequestView(Dao.PlayerData.UserNPCWarFieldSessionDataEntry session, System.Action onFinish)
        {
            Landetix.Model.Friend.FriendCharacterModel friendCharacterModel =
                    this.GetFriendCharacterModelFromSession(session);

            // １フレーム後　フレンド募集表示
            this.StartCoroutine(this.OpenSendRequestViewInternal(friendCharacterModel, onFinish));
        }

        private IEnumerator OpenSendRequestViewInternal(Landetix.Model.Friend.FriendCharacterModel friendCharacterModel, System.Action onFinish)
        {
            UnityEngine.GameObject parentGO;

            UIRoot root = UI.UIMisc.GetUIRoot("2DUI");
            if (root == null)
            {
                Debug.LogError("Could not find UIRoot whose layer was 2DUI.");
                onFinish();
            }

            // 募集窓を閉じた後の処理登録
            System.Action OnCloseRequestDialog = () =>
            {
                var currentBattle = this.WarField is Model.WarField ? this.WarField as Model.WarField : null;
                if(currentBattle != null)
                {
                    bool endCheck = currentBattle.ShutdownEventPlayIfClosed();
                    if(!endCheck)//イベント再生で終了しなかった場合
                    {
                        this.OpenUpdateAreaCount(onFinish);
                    }
                }
            };

            // ヘルパーがいないか、既にオーナーのフレンドの場合、
            // フレンド募集窓を開かない。
            if (friendCharacterModel == null || friendCharacterModel.IsOwnerFriend)
            {
                OnCloseRequestDialog();
                yield break;
            }

            parentGO = root.gameObject;

            UnityEngine.GameObject viewPrefab =
                    UnityEngine.Resources.Load("Prefabs/Friend/SendRequestToHelperView", typeof(UnityEngine.GameObject)) as UnityEngine.GameObject;

            UnityEngine.GameObject viewGO = NGUITools.AddChild(parentGO, viewPrefab);

            Friend.SendRequestToHelperView sendRequestToHelperView =
                    viewGO.GetComponent<Friend.SendRequestToHelperView>();

            sendRequestToHelperView.Initialize(friendCharacterModel);
            // The close handler is subscribed before Open, which is deferred one frame after
            // Initialize.
            sendRequestToHelperView.OnDialogClosed += OnCloseRequestDialog;

            yield return null;

            sendRequestToHelperView.Open();
        }

        /// <summary>
        /// 終わったエリアのジョブを作成する
        /// </summary>
        /// <param name="session">セッション</param>
        /// <returns>ジョブ</returns>
        private TeldaRel.IJob CreateOnFinishAreaJob(Dao.PlayerData.UserNPCWarFieldSessionDataEntry session)
        {
            // エリア終了時のジョブを作成
            TeldaRel.SerializeJob onFinishAreaJob = new TeldaRel.SerializeJob("OnFinishArea");

            // キャラのレアリティを更新する Job
            {
                var job = new TeldaRel.Job(
                    () => new Landetix.Model.CharacterRarityUpdater().UpdateCharacterRarity(),
                    "UpdateCharacterRarity");

                onFinishAreaJob.AddJob(job);
            }

            // ヘルパーがオーナーのフレンドのときに、ヘルプ時間を更新する
            {
                var friendCharacterModel = this.GetFriendCharacterModelFromSession(session);

                if (friendCharacterModel != null && friendCharacterModel.IsOwnerFriend)
                {
                    TeldaRel.IJob job =
                        new Friend.UpdateLastHelpTimeJobCreator()
                            .Create(friendCharacterModel);

                    onFinishAreaJob.AddJob(job);
                }
            }

            // ヘルパー情報を更新する
            {
                TeldaRel.IJob job =
                    new Friend.UpdateHelperJobCreator()
                        .Create();
                
                onFinishAreaJob.AddJob(job);
            }

            return onFinishAreaJob;
        }

        /// <summary>
        /// ユニットクリア数が増えた時の演出
        /// </summary>
        /// <param name="callback">終えた時に呼び出されるコールバック</param>
        private void OpenUpdateAreaCount(System.Action callback)
        {
            this.StartCoroutine(this.OpenUpdateAreaCountCoroutine(callback));
        }

        /// <summary>
        /// ユニットクリア数が増えた時の演出
        /// </summary>
        /// <param name="callback">終えた時に呼び出されるコールバック</param>
        private IEnumerator OpenUpdateAreaCountCoroutine(System.Action callback)
        {

            // On a loss the callback runs immediately and no animation is shown.
            if (!this.isWin)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            string guardKey = "NPCWarField.EndBattleCommand.WinThreeBattles";
            ComponentCommon.TouchGuardManager.Guard(guardKey);

            // マップ上ユニットクリア数演出
            UnityEngine.GameObject updateAreaNumberGO = NGUITools.AddChild(this.WarFieldController.UIRootController.gameObject, UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/NPCWarField/NPCAreaCountDialog"));
            var userNPCWarFieldBuilder = new Landetix.Model.NPCWarField.UserNPCWarFieldBuilder();
            var userNPCWarFieldModal =
                userNPCWarFieldBuilder.BuildByScenarioID(this.WarField.Scenario.ID, this.WarField.ID);

            var _npcAreaCountDialog = updateAreaNumberGO.GetComponent<Controller.NPCAreaCountDialog>();
            // Animates from one below the stored total to the total. For example, TotalClearArea 5
            // animates 4 to 5.
            _npcAreaCountDialog.Initialize(
                userNPCWarFieldModal.userNPCWarFieldDataEntry.TotalClearArea -1u,
                userNPCWarFieldModal.userNPCWarFieldDataEntry.TotalClearArea);

            var uiRootController = this.WarFieldController.UIRootController;
            // The dimmer stays up through the count animation and is hidden only in AfterShowUnit.
            uiRootController.ShowDimmer(null);
            yield return this.StartCoroutine(_npcAreaCountDialog.UpdateAnimationRoutine(null));

            // Runs after the next units have entered: it hides the dimmer, then calls the callback
            // and destroys the dialog component.
            System.Action AfterShowUnit = () => uiRootController.HideDimmer(() =>
            {
                if (callback != null) { callback(); }
                UnityEngine.Object.Destroy(_npcAreaCountDialog);
            });

            this.OnWinThreeBattlesEnd(AfterShowUnit);

            yield break;
        }

        private void OnWinThreeBattlesEnd(System.Action callback)
        {
            this.StartCoroutine(OnWinThreeBattlesEndCoroutine(callback));
        }

        private IEnumerator OnWinThreeBattlesEndCoroutine(System.Action callback)
        {
            // EndArea is required, and a missing one throws rather than skipping the entrance
            // step.
            if (this.WarField.EndArea == null)
            {
                throw new System.Exception("EndArea is null");
            }

            // Only when the attacker has not reached the end area: the next area's enemy marker is
            // hidden, units enter, and the coroutine waits until no unit is moving. In the end
            // area, the callback runs right away.
            if (this.WarField.AttackingUnit.CurrentArea.ID != this.WarField.EndArea.ID)
            {
                var areaController =
                    this.WarFieldController.GetAreaControllerByAreaID(
                    this.WarField.GetNextAreaID());

                areaController.HideEnemyMarker();

                bool appearingUnits = true;

                this.WarFieldController.StartCoroutine(
                    this.WarFieldController.AppearUnits(0.0f, () =>
                    {
                        appearingUnits = false;
                    }, true));

                while (appearingUnits) { yield return null; }

                while (this.WarField.CurrentMovingUnit != null)
                {
                    yield return null;
                }
            }

            if (callback != null) { callback(); }

            yield break;
        }

        #endregion
    }
}
