/*
 * Yes/no dialog asking whether to leave the war field; each button runs the action the caller
 * assigned, and the back key acts as No.
 */
using System;

namespace Landetix.GameComponent.Title.ExitWarField
{
	public class ExitWarFieldConfirmationDialogController : ExitWarFieldDialogBase
	{
		public System.Action OnClickYes;
		
		public System.Action OnClickNo;
		
		public void OnClickYesButton()
		{
			this.OnClickYes();
		}
		
		public void OnClickNoButton()
		{
			this.OnClickNo();
		}
		
		public override void Back()
		{
			this.OnClickNo();
		}
	}
}
