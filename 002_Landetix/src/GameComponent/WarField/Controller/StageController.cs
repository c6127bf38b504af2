using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller {
    /// <summary>
    /// Has no behaviour; kept as a component.
    /// </summary>
    public class StageController : MonoBehaviour {

        // Use this for initialization
        void Start() {
            
        }
        
        // Update is called once per frame
        void Update() {
            
        }
    }
}
