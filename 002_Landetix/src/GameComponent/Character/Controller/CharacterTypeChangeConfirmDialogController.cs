/*
 * Full-screen confirmation that shows a character type before and after a change side by side. Its
 * explanation depends on whether the current type has matured. Open builds a display-only button
 * under each placeholder, sets the text and then opens the dialog. Yes, No and cancel all close
 * the dialog first and then raise YesSelected or NoSelected, and cancel is treated as No.
 */
using System;
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character.CharacterType;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
    public class CharacterTypeChangeConfirmDialogController : FullScreenDialogBase
    {
        [SerializeField] private GameObject specialCharacterTypePrefab;

        [SerializeField] protected GameObject beforePlacer;

        [SerializeField] protected GameObject afterPlacer;

        [SerializeField] private UILabel explanationLabel;

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event Action NoSelected = () =>
        {
        };

        public event Action YesSelected = () =>
        {
        };

        protected override void OnCancel()
        {
            base.OnCancel();
            OnNoSelected();
        }

        public void OnNoSelected()
        {
            Close();
            NoSelected();
        }

        public void OnYesSelected()
        {
            Close();
            YesSelected();
        }

        public void Open( ICharacterTypeViewModel before, ICharacterTypeViewModel after )
        {
            SetCharacterTypeButton( beforePlacer, before );
            SetCharacterTypeButton( afterPlacer, after );

            InitializeExplanationLabel( before );

            Open();
        }

        /// <summary>
        /// Special types use the serialized prefab. Ability and command types load a prefab from
        /// Resources by a path built from the category and view type names, and a failed load
        /// throws an exception naming the path.
        /// </summary>
        private void SetCharacterTypeButton( GameObject placeholder, ICharacterTypeViewModel viewModel )
        {
            GameObject result = null;

            // 特殊系の場合
            if ( viewModel.Category == CharacterTypeMasterEntry.CharacterTypeCategory.Special )
            {
                result = specialCharacterTypePrefab;
            }
            // 能力系・統率系の場合
            else if ( viewModel.Category == CharacterTypeMasterEntry.CharacterTypeCategory.Ability ||
                      viewModel.Category == CharacterTypeMasterEntry.CharacterTypeCategory.Command )
            {
                string path = Landetix.Library.Resource.Path.Character.CharacterType.CharacterTypeButtonPath(
                    viewModel.Category.ToString(),
                    viewModel.ViewType.ToString() );
                result = Resources.Load<GameObject>( path );

                if ( result == ( UnityEngine.Object )null )
                {
                    throw new Exception( string.Format( "Could not load prefab: {0}", path ) );
                }
            }

            // The new instance's controller receives the view model and has its button disabled,
            // so the button is only shown and cannot be tapped.
            GameObject characterTypeButton = NGUITools.AddChild( placeholder, result );
            CharacterTypeButtonController controller = characterTypeButton.GetComponentInChildren<CharacterTypeButtonController>();
            controller.ViewModel = viewModel;
            controller.IsButtonEnabled = false;
        }

        private void InitializeExplanationLabel( ICharacterTypeViewModel viewModel )
        {
            // Only the before type's maturity decides the text; Maturing and every other
            // non-Matured status share the not-matured text.
            if ( viewModel.MatureStatus == CharacterTypeMatureStatus.Matured )
            {
                explanationLabel.text = Text.Get( "character_type.change_confirm_dialog.explanation.matured" );
            }
            else
            {
                explanationLabel.text = Text.Get( "character_type.change_confirm_dialog.explanation.not_matured" );
            }

        }
    }
}
