/*
 * Shows only the button that leads to the other view. After a switch to retsuden the detail button
 * is visible, and after a switch to detail the retsuden button is visible.
 */
using UnityEngine;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.CharacterDetail {
	public class CharacterDetailButtonsController : GameBehaviour {
        #region Variables
        [SerializeField]
        private GameObject retsuden;

        [SerializeField]
        private GameObject detail;
		#endregion

		#region Monobehavilous function
        void Start() { }

        void Update() { }
        #endregion

        #region Public function
        public void OnRetsuden() {
            retsuden.SetActive(false);
            detail.SetActive(true);
        }

        public void OnDetail() {
            retsuden.SetActive(true);
            detail.SetActive(false);
        }

        #endregion
    }
}
