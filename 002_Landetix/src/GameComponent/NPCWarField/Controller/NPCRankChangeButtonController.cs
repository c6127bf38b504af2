/*
 * Opens the rank change dialog once the footer is hidden, and shows the footer again when that
 * dialog closes. Initialize must supply the WarFieldController first, because it is handed to the
 * dialog, which reads the current scenario and range from it.
 */
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.Model.NPCWarField;
namespace Landetix.GameComponent.NPCWarField.Controller
{
    public class NPCRankChangeButtonController : GameBehaviour
    {
        private WarFieldController warFieldController;

        [SerializeField] private GameObject dialogPrefab = null;
        [SerializeField] private GameObject uiRoot = null;

        private readonly string guardKey = "NPCRankChangeButtonController.DisplayDialog";

        /// <summary>
        /// 組分け変更ボタンを押した時のメソッド
        /// </summary>
        public void OnClickOpenButton()
        {
            TouchGuardManager.Guard(guardKey);
            HudManager.HideFooter(
                () =>
                {
                    // 組分け変更
                    NPCRankChangeDialog npcRankChangeDialog = GameDialogFactory.CreateDialog<NPCRankChangeDialog>(uiRoot, dialogPrefab);
                    // The footer is restored from the dialog's close event rather than here,
                    // because the dialog stays open after this callback returns.
                    npcRankChangeDialog.OnDialogClosed += () =>
                    {
                        HudManager.ShowFooter(HudMode.NPCWarField, false);
                    };
                    // Initialize runs before Open because it reads the player's progress and sets
                    // which buttons the dialog shows as selectable.
                    npcRankChangeDialog.Initialize(this.warFieldController);
                    npcRankChangeDialog.Open();
                }
                , false
            );
            TouchGuardManager.Unguard(guardKey);
        }

        /// <summary>
        /// 初期化する
        /// </summary>
        public void Initialize(WarFieldController warFieldController)
        {
            this.warFieldController = warFieldController;
        }
    }
}
