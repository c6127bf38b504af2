/*
 * Component that holds the area it represents and a ratio set in the inspector.
 */
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.WarField.Model;
using UnityEngine;
using IArea = Landetix.GameComponent.NPCWarField.Model.IArea;

namespace Landetix.GameComponent.NPCWarField.Controller {
	public class AreaBodyController : GameBehaviour {
		public IArea Area { get; set; }
		[SerializeField]
		public float ActiveRatio;
	}
}
