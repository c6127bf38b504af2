/*
 * A full-screen confirmation dialog that shows a character card with the character's name and
 * nickname, and reports the player's answer through three events. Open adds the card under
 * characterParent and runs its initializer to the end with no timeline or timers before opening.
 * Yes and No close the dialog before raising their event, while cancelling raises only Cancelled.
 */
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.CharacterTraitTransmission.Controller
{

    
    public class TransmissionConfirmationDialogController : FullScreenDialogBase
    {

        [SerializeField]
        private GameObject listCharacterPrefab;

        [SerializeField]
        private GameObject characterParent;

        [SerializeField]
        private UILabel characterNameLabel;

        [SerializeField]
        private UILabel characterNickNameLabel;

        /// <summary>
        /// Events start with empty handlers, so raising them without subscribers is harmless.
        /// </summary>
        public event System.Action YesSelected = () => {};

        public event System.Action NoSelected = () => {};

        public event System.Action Cancelled = () => {};

        public void Yes()
        {
            Close();
            YesSelected();
        }

        public void No()
        {
            Close();
            NoSelected();
        }

        protected override void OnCancel()
        {
            Cancelled();
        }

        /// <summary>
        /// Each call adds a new card under characterParent; the initializer is drained
        /// synchronously, with null timeline and timers.
        /// </summary>
        public void Open(IResourceCache resourceCache, UserCharacterModel userCharacter)
        {
            var go = NGUITools.AddChild(characterParent, listCharacterPrefab);

            ListUserCharacterController characterController = go.GetComponent<ListUserCharacterController>();
            var initializer = characterController.GetInitializer(resourceCache, userCharacter, null, null);
            while (initializer.MoveNext()) { }

            characterNameLabel.text = userCharacter.Name;
            characterNickNameLabel.text = userCharacter.Nickname;

            Open();
        }
    }
}
