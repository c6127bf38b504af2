/*
 * Finishes at once as the cancel-opponent handler, only logging that the opponent canceled.
 */
using System.Collections;
using UnityEngine;
using Landetix.GameComponent.Pvp.Model;

namespace Landetix.GameComponent.Pvp.Controller {
	public class PvpCancelOpponentHandler : GameBehaviour, IPvpCancelOpponentHandler {
		public IEnumerator Execute() {
			Debug.Log("Opponent canceled");
			yield break;
		}
	}
}
