/*
 * Holds a serialized ActiveRatio value on a route body object.
 */
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller {
    public class RouteBodyController : GameBehaviour {
        [SerializeField]
        public float ActiveRatio;
    }
}
