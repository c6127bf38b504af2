/*
 * Declares the launch-screen entry coroutine. It takes the player's rating and flags for first
 * visit, updated or expired opponents, grade change, and return from battle.
 */
using Landetix.GameComponent.WarField.Model;
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpEnterLaunchHandler
    {
        IEnumerator Execute(IPvpUserRating userRating, bool isInitialVisit, bool isOpponentsUpdated, bool isRatingGradehanged, bool isOpponentsExpired, bool isAfterBattle);
    }
}
