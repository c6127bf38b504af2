/*
 * Moves the war field into a battle. SessionUpdater marks the stored NPC session as in battle and
 * saves the field state. PlayTransition then plays a sound, closes the ready dialog, fades out,
 * opens the battle dialog and fades back in. If the session is missing or not READY, an error is
 * logged, false is reported, and Execute stops before any transition.
 */
using System.Collections;
using UnityEngine;

using CommonComponent = global::Landetix.GameComponent.Common;
using Controller = global::Landetix.GameComponent.NPCWarField.Controller;
using Dao = global::Landetix.Dao;
using DeAL = global::TeldaRel.DeAL;
using Tutorial = global::Landetix.Model.Tutorial;
using UI = global::Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.NPCWarField.Command
{
    using Tutorial = global::Landetix.Model.Tutorial;
    using UI = global::Landetix.GameComponent.Common.UI;
    public class EnterIntoBattleCommand : CommandBase
    {
        #region メインコルーチン

        public override IEnumerator Execute()
        {
            // セッション情報を更新
            bool isSuccess = false;
            // SessionUpdater reports through a callback because a coroutine cannot return a value.
            yield return this.StartCoroutine(this.SessionUpdater(bl => { isSuccess = bl; }));
            if (!isSuccess) { yield break; }

            // フェードアウト
            yield return this.StartCoroutine(this.PlayTransition());
        }

        #endregion

        private IEnumerator SessionUpdater(System.Action<bool> callback)
        {
            // エリア攻撃のユニットID更新
            this.WarField.UpdateAttackingUnit();

            // セッションを取得
            Landetix.Model.NPCWarField.UserNPCWarFieldSessionModel session = new Landetix.Model.NPCWarField.UserNPCWarFieldSessionModelBuilder().Build();

            if (!session.HasSession)
            {
                Debug.LogError("session data entry is null");
                bool isSuccess = false; callback(isSuccess);
                yield break;
            }

            // セッションは初期化状態であったか
            if (session.BattleStatus != Dao.PlayerData.UserNPCWarFieldSessionDataEntry.BattleStatusType.READY)
            {
                Debug.LogError("already have entered battle");
                bool isSuccess = false; callback(isSuccess);
                yield break;
            }

            // バトル開始状態に
            Dao.PlayerData.UserNPCWarFieldSessionDataEntry entry = session.SessionData;

            entry.BattleStatus = Dao.PlayerData.UserNPCWarFieldSessionDataEntry.BattleStatusType.BATTLE;
            // UpdatedAt records the entry time as a Unix timestamp, and BattleDeckID records the
            // deck used.
            entry.UpdatedAt = DateUtil.UnixTime();
            entry.BattleDeckID = this.WarField.CurrentBattleDeck.DeckID;

            // バトルで使うフレンドをセット
            var friendCharacterModel = this.WarField.SelectedHelper;

            var helperData =
                new Landetix.Model.Event.SingleHelperDataBuilder()
                    .BuildByFriendCharacterModel(friendCharacterModel);

            // Stored as a dictionary; EndBattleCommand later rebuilds the helper from
            // HelperInfoMap.
            entry.HelperInfoMap = helperData.ToDictionary();

            // セッション情報を反映
            entry.SaveData = this.WarField.ToSaveData();

            // チュートリアル状態の更新
            Tutorial.TutorialProcessManager tutorialProcessManager =
                new Tutorial.TutorialProcessManagerBuilder().BuildByTutorialID(16u);

            // The tutorial is cleared only if it is not already cleared.
            if (!tutorialProcessManager.IsCleared())
            {
                tutorialProcessManager.ClearTutorial();
            }

            // Dirty DAOs are updated before success is reported, so the transition starts only
            // after the session changes are stored.
            TeldaRel.Transaction.HeapManager.UpdateDirtyDao();
            {
                bool isSuccess = true; callback(isSuccess);
            }
        }

        /// <summary>
        /// バトルに入る時のフェード
        /// </summary>
        ///
        private IEnumerator PlayTransition()
        {
            string guardKey = "EnterIntoBattle.Transition";
            // Touches are guarded for the whole transition and unguarded with the same key at the
            // end.
            CommonComponent.TouchGuardManager.Guard(guardKey);
            this.StopBGM();

            TeldaRel.Singleton<CommonComponent.Sound.DeALAudio>.Instance.Play(DEAL_NAME, DEAL_CHANNEL_NAME);

            // 余韻を確保
            yield return new WaitForSeconds(1.5f);

            var readyForBattleDialog = UnityEngine.Object.FindObjectOfType<Controller.NPCReadyForBattleDialog>();
            readyForBattleDialog.Close();

            yield return new WaitForSeconds(0.1f);

            // フェードアウト
            var fadeController =
                UnityEngine.Object.FindObjectOfType<Controller.SceneFadeController>();

            // Each fade uses half the configured duration. For example, 1.0 gives a 0.5 s fade
            // out, a 0.5 s pause, the dialog, a 0.5 s fade in and a final 0.5 s wait.
            var fadeDuration = fadeController.FadeDuration / 2.0f;

            yield return this.StartCoroutine(fadeController.FadeOut(fadeDuration));
            yield return new WaitForSeconds(0.5f);
            yield return this.StartCoroutine(this.OpenBattleDialog());
            yield return this.StartCoroutine(fadeController.FadeIn(fadeDuration));

            // Waits another fade duration after the fade-in before touches are allowed.
            yield return new WaitForSeconds(fadeDuration);

            CommonComponent.TouchGuardManager.Unguard(guardKey);
        }

        /// <summary>
        /// バトルダイアログを表示する
        /// </summary>
        private IEnumerator OpenBattleDialog()
        {
            var root =
                UnityEngine.Object.FindObjectOfType<SceneRoot.SceneRoot>();

            Controller.NPCBattleDialog battleDialog =
                UI.GameDialogFactory.CreateDialog<Controller.NPCBattleDialog>(
                    root.gameObject,
                    PREFAB_PATH);

            battleDialog.Initialize(
                this.WarField.CurrentBattleDeck,
                this.WarFieldController);

            // 直後に消えるので、AddChildしないと謎の表示がされる
            battleDialog.transform.localScale = Vector3.one * 0.000000000001f;
            battleDialog.gameObject.layer = LayerMask.NameToLayer("2DUI");

            // LateOpen is called one frame after creation, and another frame is yielded before the
            // fade-in.
            yield return null;
            battleDialog.LateOpen();
            yield return null;
        }

        private void StopBGM()
        {
            SceneRoot.NPCWarFieldRoot root =
                UnityEngine.Object.FindObjectOfType<SceneRoot.NPCWarFieldRoot>();

            if (root != null)
            {
                root.StopBgm();
            }
        }

        /// <summary>
        /// The sound and channel names are passed to DeALAudio.Play when the transition starts.
        /// </summary>
        private const string DEAL_NAME = "Common3DSE";
        private const string DEAL_CHANNEL_NAME = "Horagai";
        private const string PREFAB_PATH =
            "Prefabs/NPCWarField/NPCBattleDialog";
    }
}
