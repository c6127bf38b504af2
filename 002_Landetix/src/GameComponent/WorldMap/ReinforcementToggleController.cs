/*
 * Makes a set of buttons behave as a one-of-many toggle with on and off animations. Initialize
 * hooks a click handler onto each button. It then marks the button at the index of the given
 * ToggleMode as on and disables its collider so it cannot be pressed again. The overload taking
 * WarFieldEntranceResource maps Stamina to Open and WarFieldTicket to WarFieldTicket. On each
 * click the clicked button plays the on clip and loses its collider, while every other button
 * plays the off clip and becomes clickable.
 */
using System;
using UnityEngine;
using Landetix.Model.WarField;
using TeldaRel;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.WorldMap
{
    public class ReinforcementToggleController : GameBehaviour
    {
        public enum ToggleMode
        {
            /// <summary>
            /// Each mode's value is its index into buttons: Open is 0 and WarFieldTicket is 1.
            /// </summary>
            Open = 0,
            WarFieldTicket
        }

        [SerializeField] private UIButton[] buttons;

        private UIButton defaultOnButton;

        [SerializeField] private string toggleOnAnimationName;
        [SerializeField] private string toggleOffAnimationName;


        /* unity callback */
        private void Start()
        {

        }

        public void Initialize(ToggleMode toggleMode = ToggleMode.Open)
        {
            foreach (var button in buttons)
            {
                // Each handler captures its own button, so OnClickButton knows which one was
                // pressed.
                var clicked = button;
                button.onClick.Add(new EventDelegate(() => OnClickButton(clicked)));
            }

            defaultOnButton = buttons[ConvertToggleModeToIndex(toggleMode)];
            AnimationClip aniClip = defaultOnButton.gameObject.GetComponent<Animation>().GetClip(toggleOnAnimationName);
            // Play() without a name starts the component's default clip. The on clip's time is
            // moved to its full length first, so if that clip plays, it shows its final pose
            // without animating.
            defaultOnButton.gameObject.GetComponent<Animation>()[toggleOnAnimationName].time = aniClip.length;
            defaultOnButton.gameObject.GetComponent<Animation>().Play();

            // The active button cannot be clicked again until another button is chosen.
            defaultOnButton.GetComponent<Collider>().enabled = false;
        }

        public void Initialize(WarFieldEntranceResource warFieldEntranceResource)
        {
            switch (warFieldEntranceResource)
            {
                case WarFieldEntranceResource.Stamina:
                    Initialize(ToggleMode.Open);
                    break;
                case WarFieldEntranceResource.WarFieldTicket:
                    Initialize(ToggleMode.WarFieldTicket);
                    break;
                default:
                    // Any other entrance resource throws instead of choosing a default button.
                    throw new IndexOutOfRangeException("WarFieldEntranceResource:"+ warFieldEntranceResource + " is not defined");
            }
        }

        private uint ConvertToggleModeToIndex(ToggleMode toggleMode)
        {
            uint index = (uint)toggleMode;
            int buttonsLength = this.buttons.Length;
            // Example: WarFieldTicket gives index 1, and with only one button assigned, 1 is not
            // less than the length 1, so this throws.
            if (buttonsLength <= index)
            {
                throw new ArgumentOutOfRangeException("ToggleMode :" + toggleMode + " is out of length, please assign buttons");
            }
            return index;
        }

        private void Update() { }

        private void OnClickButton(UIButton clickedButton)
        {
            // The sound plays before the states update; the active button cannot raise it, since
            // its collider is off.
            DeALAudio.Instance.Play("CommonUISE", "Select_Normal", null);

            foreach (var button in this.buttons)
            {
                if (button == clickedButton)
                {
                    button.gameObject.GetComponent<Animation>().Play(toggleOnAnimationName);
                    button.GetComponent<Collider>().enabled = false;
                }
                else
                {
                    button.gameObject.GetComponent<Animation>().Play(toggleOffAnimationName);
                    button.GetComponent<Collider>().enabled = true;
                }
            }
        }
    }
}
