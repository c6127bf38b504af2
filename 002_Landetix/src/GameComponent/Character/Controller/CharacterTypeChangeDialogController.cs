/*
 * Character type picker dialog that tracks the type the character has now. It enables its change
 * button only when a different type is selected. Tapping change closes the dialog and raises
 * ChangeButtonTapped with the selection.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.Character.CharacterType;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
    public class CharacterTypeChangeDialogController : AbstractCharacterTypeDialogController
    {
        [SerializeField] private GameObject buttonsGameObject;
        [SerializeField] private GameObject dialogGameObject;
        [SerializeField] private GameObject placeHolder;
        [SerializeField] private UILabel changeLabel;
        [SerializeField] private UIButton changeButton;

        public event Action<ICharacterTypeViewModel> ChangeButtonTapped = (a) =>
        {
        };

        private ICharacterTypeViewModel currentType;

        public void Open( ICharacterTypeViewModel originalType,
                          IList<ICharacterTypeViewModel> viewModels,
                          ICharacterTypeViewModel currentType )
        {
            base.Initialize( originalType, viewModels);

            // The dialog is moved to the placeholder's local position before opening.
            dialogGameObject.transform.localPosition = placeHolder.transform.localPosition;
            SelectedViewModel = currentType;
            this.currentType = currentType;
            NGUITools.SetActive( buttonsGameObject, true );
            NGUITools.SetActive( changeLabel.gameObject, true );

            Open();
        }

        public void OnChangeButtonTapped()
        {
            Close();
            ChangeButtonTapped( SelectedViewModel );
        }

        protected override void CharacterTypeChanged( ICharacterTypeViewModel viewModel )
        {
            // Enabled only when both types exist and their IDs differ, so reselecting the current
            // type keeps the button disabled.
            changeButton.isEnabled = viewModel != null && currentType != null && !( currentType.ID == viewModel.ID );
        }
    }
}
