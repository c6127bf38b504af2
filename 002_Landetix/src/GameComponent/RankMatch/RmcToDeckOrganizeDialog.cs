/*
 * Dialog that runs OnOrganizeButtonClickCB when its organize button is clicked, if a callback is
 * set.
 */
using System;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcToDeckOrganizeDialog : UICloseDialog
	{
		public Action OnOrganizeButtonClickCB;
		
		public void OnOrganizeButtonClick()
		{
			if (OnOrganizeButtonClickCB != null) {
				OnOrganizeButtonClickCB();
			}
		}
	}
}
