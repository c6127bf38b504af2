using UnityEngine;

using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Gacha;


namespace Landetix.GameComponent.Gacha
{
	/// <summary>
	/// List cell for the box-draw acquisition screen; reuses the base cell's thumbnail, name and
	/// star layout and adds a featured backdrop and an obtained marker.
	/// </summary>
	public class GachaTopAcquisitionStateItem : GachaTopAppearanceCharacterItem
	{
		[SerializeField]
		private GameObject featuredBackgroudObj;

		[SerializeField]
		private GameObject obtainedObj;

		/// <summary>
		/// Initialize the specified characterID and isObtained.
		/// </summary>
		/// <param name="characterID">Character I.</param>
		/// <param name="isObtained">If set to <c>true</c> is obtained.</param>
		public void Initialize( uint characterID, bool isObtained )
		{
			SetContents( characterID, isObtained );
		}

		/// <summary>
		/// Sets the contents.
		/// </summary>
		/// <param name="characterID">Character I.</param>
		/// <param name="isObtained">If set to <c>true</c> is obtained.</param>
		private void SetContents( uint characterID, bool isObtained )
		{
			// Rate 0 makes the base cell hide its rate label, since this screen shows no odds;
			// this call also sets characterModel, which the rarity check below reads.
			SetContents( new GachaTopAppearanceCharacterScroller.ItemData( characterID, 0 ) );

			// 星5キャラであれば
			featuredBackgroudObj.SetActive( (characterModel.Rarity >= 5) );
			
			// 獲得済みであれば
			obtainedObj.SetActive( isObtained );
		}
	}
}
