/*
 * Shows a character's clan name and mark, and picks the base sprite for the given side.
 */
using UnityEngine;

using Landetix.Library;
using Landetix.Model.Clan;

using ClanMark = Landetix.GameComponent.Common.UI.ClanMark;

namespace Landetix.GameComponent.NPCWarField.Controller.UnitDetail
{
	/// <summary>
	/// 陣営を制御するクラス
	/// </summary>
	public class ClanController : GameBehaviour
	{
		[SerializeField]
		UILabel clanNameLabel = null;

		[SerializeField]
		ClanMark clanMark = null;

		[SerializeField]
		UISprite baseSprite = null;

		/// <summary>
		/// キャラクタ情報から表示を変更する
		/// </summary>
		/// <param name="clan">陣営モデル</param>
		public void Setup(ClanModel clan, uint side)
		{
			if (clanNameLabel != null)
			{
				clanNameLabel.text = clan.Name;
			}
			clanMark.SetClanMarkByClanID(clan.ID);

			if (baseSprite != null)
			{
				// Any side other than 2 maps to 1, so side 0 or 3 gives UnitDetailClanBase1. The
				// name label and base sprite are optional.
				side = (uint)((side == 2) ? 2 : 1);
				baseSprite.spriteName = string.Format("UnitDetailClanBase{0}", side);
			}
		}
	}
}
