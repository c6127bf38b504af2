/*
 * Applies the outcome of a finished PvP event battle. It updates the rating through an
 * asynchronous call, then updates the user and status models, and pushes the new point total to an
 * event ranking when it changed. It then snapshots the opponent into the event data, refills the
 * opponent list, rebuilds the last-opponent object, grants point rewards on a win and sends a
 * battle log. Initialize must run before Process, because every step reads the six injected
 * models. Process starts ProcessRoutine, which enters ProcessResultRoutine only when BattleState
 * is BattleFinished and otherwise reports success at once. Each asynchronous step is awaited by
 * yielding once per frame until its callback clears a flag.
 */
using System;
using System.Collections;
using Landetix.Dao.MasterData;
using Landetix.Events.Common;
using Landetix.Events.Common.UserEventData;
using Landetix.Events.Common.UserEventResultData;
using Landetix.Model;
using Landetix.Model.Ranking;
using Landetix.HadoopLogs;
using Landetix.GameComponent.Pvp.Model.HadoopLog;

namespace Landetix.GameComponent.Pvp.Model
{
    /// <summary>
    /// Runs on a game object: it starts its coroutines there, adds and destroys components on that
    /// object, and searches its children for the last-opponent and next range reward components.
    /// </summary>
    public class PvpBattleResultFinalizer : GameBehaviour
    {
        PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel;
        PvpUserEventResultSchemeDataModel pvpUserEventResultSchemeDataModel; 
        IPvpUser                    pvpUser;
        IPvpUserStatus              pvpUserStatus;
        IPvpUserRating              pvpUserRating;
        IPvpOpponentCollection      pvpOpponentCollection;

        /// <summary>
        /// Only stores the references and checks none of them, so every argument has to be usable
        /// before Process is called.
        /// </summary>
        public void Initialize( PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel, PvpUserEventResultSchemeDataModel pvpUserEventResultSchemeDataModel, IPvpUser pvpUser, IPvpUserStatus pvpUserStatus, IPvpUserRating pvpUserRating, IPvpOpponentCollection pvpOpponentCollection )
        {
            this.pvpUserEventSchemeDataModel    = pvpUserEventSchemeDataModel;
            this.pvpUserEventResultSchemeDataModel = pvpUserEventResultSchemeDataModel;
            this.pvpUser                        = pvpUser;
            this.pvpUserStatus                  = pvpUserStatus;
            this.pvpUserRating                  = pvpUserRating;
            this.pvpOpponentCollection          = pvpOpponentCollection;
        }

        public void Process( Action<bool> onFinished )
        {
            StartCoroutine( ProcessRoutine( onFinished ) );
        }

        /// <summary>
        /// A battle that is not in BattleFinished reports true without doing anything.
        /// ProcessResultRoutine sets ResultProcessed before it grants rewards, so a later call
        /// after a completed run skips the whole result step instead of repeating it.
        /// </summary>
        public IEnumerator ProcessRoutine( Action<bool> onFinished )
        {
            if( pvpUserEventSchemeDataModel.BattleState == PvpUserEventSchemeDataModel.BattleStateType.BattleFinished )
            {
                // ProcessResult starts a coroutine that may call back before the loop below is
                // reached or on a later frame; the loop yields each frame until the callback has
                // cleared waiting.
                bool waiting    = true;
                bool succeeded  = false;

                ProcessResult( result => {
                    waiting     = false;
                    succeeded   = result;
                } );

                while( waiting )
                {
                    yield return null;
                }

                if( !succeeded )
                {
                    Debug.LogWarning( "ProcessResult failed" );
                    onFinished( false );
                    yield break;
                }
            }

            onFinished( true );
        }

        void ProcessResult( Action<bool> callback )
        {
            StartCoroutine( ProcessResultRoutine( callback ) );
        }

