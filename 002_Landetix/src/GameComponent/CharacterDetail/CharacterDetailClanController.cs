/*
 * Shows the mark of a character's clan and skips the redraw when the clan ID matches the last one
 * drawn.
 */
using UnityEngine;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.CharacterDetail;
using Landetix.Model.Character;

namespace Landetix.GameComponent.CharacterDetail {
	public class CharacterDetailClanController : GameBehaviour {
		[SerializeField]
		private ClanMark clanMark;
		
		/// <summary>
		/// Starts at -1 so that the first call always draws.
		/// </summary>
		private int clanIDCache = -1;
		
		public void Initialize(CharacterModel cm) {
			if (clanMark != null) {
				uint clanID = cm.ClanModel.ID;
				if (clanIDCache != (int)clanID) {
					clanMark.SetClanMarkByClanID(clanID);
					clanIDCache = (int)clanID;
				}
			}
		}
	}
}
