/*
 * Fills in the clan name, the mark by clan ID and a side-specific base sprite. The name label and
 * base sprite are optional, while the clan and mark must be non-null.
 */
using UnityEngine;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Clan;

namespace Landetix.GameComponent.WarField.Controller.UnitDetail {
	public class ClanController : GameBehaviour {
		[SerializeField]
		private UILabel		clanNameLabel;
		
		[SerializeField]
		private ClanMark	clanMark;

		[SerializeField]
		private UISprite	baseSprite;

		public void Setup (ClanModel clan,uint side) {
			if (clanNameLabel != null) {
				clanNameLabel.text = clan.Name;
			}
			
			clanMark.SetClanMarkByClanID(clan.ID);
			if (baseSprite != null) {
				//Player1とPlayer2以外の設定がきたら1に
				side = (uint)((side == 2) ? 2 : 1);
				
				baseSprite.spriteName = string.Format("UnitDetailClanBase{0}", side);
			}
		}
	}
}
