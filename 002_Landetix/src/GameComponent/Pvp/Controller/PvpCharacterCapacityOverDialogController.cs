/*
 * Checks character capacity before entering PvP. ProcessBeforeCapacityOverFixing runs first with
 * the warfield background filter. Its callback then switches straight to the Pvp scene if the
 * inventory fits. Otherwise it opens the capacity-over fixing window, whose close action decides
 * between Pvp and City.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Shop;
using Landetix.GameComponent.CharacterBanishment.AutoBanishment;
using Landetix.Model.Inventory;


namespace Landetix.GameComponent.Pvp.Controller {
	public class PvpCharacterCapacityOverDialogController : GameBehaviour {
		public void ShowDialog(GameObject parentGo, int sortingOrder) {

			ProcessBeforeCapacityOverFixing.Execute(gameObject, parentGo, BackgroundColorFilter.BgFilterType.WARFIELD, () => {
				// Checked inside the callback, so the result reflects whatever the pre-fix step
				// changed.
				if (InventoryModel.IsCharacterCountAboveCapacity()) {
					ShowCapacityOverFixingWindow(parentGo, sortingOrder);
				} else {
					SceneSwitcher.SwitchScene(Scenes.Pvp);
				}
			});
		}

		private void ShowCapacityOverFixingWindow(GameObject parentGo, int sortingOrder) {
			Debug.LogWarning("Character capacity over.");
			string touchGuardKey = "PvpCharacterCapacityOverDialogController.ShowDialog";
			// Touches stay blocked from here until the window reports it has opened, in
			// OnDialogOpened.
			TouchGuardManager.Guard(touchGuardKey);

			HudManager.HideFooter(null, false);
			GameObject prefab = Resources.Load("Prefabs/Shop/CapacityOverFixingWindow") as GameObject;
			CapacityOverFixingWindow overFixingWindow = GameDialogFactory.OpenDialog<CapacityOverFixingWindow>(parentGo, prefab);
			// The window takes the parent's layer and the caller's sorting order so it draws with
			// the parent's camera and above it. The anchors are then reset and updated against the
			// new parent.
			NGUITools.SetLayer(overFixingWindow.gameObject, parentGo.layer);
			UIPanel panel = overFixingWindow.GetComponent<UIPanel>();
			panel.sortingOrder = sortingOrder;
			panel.ResetAnchors();
			panel.UpdateAnchors();

			overFixingWindow.BgColorFilterActive = true;
			overFixingWindow.BgColorFilterType = ShopDialog.BgFilterType.WARFIELD;

			// When the window closes, a fixed inventory goes on to Pvp and an unfixed one falls
			// back to City.
			overFixingWindow.OnDialogCloseAction = delegate () {
				if (overFixingWindow.IsFixed) {
					SceneSwitcher.SwitchScene(Scenes.Pvp);
				} else {
					SceneSwitcher.SwitchScene(Scenes.City);
				}
			};

			overFixingWindow.OnDialogOpened = delegate () {
				TouchGuardManager.Unguard(touchGuardKey);
			};
		}
	}
}
