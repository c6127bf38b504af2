/*
 * Plays named clips on the Animation component: switching to detail or retsuden, a capture
 * presentation and a gacha presentation. Initialize fetches the component again so clips can be
 * played before Start has run.
 */
using UnityEngine;

namespace Landetix.GameComponent.CharacterDetail {
    public class CharacterFigureController : GameBehaviour {

        private Animation anim;

        // Use this for initialization
        void Start() {
            anim = GetComponent<Animation>();
        }

        // Update is called once per frame
        void Update() {
        }

        public void Initialize() {
            anim = GetComponent<Animation>();
        }

        public void OnSwitchToDetail() {
            anim.Play("CharacterToDetail");
        }

        public void OnSwitchToRetsuden() {
            anim.Play("CharacterToRetsuden");
        }

        public void ShowCapture() {
            anim.Play("CharacterShowCapture");
        }

        public void ShowGacha() {
            anim.Play("CharacterShowGacha");
        }
    }
}
