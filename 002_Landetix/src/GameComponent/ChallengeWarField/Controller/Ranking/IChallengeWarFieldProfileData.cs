using System.Collections.Generic;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
    /// <summary>
    /// The player shown in a ranking row, with the character of the player's profile.
    /// </summary>
    public interface IChallengeWarFieldProfileData
    {
        uint UserID { get; }

        string Name { get; }

        int Rank { get; }

        uint Grade { get; }

        uint CharacterID { get; }

        uint CharacterExp { get; }

        uint CharacterLuck { get; }

        uint CharacterLimitBreakLevel { get; }

        uint CharacterCurrentCharacterTypeID { get; }

        IList<uint> CharacterMaturedCharacterTypeIDs { get; }

        long LastPlayData { get; }
    }
}
