/*
 * Shows a full-screen confirmation listing characters that are not on the same lineage, and
 * reports the player's answer through three events. Open builds one list entry per character,
 * initializes each at once, lays out the grids and only then opens the base dialog. Yes and No
 * close the dialog before raising their events, while a cancel from the base dialog raises
 * Cancelled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.CharacterEnhancement.Controller
{
    public class LineageConfirmationDialogController : FullScreenDialogBase
    {
        /// <summary>
        /// Each event starts with an empty handler, so raising it never needs a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event Action YesSelected = () => { };
        public event Action NoSelected = () => { };
        public event Action Cancelled = () => { };

        [SerializeField]
        UILabel messageLabel;
        [SerializeField]
        GameObject listCharacterPrefab;
        [SerializeField]
        UIGrid notOnSameLineageCharactersGrid;
        [SerializeField]
        UIWidget notOnSameLineageCharactersWidget;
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

        public void Open(
            IResourceCache resourceCache,
            IList<UserCharacterModel> notSameLineageCharacters)
        {
            NGUITools.SetActive(notOnSameLineageCharactersWidget.gameObject, true);
            foreach (var notSameLineageCharacter in notSameLineageCharacters)
            {
                var notSameLineageCharacterGameObject = NGUITools.AddChild(notOnSameLineageCharactersGrid.gameObject, listCharacterPrefab);
                var notSameLineageCharacterController =
                        notSameLineageCharacterGameObject.GetComponent<ListUserCharacterController>();
                var r = notSameLineageCharacterController.GetInitializer(resourceCache, notSameLineageCharacter, null, null);
                // The initializer is run to its end right here instead of as a coroutine, so every
                // entry is fully set up before the grid lays it out.
                while (r.MoveNext()) { }
            }
            // Layout runs after all entries are added, so the spacing counts every new child.
            notOnSameLineageCharactersGrid.Reposition();
            charactersGrid.Reposition();
            Open();
        }

        protected override void OnCancel()
        {
            Cancelled();
        }
    }
}
