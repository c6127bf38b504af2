/*
 * Holds an opponent's rating value and its grade text, with ToSaveData to store them.
 */
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpOpponentUserRating
    {
        int Value { get; }
        string ValueGrade { get; }
        Dictionary<string, object> ToSaveData();
    }
}
