/*
 * Cancel button: after the base click handling it asks the CityController to stop construction on
 * the facility panel, and invokes OnSubDialogClosed when that flow's dialog closes.
 */
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.City;

namespace Landetix.GameComponent.City
{
	public class FacilityPopupButtonCancel : FacilityPopupButtonBase
	{
		public override void FacilityOnClick ()
		{
			base.FacilityOnClick ();

			this.cityController.StopConstruction(this.facilityPanel, () =>
			{
				// ダイアログクローズコールバック
				this.OnSubDialogClosed();
				
			});
		}
	}
} // namespace
