/*
 * Action for the /close route: it dismisses the owning Boumaru's dialog and ignores any parameters
 * sent with the call.
 */
#region Namespace
using System.Collections.Generic;

using TeldaRel;
using TeldaRel.Transaction;

using Sakasho;
using Sakasho.JSON;

using UnityEngine;
#endregion

namespace Landetix.Library.Boumaru {
	public class BoumaruActionClose : IBoumaruAction {
		private Boumaru boumaru;
		public BoumaruActionClose(Boumaru boumaru) {
			this.boumaru = boumaru;
		}

		public void Execute(Dictionary<string, string> parameters) {
			this.boumaru.Dialog.Dismiss();
		}
	}
}
