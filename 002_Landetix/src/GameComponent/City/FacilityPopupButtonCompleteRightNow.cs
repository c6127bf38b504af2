/*
 * Complete-now button: after the base click handling it asks the CityController to complete the
 * facility panel's construction, and invokes OnSubDialogClosed once that flow's dialog closes.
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
	public class FacilityPopupButtonCompleteRightNow : FacilityPopupButtonBase
	{
		public override void FacilityOnClick ()
		{
			base.FacilityOnClick ();

			this.cityController.CompleteConstruction(this.facilityPanel, () =>
			{
				// ダイアログクローズコールバック
				this.OnSubDialogClosed();

			});
		}
	}
} // namespace
