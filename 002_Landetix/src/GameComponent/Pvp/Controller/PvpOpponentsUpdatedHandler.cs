/*
 * Posts a banner to the PVP information bar explaining why the opponent list was refreshed. It
 * does nothing when no such bar exists among the children.
 */
using System;
using System.Collections;
using TeldaRel.Localize;
using Landetix.GameComponent.InformationBarContents;
using Landetix.GameComponent.Pvp.Model;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpOpponentsUpdatedHandler : GameBehaviour, IPvpOpponentsUpdatedHandler
	{
		public IEnumerator Execute(PvpOpponentsUpdatedType type)
		{
			PvpInformationBarController controller = gameObject.GetComponentInChildren(typeof(PvpInformationBarController)) as PvpInformationBarController;

			if (controller != null) {
				// Only Expired and GradeChanged have text, and any other type throws. Because this
				// is an iterator, the throw comes on the first MoveNext, not on the call.
				string bannerText =
					type == PvpOpponentsUpdatedType.Expired ? Text.Get("pvp.information_bar.opponent_updated.expired") :
					type == PvpOpponentsUpdatedType.GradeChanged ? Text.Get("pvp.information_bar.opponent_updated.grade_changed") :
					null;

				if (bannerText == null) {
					throw new Exception("Impossible!");
				}

				controller.AddContent(70, new PvpOpponentsUpdated(bannerText));
			}

			yield break;
		}
	}
}