        IEnumerator ProcessResultRoutine( Action<bool> callback )
        {
            bool didPlayerWin       = pvpUserEventSchemeDataModel.DidPlayerWin;
            // Null when no listed opponent has CurrentOpponentUserID; the routine then reports
            // failure before any state changes.
            IPvpOpponent currentOpponent = pvpOpponentCollection.Opponents.Find(
                                                    opponent => opponent.UserID == pvpUserEventSchemeDataModel.CurrentOpponentUserID
                                            );
            if( currentOpponent == null )
            {
                callback( false );
                yield break;
            }

            // updatingRatingSucceeded starts true, but the loop only exits after the callback has
            // overwritten it with the real result.
            bool updatingRating             = true;
            bool updatingRatingSucceeded    = true;

            // BattleCount + 1 is the battle number including this one, for example 10 when
            // BattleCount is 9, because the status model is only updated after this call.
            pvpUserRating.FinishBattle( didPlayerWin, currentOpponent, pvpUserStatus.BattleCount + 1, pvpUserEventSchemeDataModel.LastConsumedBattlePower, ( result ) =>
            {
                updatingRatingSucceeded     = result;
                updatingRating              = false;
            } );


            while( updatingRating )
            {
                yield return null;
            }

            // A failed rating update stops here, before the user, status, ranking or opponent data
            // change, so BattleState stays BattleFinished.
            if( !updatingRatingSucceeded )
            {
                callback( false );
                yield break;
            }

            // The order is fixed: rating first, then the user model, then the status, whose point
            // change drives the ranking update and the rewards below.
            pvpUser.FinishBattle( didPlayerWin, currentOpponent );

            // Point is read before and after the status update, and the ranking is written only
            // when it moved. For example, 120 becoming 135 on a win sends 135, while an unchanged
            // total sends nothing.
            int lastPoint   = pvpUserStatus.Point;
            pvpUserStatus.FinishBattle( didPlayerWin, currentOpponent );

            if( lastPoint != pvpUserStatus.Point )
            {
                // The mapper derives the ranking key, mode and opening time from the event ID, and
                // the ranking score is built from those three values.
                ISakashoRankingMapper sakashoRankingMappper = new SakashoEventRankingMapper( pvpUserEventSchemeDataModel.EventID );
                string rankingKey                           = sakashoRankingMappper.RankingKey;
                var ranking                                 = new Landetix.Model.Ranking.UserRankingScore( rankingKey, sakashoRankingMappper.Mode, sakashoRankingMappper.OpenedAt );
                Debug.Log("[Update Ranking] key:" + rankingKey + ", score:" + pvpUserStatus.Point);
                ranking.Update( pvpUserStatus.Point );
            }

            // The opponent is stored as nested save dictionaries under fixed keys in LastOpponent,
            // and this is taken before the opponent list is reset.
            var lastOpponentSaveData                = new System.Collections.Generic.Dictionary<string, object>();
        
            lastOpponentSaveData[ "Opponent" ]      = currentOpponent.ToSaveData();
            // Requires the opponent to be a Unity component that carries PvpUserName and
            // PvpEventOpponentUserRating on itself and a PvpUnit on itself or on a child.
            var currentOpponentComponent            = currentOpponent as UnityEngine.Component;

            var userName                            = currentOpponentComponent.GetComponent<PvpUserName>();
            lastOpponentSaveData[ "UserName" ]      = userName.ToSaveData();

            var eventOpponentRating                 = currentOpponentComponent.GetComponent<PvpEventOpponentUserRating>();
            lastOpponentSaveData[ "OpponentUserRating" ]        = eventOpponentRating.ToSaveData();

            var unit                                = currentOpponentComponent.GetComponentInChildren<PvpUnit>();
            lastOpponentSaveData[ "Unit" ]          = unit.ToSaveData();

            pvpUserEventSchemeDataModel.LastOpponent            = lastOpponentSaveData;
            // The current opponent ID is set to 0 once the snapshot is stored and before the list
            // is refilled.
            pvpUserEventSchemeDataModel.CurrentOpponentUserID   = 0;
            bool waiting                            = true;
            pvpOpponentCollection.Reset( pvpUserStatus, () =>
            {
                waiting = false;
            } );

            while( waiting )
            {
                yield return null;
            }

            // An empty opponent list after Reset (no one found) is no failure: the rating, status
            // and snapshot are already written, and the opponent selection that follows handles a
            // list without valid opponents.

            var lastOpponentComponent = this.gameObject.GetComponentInChildren( typeof( IPvpLastOpponent ) );
            // Any existing last-opponent object is destroyed before the new one is built. Unity
            // defers Destroy to the end of the frame, so the old object still exists for the rest
            // of this frame.
            if( lastOpponentComponent != null )
            {
                UnityEngine.GameObject.Destroy( lastOpponentComponent.gameObject );
            }

            // The builder is added as a temporary component only to build the last-opponent
            // object, and it is destroyed right after.
            var opponentBuilder = this.gameObject.AddComponent<PvpEventOpponentsBuilder>();
            opponentBuilder.Initialize( pvpUserEventSchemeDataModel.EventID );

            var lastOpponentGO  = opponentBuilder.BuildLastOpponent( this.gameObject, pvpUserEventSchemeDataModel, pvpUserEventResultSchemeDataModel );
            UnityEngine.GameObject.Destroy( opponentBuilder );

            // lastOpponent is used only as input to the battle log below.
            var lastOpponent    = lastOpponentGO.GetComponentInChildren( typeof( IPvpOpponent ) ) as IPvpOpponent;

            // Waits one frame, so that the objects destroyed above are gone before the state
            // changes and the rewards are created.
            yield return null;

            // The state is marked processed before any reward is given, so the BattleFinished
            // check in ProcessRoutine keeps a later run from giving the rewards again.
            pvpUserEventSchemeDataModel.BattleState = PvpUserEventSchemeDataModel.BattleStateType.ResultProcessed;

            // Both reward components are created on every run, won or lost, because the battle log
            // takes them either way; only a win calls Give.
            var pvpEventPointReward = CreatePointReward();
            var pvpEventPointRangeReward = CreatePointRangeReward();
            if( didPlayerWin )
            {
                pvpEventPointReward.Give();
                pvpEventPointRangeReward.Give();
            }

            // The next point range reward, if one exists among this object's children, is
            // refreshed with the new point total.
            var nextPointRangeReward = this.gameObject.GetComponentInChildren( typeof( IPvpNextPointRangeReward ) ) as IPvpNextPointRangeReward;
            if( nextPointRangeReward != null )
            {
                nextPointRangeReward.Setup( pvpUserStatus.Point );
            }
            var pvpBattleLogBuilder = new PvpBattleLogBuilder();
            var pvpBattleLog = pvpBattleLogBuilder.BuildLog( pvpUserEventSchemeDataModel, pvpUserEventResultSchemeDataModel, pvpUser, pvpUserStatus, pvpUserRating, lastOpponent, pvpEventPointReward, pvpEventPointRangeReward );
            pvpBattleLog.Send();
            Debug.Log("PvpBattleLog: " + pvpBattleLog.ToString());
            Debug.Log("PvpUserEventSchemeDataModel: " + pvpUserEventSchemeDataModel.ToString()); 
            // The consumed battle power item count is cleared only after the log has been built
            // from the same event data.
            pvpUserEventSchemeDataModel.ClearConsumedRecoverBattlePowerItemCount();
            callback( true );
        }

        /// <summary>
        /// Each call adds a new component to this object. It is called after the status update, so
        /// Point and LastPoint reflect this battle.
        /// </summary>
        PvpEventPointReward CreatePointReward()
        {
            var pvpEventPointReward = this.gameObject.AddComponent<PvpEventPointReward>();
            pvpEventPointReward.Initialize( pvpUserEventResultSchemeDataModel.EventID, pvpUserStatus.Point, pvpUserStatus.LastPoint );
            return pvpEventPointReward;
        }

        PvpEventPointRangeReward CreatePointRangeReward()
        {
            var pvpEventPointRangeReward = this.gameObject.AddComponent<PvpEventPointRangeReward>();
            pvpEventPointRangeReward.Initialize( pvpUserEventResultSchemeDataModel.EventID, pvpUserStatus.Point, pvpUserStatus.LastPoint );
            return pvpEventPointRangeReward;
        }
    }
}
