/*
 * Enables the recover-battle-power button only when battle power is below maximum and some
 * recovery items remain. On click it consumes the available item with the smallest recovery. Touch
 * input is guarded under a per-instance key from the click until one second after consumption
 * reports back.
 */
using System;
using System.Collections;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Pvp.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpRecoverBattlePowerButtonController : GameBehaviour
	{
		[SerializeField]
		private PvpRecoverBattlePowerItemController[] recoverBattlePowerItemControllers;

		private IPvpUser user;

		private string touchGuardKey;

		public void Initialize(IPvpUser user)
		{
			this.user = user;
			// Combining the type name with the instance ID keeps two buttons from sharing a guard
			// key.
			touchGuardKey = string.Format("{0}.{1}", GetType(), GetInstanceID());
		}

		public void UpdateButton()
		{
			bool isEnabled = true;

			if (user.BattlePower.IsMax) {
				isEnabled = false;
			}

			if (CalcTotalItemAmount() == 0) {
				isEnabled = false;
			}

			GetComponent<UIButton>().isEnabled = isEnabled;
		}

		private uint CalcTotalItemAmount()
		{
			uint itemAmount = 0;
			Array.ForEach(recoverBattlePowerItemControllers, c => itemAmount += c.ItemAmount);
			return itemAmount;
		}

		public void OnClickButton()
		{
			// 一番小さい回復量かつ、アイテム数が１つ以上残っている回復アイテムを特定する

			PvpRecoverBattlePowerItemController selectedItemController = null;

			int minRecoverAmount = 0;

			Array.ForEach(recoverBattlePowerItemControllers, c => {
				int recoverAmount = c.RecoverAmount;
				if (c.ItemAmount > 0) {
					// A strict less-than keeps the first of equal items. With recover amounts 1,
					// 5, 3 and item counts 0, 2, 1, the first is skipped, 5 is taken, and then 3
					// replaces it.
					if (selectedItemController == null || recoverAmount < minRecoverAmount) {
						selectedItemController = c;
						minRecoverAmount = recoverAmount;
					}
				}
			});

			if (selectedItemController == null) {
				Debug.LogWarning("Valid battle recover item not exists.");
				return;
			}

			TouchGuardManager.Guard(touchGuardKey);

			selectedItemController.ConsumeItem(() => {
				StartCoroutine(FinishConsumingItemRoutine());
			});
		}

		private IEnumerator FinishConsumingItemRoutine()
		{
			yield return new WaitForSeconds(1);
			TouchGuardManager.Unguard(touchGuardKey);
		}
	}
}
