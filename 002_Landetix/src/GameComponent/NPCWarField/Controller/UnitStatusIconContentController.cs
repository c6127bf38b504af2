/*
 * Holds two serialized ratios, one for label text colour inversion and one for dimming; Initialize
 * resets both to zero.
 */
using UnityEngine;
using Landetix.GameComponent.NPCWarField.Model;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    public class UnitStatusIconContentController : GameBehaviour
    {
        [SerializeField]
        public float LabelTextColorInverseRatio;
        [SerializeField]
        public float DimRatio;

        // Use this for initialization
        void Start ()
        {
        }
        
        // Update is called once per frame
        void Update ()
        {
        }

        public void Initialize()
        {
            this.LabelTextColorInverseRatio = 0;
            this.DimRatio = 0;
        }
    }
}
