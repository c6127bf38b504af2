/*
 * Open fills two lists, one for rarity warnings and one for enhanced warnings, adding one list
 * item per character under each grid. A list's widget is hidden when that list is empty. Open then
 * repositions the grids and shows the dialog. Yes, No and the back key each close the dialog first
 * and then raise their own event, so every handler runs with the dialog already closed.
 */
using System;
using System.Collections.Generic;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.CharacterEnhancement.Controller
{
    /// <summary>
    /// Asks before enhancing with important materials: the high-rarity ones and the already
    /// enhanced ones are listed apart, each list only when it has someone.
    /// </summary>
    public class ImportantCharacterConfirmationDialogController : FullScreenDialogBase
    {
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event Action YesSelected = () => { };
        public event Action NoSelected = () => { };
        public event Action Cancelled = () => { };

        [SerializeField]
        GameObject listCharacterPrefab;
        [SerializeField]
        UIWidget rarityWarningCharactersWidget;
        [SerializeField]
        UIGrid rarityWarningCharactersGrid;
        [SerializeField]
        UIWidget enhancedWarningCharactersWidget;
        [SerializeField]
        UIGrid enhancedWarningCharactersGrid;
        [SerializeField]
        UIGrid charactersGrid;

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

        public void Open(IResourceCache resourceCache, IList<UserCharacterModel> rarityWarningCharacters, IList<UserCharacterModel> enhancedWarningCharacters)
        {
            ShowCharacters(resourceCache, rarityWarningCharacters, rarityWarningCharactersWidget, rarityWarningCharactersGrid);
            ShowCharacters(resourceCache, enhancedWarningCharacters, enhancedWarningCharactersWidget, enhancedWarningCharactersGrid);
            // The outer grid is repositioned after both lists are filled, so it lays out around
            // whichever widgets stayed active.
            charactersGrid.Reposition();
            Open();
        }

        /// <summary>
        /// The back key closes the dialog and raises Cancelled, not NoSelected.
        /// </summary>
        protected override void OnCancel()
        {
            Close();
            Cancelled();
        }

        private void ShowCharacters(IResourceCache resourceCache, IList<UserCharacterModel> characters, UIWidget widget, UIGrid grid)
        {
            // Items are only ever added to the grid, so opening the dialog again keeps the items
            // from an earlier Open.
            NGUITools.SetActive(widget.gameObject, characters.Count > 0);
            foreach (var character in characters)
            {
                var controller = NGUITools.AddChild(grid.gameObject, listCharacterPrefab).GetComponent<ListUserCharacterController>();
                var initializer = controller.GetInitializer(resourceCache, character, null, null);
                // Each initializer is run to its end at once, so every item is ready before the
                // grid is repositioned.
                while (initializer.MoveNext()) { }
            }
            grid.Reposition();
        }
    }
}
