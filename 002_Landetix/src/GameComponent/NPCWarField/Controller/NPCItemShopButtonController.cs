/*
 * Opens the item shop as a dialog on the NPC field's overlay, and closes it again when the shop
 * raises its back action. A click finds the scene's NPCOveralyController, raises a touch guard,
 * and has the overlay create the shop prefab. The overlay's initializer callback configures that
 * instance before the overlay opens it. The back handler closes the overlay and releases the guard
 * under the same key.
 */
using UnityEngine;
using Landetix;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Shop;
using Landetix.Model;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    /// <summary>
    /// NPC街道上におけるアイテムショップボタンを制御する責務を持つ
    /// </summary>
    public class NPCItemShopButtonController : GameBehaviour
    {
        [SerializeField] private ShopWindow shopWindowPrefab;

        /// <summary>
        /// NPC街道上におけるアイテムショップボタンを押した時の処理
        /// </summary>
        public void OnClickOpenButton()
        {
            NPCOveralyController overlayController = FindObjectOfType<NPCOveralyController>();
            if (overlayController != null)
            {
                // The key must match the one released in HandleShopWindowClosedAction, which is
                // the only place in this class that lifts this guard.
                TouchGuardManager.GuardTouchManager("NPCItemShopButtonController.TouchManager");
                overlayController.Open(
                    shopWindowPrefab,
                    delegate(GameDialogBase dialog)
                    {
                        InitializeShopWindow(dialog as ShopWindow);
                    }
                );
            }
        }

        /// <summary>
        /// アイテムショップのダイアログを初期化します
        /// </summary>
        private void InitializeShopWindow(ShopWindow dialog)
        {
            dialog.BackButton.gameObject.SetActive(false);
            dialog.ShouldShowGemInfoBanner = true;
            dialog.InitialState = ShopWindow.DisplayState.ItemShop;
            // Closing goes through the overlay rather than the shop alone, so the overlay's state
            // returns to Closed and the button can open the shop again.
            dialog.BackAction += HandleShopWindowClosedAction;
        }

        /// <summary>
        /// アイテムショップのBackButtonを押した時の処理
        /// </summary>
        private void HandleShopWindowClosedAction()
        {
            // ダイアログを閉じる
            NPCOveralyController overlayController = FindObjectOfType<NPCOveralyController>();
            if (overlayController != null)
            {
                overlayController.Close();
            }

            TouchGuardManager.UnguardAllIfNecessary("NPCItemShopButtonController.TouchManager");
        }
    }
}
