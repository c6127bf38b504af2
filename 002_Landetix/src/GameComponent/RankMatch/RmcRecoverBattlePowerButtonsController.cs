/*
 * Links the battle-power model to a row of recovery buttons and a current-power number sprite.
 * Initialize subscribes to the model's tick and recovery events. Each tick updates the sprite,
 * shows only the button whose index equals the power value, and refreshes the countdown on visible
 * buttons. Setup resets the cached values to -1 so the next tick redraws everything, and it runs
 * again on Show and after each recovery.
 */
using System;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.RankMatch;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcRecoverBattlePowerButtonsController : GameBehaviour
	{
		[SerializeField]
		private RmcRecoverBattlePowerButtonController[] recoverButtonCtrls = null;
		
		[SerializeField]
		private UISprite currentBattlePowerSprite = null;
		
		[SerializeField]
		private Animation currentBPAnim = null;
		
		
		private int lastBattlePower;
		
		private int lastRemainingTimeInSec;
		
		private RmcBattlePowerModel battlePowerModel;
		
		
		public void Initialize(RmcBattlePowerModel battlePowerModel)
		{
			this.battlePowerModel = battlePowerModel;
			// Each call to Initialize adds another pair of handlers to the model.
			this.battlePowerModel.BattlePowerTick += BattlePowerTick;
			this.battlePowerModel.OnRecoverBattlePower += OnRecoverBattlePower;
			lastBattlePower = -1;
			lastRemainingTimeInSec = -1;
			foreach (RmcRecoverBattlePowerButtonController ctrl in recoverButtonCtrls) {
				ctrl.Initialize();
			}
		}
		
		public void Setup()
		{
			lastBattlePower = -1;
			lastRemainingTimeInSec = -1;
			foreach (RmcRecoverBattlePowerButtonController ctrl in recoverButtonCtrls) {
				ctrl.Setup();
			}
		}
		
		public void Show(Action onFinish)
		{
			Setup();
			
			StartCoroutine(currentBPAnim.PlayWithCallback("TorchCounterIn", onFinish));
		}
		
		
		public void HideAll()
		{
			HideCurrentBattlePower();
			HideButtonsAndDisableTick();
		}
		
		public void HideCurrentBattlePower()
		{
			currentBPAnim.Play("TorchCounterOut");
		}
		
		public void HideButtonsAndDisableTick()
		{
			foreach (RmcRecoverBattlePowerButtonController recoverCtrl in recoverButtonCtrls) {
				recoverCtrl.IsBattlePowerTickEnabled = false;
				recoverCtrl.Hide();
			}
		}
		
		
		private void BattlePowerTick(BattlePower battlePower)
		{
			int value = battlePower.Value;
			// Work is skipped while the value matches the last one; the -1 set by Setup forces a
			// redraw.
			if (value != lastBattlePower) {
				lastBattlePower = value;
				currentBattlePowerSprite.spriteName = string.Format("BPNmb{0}", value.ToString());
				for (int i = 0; i < recoverButtonCtrls.Length; i++) {
					var buttonCtrl = recoverButtonCtrls[i];
					if (!buttonCtrl.IsBattlePowerTickEnabled) {
						continue;
					}
					
					// With power 2, button 2 is shown and every other tick-enabled button is
					// hidden; buttons with ticks disabled are left alone.
					bool isEnableValue = (i == value);
					
					if (isEnableValue) {
						buttonCtrl.Show();
					} else {
						buttonCtrl.Hide();
					}
				}
			}
			
			// Seconds until the next recovery, truncated to int; only visible buttons receive it,
			// and they ignore negative values.
			int remainingTimeInSec = (int)(battlePower.NextRecoverTime - RmcTime.Now);
			
			if (remainingTimeInSec != lastRemainingTimeInSec)
			{
				lastRemainingTimeInSec = remainingTimeInSec;
				foreach (var buttonCtrl in recoverButtonCtrls) {
					if (buttonCtrl.IsVisible) {
						buttonCtrl.UpdateDisplay(remainingTimeInSec);
					}
				}
			}
		}
		
		public void OnTapRecoverBattlePowerButton()
		{
			// Without a consumable item, an OK alert is shown and nothing is consumed.
			if (!battlePowerModel.CanConsumeItem) {
				AlertDialog alertDialog = AlertDialog.OpenOk(
					null,
					null,
					TeldaRel.Localize.Text.Get("rmc.rack_of_battle_power_for_new_round"));
				return;
			}
			
			battlePowerModel.ConsumeItem();
		}
		
		private void OnRecoverBattlePower(RmcRecoverBattlePowerItemModel recoverBPItemModel)
		{
			Setup();
		}
	}
}
