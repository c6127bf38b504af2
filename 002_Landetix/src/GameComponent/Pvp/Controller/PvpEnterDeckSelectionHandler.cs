/*
 * Snaps the deck selector to the given deck and shows it, then waits for its shown callback before
 * registering it with HistoryManager as a backable element.
 */
using System.Collections;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Pvp.Model;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpEnterDeckSelectionHandler : GameBehaviour, IPvpEnterDeckSelectionHandler
	{
		public IEnumerator Execute(byte deckID)
		{
			var shown = false;
			var controller = gameObject.GetComponentInChildren<PvpDeckSelectionController>();
			controller.SnapToDeckID(deckID);
			// The callback sets shown, and the loop polls it every frame, so the push below
			// happens only once the selector is fully shown.
			controller.Show(()=>shown=true);
			while(!shown) yield return null;
			HistoryManager.PushBackableElem(controller);
		}
	}
}
