/*
 * Drives one battle power recovery item that is paired with one other item controller.
 * UpdateDisplay lights the smaller-recovery item when it can be consumed, and lights the other
 * only when the smaller one has no items left. ConsumeItem runs the consumption, refreshes the
 * footer and battle power displays on success, and then calls the caller back. Initialize must run
 * before ItemAmount or UpdateDisplay are used.
 */
using System;
using System.Collections;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Pvp.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpRecoverBattlePowerItemController : GameBehaviour
	{
		[SerializeField]
		private UILabel itemAmountLabel;

		[SerializeField]
		private UISprite itemIconSprite;

		[SerializeField]
		private UISprite activeIndicatorSprite;

		[SerializeField]
		private int recoverAmount;

		private PvpRecoverBattlePowerItemController otherRecoverBattlePowerItemController;

		private IPvpBattlePowerRecoverItem battlePowerRecoverItem;

		private PvpBattlePreparationBattlePowerController battlePreparationBattlePowerController;

		public uint ItemAmount {
			get { return battlePowerRecoverItem.Amount; }
		}

		public int RecoverAmount {
			get { return recoverAmount; }
		}

		public void Initialize(
			IPvpBattlePowerRecoverItem battlePowerRecoverItem,
			PvpRecoverBattlePowerItemController otherRecoverBattlePowerItemController,
			PvpBattlePreparationBattlePowerController battlePreparationBattlePowerController)
		{
			this.battlePowerRecoverItem = battlePowerRecoverItem;
			this.otherRecoverBattlePowerItemController = otherRecoverBattlePowerItemController;
			this.battlePreparationBattlePowerController = battlePreparationBattlePowerController;
		}

		public void ConsumeItem(Action callback)
		{
			StartCoroutine(RecoverBattlePowerRoutine(callback));
		}

		public void UpdateDisplay()
		{
			var grayColor = new Color(0.5f, 0.5f, 0.5f, 1f);

			itemAmountLabel.text = ItemAmount.ToString();

			// With recover amounts 1 and 5, the 1 item is lit whenever CanConsume is true, while
			// the 5 item stays grey until the 1 item's amount is 0. Equal amounts send both items
			// to the else branch, so each lights only when the other is empty.
			if (RecoverAmount < otherRecoverBattlePowerItemController.RecoverAmount) {
				if (battlePowerRecoverItem.CanConsume()) {
					activeIndicatorSprite.enabled = true;
					itemIconSprite.color = Color.white;
					itemAmountLabel.color = Color.white;
				} else {
					activeIndicatorSprite.enabled = false;
					itemIconSprite.color = grayColor;
					itemAmountLabel.color = grayColor;
				}
			} else {
				if (otherRecoverBattlePowerItemController.ItemAmount <= 0 && battlePowerRecoverItem.CanConsume()) {
					activeIndicatorSprite.enabled = true;
					itemIconSprite.color = Color.white;
					itemAmountLabel.color = Color.white;
				} else {
					activeIndicatorSprite.enabled = false;
					itemIconSprite.color = grayColor;
					itemAmountLabel.color = grayColor;
				}
			}
		}

		public IEnumerator RecoverBattlePowerRoutine(Action callback)
		{
			bool waiting = true;

			// The callback is awaited whether or not consumption succeeds. A RecoverAmount of 1 or
			// less picks the small cue, and 2 or more picks the large one.
			battlePowerRecoverItem.Consume(succeed => {
				if (succeed) {
					//回復量毎に異なる決定SEを再生
					var cueheetName = RecoverAmount <= 1 ? "BattlePowerRecovery_Small" : "BattlePowerRecovery_Large";
					TeldaRel.Singleton<DeALAudio>.Instance.Play("EventUISE", cueheetName); 
					
					GetComponentInParent<PvpBattlePreparationFooterController>().UpdateDisplay();
					battlePreparationBattlePowerController.UpdateDisplay();
				} else {
					Debug.LogWarning("Recover battle power failed.");
				}

				waiting = false;
			});

			while (waiting) yield return null;

			if (callback != null) {
				callback();
			}
		}
	}
}
