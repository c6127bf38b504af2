using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.WarField.Model;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller {
	/// <summary>
	/// Links an area model to its scene body. ActiveRatio is set in the Inspector.
	/// </summary>
	public class AreaBodyController : GameBehaviour {
		public IArea Area { get; set; }
		[SerializeField]
		public float ActiveRatio;
	}
}
