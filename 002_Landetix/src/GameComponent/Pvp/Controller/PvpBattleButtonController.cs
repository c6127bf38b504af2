using UnityEngine;

using Landetix.Model;
using Landetix.GameComponent.Pvp.Model;

using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Pvp.Controller
{
	/// <summary>
	/// Pvp battle button controller.
	/// </summary>
	public class PvpBattleButtonController : GameBehaviour
	{
		/// <summary>
		/// どのバトルパワーのボタンか.
		/// </summary>
		[SerializeField]
		private int battlePower;

		private string touchGuardKey;

		private IPvpUser user;

		private bool listeningBattlePowerTick;

		/// <value>The battle power.</value>
		public int BattlePower{
			get { return battlePower; }
		}

		/// <summary>
		/// Initialize the specified user.
		/// </summary>
		/// <param name="user">User.</param>
		public void Initialize(IPvpUser user)
		{
			// Type name plus instance ID gives each button its own guard key, so one button
			// finishing cannot lift another's guard.
			touchGuardKey = string.Format("{0}.{1}", base.GetType(), GetInstanceID());

			StopListeningBattlePowerTick();

			this.user = user;
		}

		/// <summary>
		/// ボタンを更新する。
		/// ボタンのバトルパワーに足りなくなった場合はボタンを押せなくする。
		/// 足りるようになったらボタンを押せるようにする。
		/// </summary>
		public void UpdateButton()
		{
			bool isEnabled = true;

			// 足りなくなったらボタンを押せなくする
			if (user.BattlePower.Value < battlePower) {
				isEnabled = false;
				// The flag stops a second subscription when UpdateButton is called again while
				// still short.
				if (!listeningBattlePowerTick) {
					user.BattlePowerTick += OnBattlePowerTick;
					listeningBattlePowerTick = true;
				}
			}
			// 足りるようになったらボタンを押せるようにする
			else {
				// Unsubscribes once power is enough again; no tick listener is left while the
				// button is usable.
				StopListeningBattlePowerTick();
			}

			// ユニット内に誰もいない場合
			if (user.Unit.Characters.Count == 0) {
				isEnabled = false;
			}

			UIButton buttonComponent = GetComponent<UIButton>();
			buttonComponent.isEnabled = isEnabled;
		}

		/// <summary>
		/// Raises the battle power tick event.
		/// </summary>
		private void OnBattlePowerTick(BattlePower battlePower)
		{
			UpdateButton();
		}

		private void OnDestroy()
		{
			StopListeningBattlePowerTick();
		}

		/// <summary>
		/// Removes the tick listener from the user it was added to, if one is listening.
		/// </summary>
		private void StopListeningBattlePowerTick()
		{
			if (listeningBattlePowerTick) {
				user.BattlePowerTick -= OnBattlePowerTick;
				listeningBattlePowerTick = false;
			}
		}

		/// <summary>
		/// ボタンをクリックした時の処理.
		/// </summary>
		public void OnClickButton()
		{
			Component behaviour = gameObject.GetComponentInParent(typeof(IPvpBehaviour));
			if (behaviour == null) {
				return;
			}
			if ((behaviour as IPvpBehaviour).DecideBattlePower(battlePower)) {
				// The guard stays until FinishDecideBattlePower; on failure no guard is set.
				TouchGuardManager.Guard(touchGuardKey);
				Debug.Log("Decide battle power ok");
			} else {
				Debug.LogWarning("Can't decide battle power");
			}
		}

		/// <summary>
		/// バトルパワー決定後の終了処理
		/// </summary>
		public void FinishDecideBattlePower()
		{
			TouchGuardManager.UnguardAllIfNecessary(touchGuardKey);
		}
	}
}
