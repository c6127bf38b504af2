/*
 * Lets the player leave opponent selection by tapping the button or with the device back key, and
 * Setup registers this object with HistoryManager for the back key. A tap asks the nearest parent
 * IPvpBehaviour to cancel the opponent. On success it removes the back-key registration and guards
 * touches until FinishBack releases them.
 */
using UnityEngine;

using Landetix.Model;
using Landetix.GameComponent.Pvp.Model;

using TeldaRel.Scene;

using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Pvp.Controller
{
	/// <summary>
	/// pvp back to opponent selection button controller.
	/// </summary>
	public class PvpBackToOpponentSelectionButtonController : GameBehaviour, IBackKeyAcceptable
	{
		private bool isWaiting;
		private readonly string touchGuardKey = "PvpDecideOpponentButtonController.OnClick";

		/// <summary>
		/// 準備
		/// </summary>
		public void Setup()
		{
			HistoryManager.PushBackableElem(this);
		}

		/// <summary>
		/// ボタンをクリックした時の処理
		/// </summary>
		public void OnClickButton()
		{
			Component behaviour = gameObject.GetComponentInParent(typeof(IPvpBehaviour));
			if (behaviour == null) {
				return;
			}
			if ((behaviour as IPvpBehaviour).CancelOpponent()) {
				HistoryManager.RemoveBackableElem(this);
				TouchGuardManager.Guard(touchGuardKey);
				// Records that a guard is held, so FinishBack unguards only after a successful
				// cancel.
				isWaiting = true;
				Debug.Log("Cancel Opponent ok");
			} else {
				Debug.LogWarning("Can't cancel opponent");
			}
		}

		/// <summary>
		/// 端末の戻るボタンを押した時の処理.
		/// </summary>
		public void Back()
		{
			OnClickButton();
		}

		/// <summary>
		/// 端末の戻るボタンを押した後の終了処理。
		/// </summary>
		public void FinishBack()
		{
			if (isWaiting) {
				TouchGuardManager.UnguardAllIfNecessary(touchGuardKey);
				isWaiting = false;
			}
		}
	}
}
