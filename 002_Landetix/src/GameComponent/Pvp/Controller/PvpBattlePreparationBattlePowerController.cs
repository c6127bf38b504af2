/*
 * Shows battle power as a row of particle effects, one per power point, plus a recovery timer per
 * slot. Initialize must come first: it resets state, initializes each timer and hides everything.
 * While shown, it listens to BattlePowerTick and, for each value, starts a coroutine. The
 * coroutine lights or extinguishes the particles between the last value and the new one, one by
 * one, and then positions the recovery timer.
 */
using UnityEngine;
using System;
using System.Collections;

using Landetix.Model;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Pvp.Controller
{

	public class PvpBattlePreparationBattlePowerController : GameBehaviour
	{
		private readonly float	particleStartInterval = 0.05f;
		/// <summary>
		/// The value -1 means nothing has been displayed yet, so the next update lights every
		/// particle up to the current power.
		/// </summary>
		private			 int	lastBattlePowerValue = -1;

		[SerializeField]
		private BattlePowerParticleController[] battlePowerParticleControllers;

		[SerializeField]
		private PvpBattlePowerRecoverTimeController[] battlePowerRecoverTimeControllers;

		private IPvpUser	user;
		private	bool		isUpdatingBattlePower;
		/// <summary>
		/// Defaults to false, so the Hide call in the first Initialize takes effect.
		/// </summary>
		private bool		isHidden;
		private bool		areParticlesHidden;

		public bool HideRecoverTime { get; set; }

		public void Initialize(IPvpUser user)
		{
			this.user = user;
			isUpdatingBattlePower = false;
			areParticlesHidden = false;
			lastBattlePowerValue = -1;

			Array.ForEach(
				battlePowerRecoverTimeControllers,
				(PvpBattlePowerRecoverTimeController battlePowerRecoverTimeController) => { battlePowerRecoverTimeController.Initialize();}
			);
			HideRecoverTime = false;

			Hide();
		}

		public void UpdateDisplay()
		{
			UpdateDisplay(user.BattlePower);
		}

		private void UpdateDisplay(BattlePower battlePower)
		{
			// Nothing animates while hidden, including the refresh that StopUpdatingBattlePower
			// makes after Hide has set isHidden.
			if (!isHidden) {
				StartCoroutine(UpdateParticlesRoutine(battlePower, null));
			}
		}

		public void Show()
		{
			if (isHidden) {
				isHidden = false;
				ShowParticles();
				StartUpdatingBattlePower();
			}
		}

		public void Hide()
		{
			if (!isHidden) {
				isHidden = true;
				HideParticles();
				StopUpdatingBattlePower();
			}
		}

		private void StartUpdatingBattlePower()
		{
			if (!isUpdatingBattlePower) {
				user.BattlePowerTick += UpdateDisplay;
				isUpdatingBattlePower = true;
			}

			UpdateDisplay(user.BattlePower);
		}

		private void StopUpdatingBattlePower()
		{
			if (isUpdatingBattlePower) {
				user.BattlePowerTick -= UpdateDisplay;
				isUpdatingBattlePower = false;
			}

			UpdateDisplay(user.BattlePower);
		}

		public void ShowParticles()
		{
			if (!areParticlesHidden) {
				return;
			}

			Array.ForEach(
				battlePowerParticleControllers,
				(BattlePowerParticleController battlePowerParticleController) => { battlePowerParticleController.Smolder();}
			);

			areParticlesHidden = false;
		}

		public void HideParticles()
		{
			if (areParticlesHidden) {
				return;
			}

			Array.ForEach(
				battlePowerParticleControllers,
				(BattlePowerParticleController battlePowerParticleController) => { battlePowerParticleController.InactivateAll();}
			);

			// Resetting to -1 makes the next update after showing relight from the first particle.
			lastBattlePowerValue = -1;

			areParticlesHidden = true;
		}

		private IEnumerator UpdateParticlesRoutine(BattlePower battlePower, Action callback)
		{
			int currentValue = (int)battlePower.Value;
			int maxIndex = battlePowerParticleControllers.Length - 1;

			// The timer is shown at once only when the value is unchanged; otherwise all timers
			// are hidden until the particles have been stepped.
			if(lastBattlePowerValue == currentValue)
			{
				UpdateRecoverTimes();
			}
			else
			{
				HideRecoverTimes();
			}

			if (lastBattlePowerValue < currentValue) {

				// When power rises, index i stands for power i+1; going from 1 to 3 lights indices
				// 1 and 2, 0.05 s apart.
				for(int index = 0; index <= maxIndex; ++index)
				{
					int handlingBattlePower = index + 1;
					BattlePowerParticleController battlePowerParticleController = battlePowerParticleControllers[index];

					if (lastBattlePowerValue < handlingBattlePower && handlingBattlePower <= currentValue)
					{
						battlePowerParticleController.CatchFire();
						yield return new WaitForSeconds(particleStartInterval);
					}
					UpdateRecoverTimes();
				}
			}
			else if(lastBattlePowerValue > currentValue) {

				// When power falls, the loop walks down from the highest index; going from 3 to 1
				// burns out index 2 and then index 1.
				for(int index = maxIndex; index >= 0; --index)
				{
					int handlingBattlePower = index + 1;
					BattlePowerParticleController battlePowerParticleController = battlePowerParticleControllers[index];

					if (currentValue < handlingBattlePower && handlingBattlePower <= lastBattlePowerValue)
					{
						battlePowerParticleController.BurnOut();
						yield return new WaitForSeconds(particleStartInterval);
					}
					UpdateRecoverTimes();
				}
			}

			// Kept for the next call, which uses it to choose between lighting, burning out or
			// only refreshing the timer.
			lastBattlePowerValue = currentValue;
		}

		private void UpdateRecoverTimes()
		{
			int handlingBattlePower = 1;
			int currentBattlePower = (int)user.BattlePower.Value;

			Array.ForEach(
				battlePowerRecoverTimeControllers,
				(PvpBattlePowerRecoverTimeController battlePowerRecoverTimeController) =>
				{
					// Only the timer whose index equals the current power is used, which is the
					// slot of the next point to recover; with power 2, the third timer is updated
					// and the rest are hidden.
					if (!isHidden && currentBattlePower == handlingBattlePower - 1) {
						// HideRecoverTime keeps that timer invisible while its text is still
						// updated.
						if (HideRecoverTime) {
							battlePowerRecoverTimeController.Hide();
						} else {
							battlePowerRecoverTimeController.Show();
						}
						battlePowerRecoverTimeController.UpdateRecoverTime(user.BattlePower);
					} else {
						battlePowerRecoverTimeController.Hide();
					}
					handlingBattlePower++;
				}
			);
		}

		private void HideRecoverTimes()
		{
			Array.ForEach(
				battlePowerRecoverTimeControllers,
				(PvpBattlePowerRecoverTimeController battlePowerRecoverTimeController) => { battlePowerRecoverTimeController.Hide();}
			);
		}
	}
}
