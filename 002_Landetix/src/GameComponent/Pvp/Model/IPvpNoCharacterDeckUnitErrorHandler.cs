/*
 * Declares a coroutine for a deck unit with no characters, taking an Action callback.
 */
using System;
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpNoCharacterDeckUnitErrorHandler
    {
        IEnumerator Execute(Action callback);
    }
}
