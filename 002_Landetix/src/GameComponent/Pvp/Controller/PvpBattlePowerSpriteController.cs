/*
 * Shows the user's current battle power as a sprite whose name is spriteNameFormat filled with the
 * integer value; with the default format, a value of 3 gives BPNmb3. StartUpdatingBattlePower
 * subscribes to BattlePowerTick once and StopUpdatingBattlePower unsubscribes. Both of them also
 * refresh the sprite immediately.
 */
using UnityEngine;
using System;

using Landetix.Model;
using Landetix.GameComponent.Pvp.Model;

namespace Landetix.GameComponent.Pvp.Controller
{

	public class PvpBattlePowerSpriteController : GameBehaviour
	{
		// 書式
		[SerializeField]
		private string		spriteNameFormat = "BPNmb{0}";

		// 現在のバトルパワーのスプライト
		[SerializeField]
		private UISprite	currentBattlePowerSprite;

		private IPvpUser	user;

		/// <summary>
		/// Prevents the tick handler from being added twice.
		/// </summary>
		private bool		isUpdatingBattlePower;

		public void Initialize(IPvpUser user)
		{
			this.user = user;

			isUpdatingBattlePower = false;

			UpdateView (this.user.BattlePower);
		}

		public void StartUpdatingBattlePower()
		{
			if (!isUpdatingBattlePower) {
				user.BattlePowerTick += UpdateView;
				isUpdatingBattlePower = true;
			}

			UpdateView (user.BattlePower);
		}

		public void StopUpdatingBattlePower()
		{
			if (isUpdatingBattlePower) {
				user.BattlePowerTick -= UpdateView;
				isUpdatingBattlePower = false;
			}

			UpdateView (user.BattlePower);
		}

		private void UpdateView(BattlePower battlePower)
		{
			int	battlePowerNumber = (int)battlePower.Value;
			currentBattlePowerSprite.spriteName = String.Format(spriteNameFormat, battlePowerNumber.ToString());
		}
	}
}
