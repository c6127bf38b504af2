/*
 * Lets the opponent selection footer answer the back key by registering with HistoryManager while
 * EnableBack is true, and sends the player back to the city when Back runs.
 */
using TeldaRel.Localize;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpOpponentSelectionFooterController : GameBehaviour, IBackKeyAcceptable
	{
		private bool _active = false;
		private bool enableBack = false;

		public bool Active {
			get { return _active; }
			set { _active = value; gameObject.SetActive(value); }
		}

		public bool EnableBack {
			get { return enableBack; }
			// Only a real change pushes or removes, so setting the same value twice does nothing
			// extra.
			set {
				if (enableBack) {
					if (!value) {
						HistoryManager.RemoveBackableElem(this);
					}
				} else {
					if (value) {
						HistoryManager.PushBackableElem(this);
					}
				}
				enableBack = value;
			}
		}

		public void Initialize()
		{
		}

		public void Back()
		{
			EnableBack = false;

			HudManager.Footer.OnClickGoToCityButton();
		}
	}
}
