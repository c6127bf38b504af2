/*
 * Opens an OK alert with a localized title and message under the first UIRoot among this object's
 * children, greys the background and hands the callback to the dialog. Execute ends at once
 * without waiting for the dialog to close.
 */
using System.Collections;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Pvp.Model;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpNoCharacterDeckUnitErrorHandler : GameBehaviour, IPvpNoCharacterDeckUnitErrorHandler
    {
        public IEnumerator Execute(System.Action callback)
        {
            AlertDialog dialog = AlertDialog.OpenOk(
                GetComponentInChildren<UIRoot>().transform,
                TeldaRel.Localize.Text.Get("pvp.error.no_character_deck_unit.title"),
                TeldaRel.Localize.Text.Get("pvp.error.no_character_deck_unit.message"),
                callback);
            dialog.GrayMask = true;
            yield break;
        }
    }
}
