/*
 * Last dialog of the war-field exit; OK runs the caller's OnClickOk, and the back key opens the
 * quit-application dialog instead.
 */
using System;

namespace Landetix.GameComponent.Title.ExitWarField
{
	public class ExitWarFieldCompletedDialogController : ExitWarFieldDialogBase
	{
		public System.Action OnClickOk;
		
		public void OnClickOkButton()
		{
			this.OnClickOk();
		}
		
		public override void Back()
		{
			Landetix.GameComponent.Common.UI.AlertDialog.OpenQuitApplicationDialog();
		}
	}
}
