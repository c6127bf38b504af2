/*
 * Switches between two evolution-line objects so exactly one is visible, depending on the count
 * passed in.
 */
using UnityEngine;

namespace Landetix.GameComponent.CharacterDetail {
    public class EvolutionLineController : GameBehaviour {
        [SerializeField]
        GameObject line1Object;
        [SerializeField]
        GameObject line2Object;
        /// <summary>
        /// Starts at 1, but the objects stay in their scene state until SetCount is first called.
        /// </summary>
        int count = 1;
        public void SetCount(int count){
            this.count = count;
            if (this.count == 1) {
                line1Object.SetActive (true);
                line2Object.SetActive (false);
            } else {
                line1Object.SetActive (false);
                line2Object.SetActive (true);
            }
        }
    }
}
