/*
 * Drives one character type button by binding a view model to a UIButton. For the special category
 * it shows the name on a two- or three-character label, and for every type it enables the button
 * from the view model. It also shows at most one maturity badge and plays a looping blink while
 * focused. Assigning ViewModel runs every update in turn. The focus flag lives on the view model,
 * so IsFocused reads and writes through it.
 */
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.Model.Character.CharacterType;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
    public class CharacterTypeButtonController : GameBehaviour
    {
        [SerializeField] private UILabel Length2Label;
        [SerializeField] private UILabel Length3Label;
        [SerializeField] private UIButton button;
        [SerializeField] private UISprite maturedSprite;
        [SerializeField] private UISprite maturingSprite;
        [SerializeField] private UISprite focusSprite;
        [SerializeField] private UnityEngine.Animation focusSpriteAnimation;

        private ICharacterTypeViewModel viewModel;
        public ICharacterTypeViewModel ViewModel
        {
            get { return viewModel; }
            set { SetViewModel(value); }
        }

        /// <summary>
        /// Disabling turns off both the button component and its collider, so taps stop reaching it
        /// as well; the getter reads only the component.
        /// </summary>
        public bool IsButtonEnabled
        {
            get { return button.enabled; }
            set
            {
                button.enabled = value;
                button.GetComponent<Collider>().enabled = value;
            }
        }

        public bool IsFocused
        {
            get { return viewModel.IsFocused; }
            set
            {
                viewModel.IsFocused = value;
                UpdateFocusSprite();
            }
        }

        private void SetViewModel( ICharacterTypeViewModel viewModel )
        {
            this.viewModel = viewModel;

            // The lambda reads the field at tap time, so it calls OnTap on whichever view model is
            // current then.
            EventDelegate.Add( button.onClick, () => { this.viewModel.OnTap(); } );

            // Only special types get the text name; other categories leave both labels as they
            // are.
            if ( this.viewModel.Category == CharacterTypeMasterEntry.CharacterTypeCategory.Special )
                UpdateNameLabel();

            UpdateButton();
            UpdateBadges();
            UpdateFocusSprite();
        }

        private void UpdateNameLabel()
        {
            // Both labels are cleared first, so only the one matching the name's length ends up
            // visible.
            Length2Label.enabled = false;
            Length2Label.text = string.Empty;
            Length3Label.enabled = false;
            Length3Label.text = string.Empty;

            if ( viewModel == null )
            {
                return;
            }

            // Names of one or two characters use the two-character label and names of exactly
            // three use the other. Longer names show nothing and only log a warning.
            if ( viewModel.Name.Length <= 2 )
            {
                Length2Label.enabled = true;
                Length2Label.text = viewModel.Name;
            }
            else if ( viewModel.Name.Length == 3 )
            {
                Length3Label.enabled = true;
                Length3Label.text = viewModel.Name;
            }
            else
            {
                Debug.LogWarning( "CharacterType name is longer than 3" );
            }
        }

        private void UpdateButton()
        {
            button.isEnabled = viewModel.IsEnabled;
        }

        private void UpdateFocusSprite()
        {
            NGUITools.SetActive( focusSprite.gameObject, IsFocused );

            if ( IsFocused )
            {
                // The clip is set to loop, so the blink repeats until focus is removed.
                this.focusSpriteAnimation[ "CharacterTypeButtonBlink" ].wrapMode = WrapMode.Loop;
                this.focusSpriteAnimation.Play( "CharacterTypeButtonBlink" );
            }
            else
            {
                this.focusSpriteAnimation.Stop( "CharacterTypeButtonBlink" );
            }
        }

        private void UpdateBadges()
        {
            // Both badges are hidden first, so a status other than Matured or Maturing shows
            // neither.
            NGUITools.SetActive( maturedSprite.gameObject, false );
            NGUITools.SetActive( maturingSprite.gameObject, false );

            switch ( viewModel.MatureStatus )
            {
                case CharacterTypeMatureStatus.Matured:
                    NGUITools.SetActive( maturedSprite.gameObject, true );
                    break;
                case CharacterTypeMatureStatus.Maturing:
                    NGUITools.SetActive( maturingSprite.gameObject, true );
                    break;
                default:
                    break;
            }
        }
    }
}
