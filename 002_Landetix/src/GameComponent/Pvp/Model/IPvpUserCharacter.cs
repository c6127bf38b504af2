/*
 * Gives access to a UserCharacterModel.
 */
using Landetix.Model.Character;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpUserCharacter
    {
        UserCharacterModel UserCharacterModel { get; }
    }
}
