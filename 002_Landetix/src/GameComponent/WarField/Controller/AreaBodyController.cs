/*
 * Unity component holding a serialized ActiveRatio value and a settable IArea model reference,
 * with no behaviour of its own.
 */
using UnityEngine;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Controller
{
    public class AreaBodyController : GameBehaviour
    {
        [SerializeField]
        public float ActiveRatio;

        public AreaBodyController() :
            base()
        {
        }

        public IArea Area
        {
            get;
            set;
        }
    }
}
