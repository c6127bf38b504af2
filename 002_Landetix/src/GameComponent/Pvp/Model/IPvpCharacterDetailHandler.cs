/*
 * Declares a coroutine step that handles character detail for a given special-feature user
 * character.
 */
using Landetix.Model.Character;
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpCharacterDetailHandler
    {
        IEnumerator Execute(ISpecialFeatureUserCharacter userCharacter);
    }
}
