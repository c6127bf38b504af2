using UnityEngine;
using Ikuzo2Core.Database.Json;
using Ikuzo2Core.EventDispatcher;
using Landetix.GameComponent.WarField.Constants;
using Landetix.GameComponent.WarField.Data;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Writable;
using Landetix.GameComponent.WarField.Model.Valuable;

namespace Landetix.GameComponent.WarField.Controller
{
    /// <summary>
    /// Holds the area model for an area's body together with its activity ratio.
    /// </summary>
    public class AreaBodyController : GameBehaviour
    {
        /// <summary>
        /// Set per instance in the inspector; no range is enforced here.
        /// </summary>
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
