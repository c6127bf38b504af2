/*
 * Footer of the battle preparation screen that refreshes every battle button in its children, the
 * recover-battle-power button and each recover item. Initialize hooks up the item shop button so
 * that its second callback reruns UpdateDisplay.
 */
using UnityEngine;
using System;

using Landetix.GameComponent.Pvp.Model;

namespace Landetix.GameComponent.Pvp.Controller
{

	public class PvpBattlePreparationFooterController : GameBehaviour
	{
		[SerializeField]
		private PvpItemShopButtonController itemShopButtonController;

		private bool _active = false;

		public bool Active {
			get {
				return _active;
			}
			set {
				_active = value;
				gameObject.SetActive(value);
			}
		}

		/// <summary>
		/// Setups the widget.
		/// </summary>
		public void Initialize(IPvpUser user)
		{
			// The first callback does nothing; the second refreshes the footer.
			itemShopButtonController.Initialize(
				() => {},
				() => UpdateDisplay());
		}

		/// <summary>
		/// Updates the widget.
		/// </summary>
		public void UpdateDisplay()
		{
			// バトル開始ボタン
			PvpBattleButtonController[] battleButtonControllers =
				GetComponentsInChildren<PvpBattleButtonController>();
			// Children are looked up on every call, so buttons added later are included; by
			// default, GetComponentsInChildren skips inactive children.
			Array.ForEach(
				battleButtonControllers,
				(PvpBattleButtonController battleButtonController) =>
				{
					battleButtonController.UpdateButton();
				}
			);

			// バトルパワー回復ボタン
			PvpRecoverBattlePowerButtonController pvpRecoverBattlePowerButtonController = (GetComponentInChildren(typeof(PvpRecoverBattlePowerButtonController)) as PvpRecoverBattlePowerButtonController);
			// GetComponentInChildren returns the first match, so a child of this type must exist
			// here.
			pvpRecoverBattlePowerButtonController.UpdateButton();

			PvpRecoverBattlePowerItemController[] recoverBattlePowerItemControllers =
				GetComponentsInChildren<PvpRecoverBattlePowerItemController>();
			Array.ForEach(
				recoverBattlePowerItemControllers,
				(PvpRecoverBattlePowerItemController recoverBattlePowerItemController) =>
				{
					recoverBattlePowerItemController.UpdateDisplay();
				}
			);
		}
	}
}
