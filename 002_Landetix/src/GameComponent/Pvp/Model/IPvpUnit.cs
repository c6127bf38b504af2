/*
 * Describes a PvP unit: all its characters, split into a main one and subs, plus its name and ID.
 */
using Landetix.Model.Character.CharacterType;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpUnit
    {
        List<IPvpCharacter> Characters { get; }
        IPvpCharacter MainCharacter { get; }
        List<IPvpCharacter> SubCharacters { get; }
        string Name { get; }
        byte UnitID { get; }
        /// <summary>
        /// Settable, like the same property on IPvpCharacter. TotalMaxLife returns a single uint
        /// for the whole unit.
        /// </summary>
        CharacterTypeEffectApplicationModel CharacterTypeEffectApplicationModel { get; set; }
        uint TotalMaxLife();
        Dictionary<string, object> ToSaveData();
    }
}
