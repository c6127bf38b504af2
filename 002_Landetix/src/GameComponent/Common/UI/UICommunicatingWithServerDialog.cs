/*
 * A close dialog that adds nothing of its own to UICloseDialog.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	public class UICommunicatingWithServerDialog : UICloseDialog
	{
	}

}
