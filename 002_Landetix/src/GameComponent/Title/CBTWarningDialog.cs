/*
 * Opens the official site. In title-only mode it uses the localized "url.official_site" text;
 * otherwise it uses the OfficialSite field of the first URLMaster entry.
 */
using UnityEngine;
using Landetix;
using Landetix.Dao.MasterData;
using Landetix.GameComponent;
using Landetix.GameComponent.Common.UI;
using Landetix.SceneRoot;
using Landetix.Library;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.Title {
public class CBTWarningDialog : GameDialogBase {
	public void GoToOfficialSite() {
		GameObject titleRootObj = GameObject.Find( "TitleRoot" );
		if( titleRootObj != null ) {
			TitleRoot titleRt = titleRootObj.GetComponent<TitleRoot>();
			if( titleRt.IsTitleOnlyMode ) {
				string gotoHomepageUrl = TeldaRel.Localize.Text.Get("url.official_site");
				Application.OpenURL( gotoHomepageUrl );
				return;
			}
		}	
		
		var urlMaster = TeldaRel.Transaction.Dao.GetInstance<URLMaster>();
		// The predicate accepts every entry, so this takes the first one in the master.
		var urlSet = urlMaster.GetFirstMatchedEntry<URLMasterEntry>( delegate( URLMasterEntry orgEntry ) {
			return true;
		} );
		Application.OpenURL( urlSet.OfficialSite );	
	}
}
}
