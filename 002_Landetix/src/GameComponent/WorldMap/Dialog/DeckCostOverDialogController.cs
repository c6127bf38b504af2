/*
 * Dialog shown when a deck is over its cost, offering two exits: Initialize stores a deck-organize
 * action and a city action and toggles the background object, and each button handler later runs
 * its stored action. Initialize must run before a click does anything, and a handler whose action
 * is null does nothing.
 */
using TeldaRel;
using Landetix.GameComponent.Common.UI;
using System;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap.Dialog
{
    // デッキのコストオーバー時のダイアログ
    public class DeckCostOverDialogController : GameDialogBase
    {
        [SerializeField]
        GameObject background;

        Action gotoDeckOrganizeAction;
        Action gotoCityAction;

        /// <summary>
        /// Initialize the specified gotoDeckOrganizeAction.
        /// And associate button's act.
        /// </summary>
        /// <param name="gotoDeckOrganizeAction">Goto deck organize action.</param>
        /// <param name="gotoCityAction">Goto city action.</param>
        public void Initialize(Action gotoDeckOrganizeAction, Action gotoCityAction, bool showBackground = true)
        {
            this.gotoDeckOrganizeAction = gotoDeckOrganizeAction;
            this.gotoCityAction = gotoCityAction;
            // showBackground defaults to true, so callers that omit it get the background shown.
            NGUITools.SetActive(this.background, showBackground);
        }

        public void OnClickToDeckOrganizeButton()
        {
            if(this.gotoDeckOrganizeAction != null)
            {
                this.gotoDeckOrganizeAction();
            }
        }

        public void OnClickToCityButton()
        {
            if(this.gotoCityAction != null)
            {
                this.gotoCityAction();
            }
        }
    }
}
