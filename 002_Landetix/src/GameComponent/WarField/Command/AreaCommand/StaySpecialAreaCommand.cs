/*
 * Coroutine command that calls DecreaseIcon on the SpecialAreaController of its area's controller,
 * first adding and initializing that component if the area has none, then yields each frame until
 * DecreaseIcon's callback fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Command.AreaCommand
{
	/// <summary>
	/// 任意アクションが可能なエリアに関するコマンド
	/// </summary>
	public class StaySpecialAreaCommand : AreaCommandBase
	{
		public StaySpecialAreaCommand () {
		}

		public override IEnumerator Execute () {
			AreaController areaController = WarFieldController.GetAreaControllerByAreaID(Area.ID);
			SpecialAreaController specialAreaController = areaController.GetComponent<SpecialAreaController>();
			if (specialAreaController == null) {
				specialAreaController = areaController.gameObject.AddComponent<SpecialAreaController>();
				specialAreaController.Initialize(
					areaController,
					WarFieldController.UIRootController
				);
			}

			bool waiting = true;
			specialAreaController.DecreaseIcon(() => {
				waiting = false;
			});
			// Polls once per frame; if the callback never fires, the command never ends.
			while (waiting) {yield return null;}
		}
	}
}
