/*
 * Plays the after-battle sequence on the PvP screen and then queues its follow-up effects.
 * Initialize caches the child controllers once. Execute runs as a coroutine: it blocks touch input
 * and lays out the player's unit icon and the last opponent. It then waits on flags that the
 * callbacks clear until the win or lose animations finish, and afterwards updates points, battle
 * counts and a possible rating-grade cut-in. Execute uses every field that Initialize sets, so
 * Initialize must run first.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Pvp.UI;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;
using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpLeaveResultHandler : GameBehaviour, IPvpLeaveResultHandler
    {
        /// <summary>
        /// Guard and Unguard must receive the same key, which is built from the class name as
        /// "PvpLeaveResultHandler.Execute".
        /// </summary>
        private readonly string touchGuardKey = typeof(PvpLeaveResultHandler).Name + ".Execute";

        private PvpOpponentSelectionHeaderController opponentSelectionHeaderController;
        private PvpBattleCountController battleCountController;
        private PvpConsecutiveWinCountController consecutiveWinCountController;
        private PvpOpponentLayoutPatternCollectionController opponentLayoutPatternCollectionController;
        private PvpUserUnitIconController userUnitIconController;
        private PvpResultOpponentLayoutController resultOpponentLayoutController;
        private PvpFlagFieldWidgetController flagFieldWidgetController;
        private PvpUserRatingGradeChangeCutInController userRatingGradeChangeCutInController;
        private PvpUserPointController userPointController;
        private PvpUserUnitAdvanceUI userUnitAdvanceUI;
        private PvpEventTopTransition eventTopTransition;
        private PvpFlagFieldRootController flagFieldRootController;

        /// <summary>
        /// Unity's GetComponentInChildren searches only this object and its active descendants, so
        /// a controller on an inactive child stays null and Execute fails when it reaches that
        /// controller.
        /// </summary>
        public void Initialize(IResourceCache resourceCache)
        {
            opponentSelectionHeaderController = GetComponentInChildren<PvpOpponentSelectionHeaderController>();
            battleCountController = GetComponentInChildren<PvpBattleCountController>();
            consecutiveWinCountController = GetComponentInChildren<PvpConsecutiveWinCountController>();
            opponentLayoutPatternCollectionController = GetComponentInChildren(typeof(PvpOpponentLayoutPatternCollectionController)) as PvpOpponentLayoutPatternCollectionController;
            userUnitIconController = GetComponentInChildren(typeof(PvpUserUnitIconController)) as PvpUserUnitIconController;
            resultOpponentLayoutController = GetComponentInChildren(typeof(PvpResultOpponentLayoutController)) as PvpResultOpponentLayoutController;
            flagFieldWidgetController = GetComponentInChildren(typeof(PvpFlagFieldWidgetController)) as PvpFlagFieldWidgetController;
            userRatingGradeChangeCutInController = GetComponentInChildren<PvpUserRatingGradeChangeCutInController>();
            userPointController = GetComponentInChildren<PvpUserPointController>();
            userUnitAdvanceUI = GetComponentInChildren(typeof(PvpUserUnitAdvanceUI)) as PvpUserUnitAdvanceUI;
            eventTopTransition = GetComponentInChildren<PvpEventTopTransition>();
            flagFieldRootController = GetComponentInChildren<PvpFlagFieldRootController>();
        }

        public IEnumerator Execute(bool didUserWin, IPvpUser user, IPvpUserRating userRating, IPvpUserStatus userStatus, IPvpOpponent lastOpponent, bool replayBattle)
        {
            // A replayed battle leaves the screen as it is and returns before the touch guard is
            // taken, so there is nothing to release.
            if (replayBattle)
            {
                yield break;
            }
            TouchGuardManager.Guard(touchGuardKey);
            // user must be a Unity Component, because its unit is looked up among its children;
            // any other user gives a null reference here.
            IPvpUnit userUnit = (user as Component).GetComponentInChildren(typeof(IPvpUnit)) as IPvpUnit;
            // The header and flag widget are switched on with Visible set to false, so they are
            // active but not shown while the result plays.
            opponentLayoutPatternCollectionController.Active = true;
            userUnitIconController.Setup(userUnit);
            resultOpponentLayoutController.Setup(lastOpponent);
            userUnitIconController.Activate();
            resultOpponentLayoutController.Activate();
            opponentSelectionHeaderController.Active = true;
            opponentSelectionHeaderController.Visible = false;
            flagFieldWidgetController.Active = true;
            flagFieldWidgetController.Visible = false;
            eventTopTransition.InactivateRoutePatterns();
            eventTopTransition.IsAfterBattle = true;
            // On a win, the opponent's defeat and the player's win play at the same time and each
            // callback clears its own flag. The loop yields one frame at a time until both flags
            // are clear. Each callback must fire, or the coroutine never reaches Unguard.
            if (didUserWin)
            {
                eventTopTransition.DidPlayerWin = true;
                bool playingDefeat = true;
                resultOpponentLayoutController.PlayDefeat(() => playingDefeat = false);
                bool playingPlayerWin = true;
                eventTopTransition.PlayerWin(() => playingPlayerWin = false);
                while (playingPlayerWin || playingDefeat) yield return null;
                // The advance UI follows the unit only while PlayerAdvance runs. Its first
                // callback plays the icon's sound effect and the second ends the wait.
                userUnitAdvanceUI.StartFollowing();
                bool playingPlayerAdvance = true;
                eventTopTransition.PlayerAdvance(() => userUnitIconController.PlaySE(), () => playingPlayerAdvance = false);
                while (playingPlayerAdvance) yield return null;
                userUnitAdvanceUI.StopFollowing();
                // The point change is reserved for the flag field; for example, Point 130 and
                // LastPoint 100 reserve 30.
                userUnitAdvanceUI.SlideCount = userStatus.WinCount;
                userPointController.ShowLastPoint();
                flagFieldRootController.ReserveWonFlag(userStatus.Point - userStatus.LastPoint);
            }
            else
            {
                eventTopTransition.DidPlayerWin = false;
                bool playingPlayerLose = true;
                // A loss waits only for PlayerLose, with the same pair of sound and finish
                // callbacks, and shows the current point instead of the last one.
                eventTopTransition.PlayerLose(() => userUnitIconController.PlaySE(), () => playingPlayerLose = false);
                while (playingPlayerLose) yield return null;
                userPointController.ShowCurrentPoint();
            }
            battleCountController.UpdateCount();
            battleCountController.Visible = false;
            consecutiveWinCountController.UpdateCount();
            consecutiveWinCountController.Visible = false;
            // The first battle reserves a cut-in with the full rating value and true. A later
            // battle reserves one only when both grades exist and compare unequal, passing the
            // change with false; for example, Value 1520 and LastValue 1480 give 40. In every
            // other case no cut-in is reserved.
            if (userStatus.BattleCount == 1)
            {
                userRatingGradeChangeCutInController.Reserve(userRating.ValueGrade, userRating.Value, true);
            }
            else if (userRating.LastValueGrade != null && userRating.ValueGrade != null &&
                userRating.LastValueGrade != userRating.ValueGrade)
            {
                userRatingGradeChangeCutInController.Reserve(userRating.ValueGrade, userRating.Value - userRating.LastValue, false);
            }
            TouchGuardManager.Unguard(touchGuardKey);
        }
    }
}
