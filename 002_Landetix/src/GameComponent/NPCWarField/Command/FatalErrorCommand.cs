/*
 * Aborts the war field controller and ends at once, without waiting for any frame.
 */
using System.Collections;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Model;
using TeldaRel;
using TeldaRel.Localize;
using Dn = Landetix.GameComponent.Common.UI.AlertDialog;
using Landetix.SceneRoot;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Command
{
	public class FatalErrorCommand : CommandBase
	{
		public FatalErrorCommand()
		{
		}

		public override IEnumerator Execute()
		{
			this.WarFieldController.Abort();
			yield break;
		}
	}
}
