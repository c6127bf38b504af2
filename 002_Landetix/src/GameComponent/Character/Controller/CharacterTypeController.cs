/*
 * Shows a character type as a colored badge with its name, styled from a table keyed by view type.
 * The constructor builds the table with a sprite, text color, outline color and optional gradient
 * for each type. Assigning ViewModel applies the matching entry at once. A null view model hides
 * the badge by scaling its sprite to zero, and the next non-null assignment scales it back.
 */
using System.Collections.Generic;
using Landetix.Model.Character.CharacterType;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
    public class CharacterTypeController : GameBehaviour
    {
        /// <summary>
        /// Styling for one view type; FontBottomColor is used only when FontColorGradient is true.
        /// </summary>
        private struct ComponentSet
        {
            public string SpriteName { get; set; }
            public bool FontColorGradient { get; set; }
            public Color FontColor { get; set; }
            public Color FontBottomColor { get; set; }
            public Color FontOutlineColor { get; set; }
        }


        private IDictionary<CharacterTypeViewType, ComponentSet> characterTypeComponentSetMap;

        [SerializeField]
        private UISprite characterTypeSprite;

        [SerializeField]
        private UILabel characterTypeNameLabel;

        public CharacterTypeController()
        {
            // Colors are given as 0-255 channel values divided by 255, so 180f / 255f is about
            // 0.706. Five view types are mapped, and UpdateView looks them up with the indexer, so
            // an unmapped type throws KeyNotFoundException.
            characterTypeComponentSetMap = new Dictionary<CharacterTypeViewType, ComponentSet>
            {
                { CharacterTypeViewType.Attack, new ComponentSet
                    {
                        SpriteName = "BadgeTypeRed",
                        FontColorGradient = false,
                        FontColor = new Color(255f / 255f, 180f / 255f, 180f / 255f),
                        FontOutlineColor = new Color(60f / 255f, 0f / 255f, 0f / 255f)
                    }
                },
                { CharacterTypeViewType.Defense, new ComponentSet
                    {
                        SpriteName = "BadgeTypeBlue",
                        FontColorGradient = false,
                        FontColor = new Color(214f / 255f, 226f / 255f, 255f / 255f),
                        FontOutlineColor = new Color(0f / 255f, 20f / 255f, 60f / 255f)
                    }
                },
                { CharacterTypeViewType.Wisdom, new ComponentSet
                    {
                        SpriteName = "BadgeTypeYellow",
                        FontColorGradient = false,
                        FontColor = new Color(255f / 255f, 245f / 255f, 180f / 255f),
                        FontOutlineColor = new Color(60f / 255f, 50f / 255f, 0f / 255f)
                    }
                },
                { CharacterTypeViewType.Life, new ComponentSet
                    {
                        SpriteName = "BadgeTypeGreen",
                        FontColorGradient = false,
                        FontColor = new Color(205f / 255f, 255f / 255f, 180f / 255f),
                        FontOutlineColor = new Color(5f / 255f, 60f / 255f, 0f / 255f)
                    }
                },
                { CharacterTypeViewType.Special, new ComponentSet
                    {
                        SpriteName = "BadgeTypeSpecial",
                        FontColorGradient = true,
                        FontColor = new Color(255f / 255f, 255f / 255f, 255f / 255f),
                        FontOutlineColor = new Color(0f / 255f,   0f / 255f,   0f / 255f),
                        FontBottomColor = new Color(197f / 255f, 177f / 255f,  98f / 255f)
                    }
                },
            };
        }

        private ICharacterTypeViewModel viewModel;
        public ICharacterTypeViewModel ViewModel
        {
            get { return viewModel; }
            set { SetViewModel( value ); }
        }

        private void SetViewModel( ICharacterTypeViewModel viewModel )
        {
            this.viewModel = viewModel;

            UpdateView();
        }

        private Vector3 wideScale = Vector3.one;

        /// <summary>
        /// Squeezes names of three or more characters to 80% width.
        /// </summary>
        private Vector3 narrowScale = new Vector3(0.8f, 1f, 1f);

        private void UpdateView()
        {
            if ( ViewModel != null )
            {
                NGUITools.SetActive( characterTypeSprite.gameObject, true );

                var componentSet = characterTypeComponentSetMap[ ViewModel.ViewType ];

                characterTypeSprite.spriteName = componentSet.SpriteName;
                characterTypeNameLabel.text = ViewModel.Name;
                characterTypeNameLabel.color = componentSet.FontColor;
                // effectColor holds the outline color.
                characterTypeNameLabel.effectColor = componentSet.FontOutlineColor;
                characterTypeNameLabel.applyGradient = componentSet.FontColorGradient;
                // Gradient ends are set only for gradient entries; the others keep the flat color
                // because applyGradient is false.
                if ( componentSet.FontColorGradient )
                {
                    characterTypeNameLabel.gradientTop = componentSet.FontColor;
                    characterTypeNameLabel.gradientBottom = componentSet.FontBottomColor;
                }

                // For example, a two-character name keeps full width and a four-character name
                // gets 0.8 horizontal scale.
                if ( ViewModel.Name.Length >= 3)
                {
                    characterTypeNameLabel.transform.localScale = narrowScale;
                }
                else
                {
                    characterTypeNameLabel.transform.localScale = wideScale;
                }
                // Undoes the zero scale that the null case sets.
                characterTypeSprite.transform.localScale = Vector3.one;
            }
            else
            {
                // The sprite object stays active but is scaled to zero, and the label text is not
                // cleared.
                characterTypeSprite.transform.localScale = Vector3.zero;
            }
        }
    }
}
