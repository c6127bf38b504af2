/*
 * Character type dialog opened with a preselected type. It initializes the shared base with the
 * original type and the choices, moves the dialog to the placeholder's position, selects the given
 * type and shows the buttons before opening.
 */
using System.Collections.Generic;
using Landetix.Model.Character.CharacterType;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
    public class CharacterTypeConfirmDialogController : AbstractCharacterTypeDialogController
    {
        [SerializeField] private GameObject buttonsGameObject;
        [SerializeField] private GameObject dialogGameObject;
        [SerializeField] private GameObject placeHolder;

        public void Open( ICharacterTypeViewModel originalType,
                          IList<ICharacterTypeViewModel> viewModels,
                          ICharacterTypeViewModel selected )
        {
            base.Initialize( originalType, viewModels );

            dialogGameObject.transform.localPosition = placeHolder.transform.localPosition;
            SelectedViewModel = selected;
            NGUITools.SetActive( buttonsGameObject, true );

            Open();
        }
    }
}
