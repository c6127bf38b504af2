/*
 * Exposes one inspector-editable ratio on a GameBehaviour, with no logic.
 */
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller {
	public class RouteBodyController : GameBehaviour {
		//バトル半ばで、アクティブになる兵科が変更する場合に使用
		[SerializeField]
		public float ActiveRatio;
	}
}
