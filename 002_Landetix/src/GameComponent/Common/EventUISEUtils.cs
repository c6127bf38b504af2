/*
 * Names a fixed set of UI sound effects as static players. Each one stores only its cue key and,
 * on Play, passes the shared bank name and that key to the audio singleton, so callers never
 * handle bank or key strings themselves.
 */
using UnityEngine;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.Common {
	public static class EventUISEUtils {
		static readonly string BankName = "EventUISE";
		public static readonly EventUISEUtils.Player BattlePowerRecoverySmall = new EventUISEUtils.Player("BattlePowerRecovery_Small");
		public static readonly EventUISEUtils.Player BattlePowerRecoveryLarge = new EventUISEUtils.Player("BattlePowerRecovery_Large");
		public static readonly EventUISEUtils.Player FireDisappear = new EventUISEUtils.Player("FireDisappear");
		public static readonly EventUISEUtils.Player FireAppear = new EventUISEUtils.Player("FireAppear");
		public static readonly EventUISEUtils.Player SetFriendCard = new EventUISEUtils.Player("SetFriendCard");
		public static readonly EventUISEUtils.Player SetFlag = new EventUISEUtils.Player("SetFlag");

		/// <summary>
		/// One entry per cue, so all effects in this class play from the same bank.
		/// </summary>
		public class Player {
			string key;

			public Player(string key) {
				this.key = key;
			}

			public void Play() {
				DeALAudio.Instance.Play(EventUISEUtils.BankName, key);
			}
		}
	}
}
