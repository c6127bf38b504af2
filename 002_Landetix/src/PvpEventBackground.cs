/*
 * Chooses the background texture path for a PvP event from the player's point range. After a won
 * battle, it looks ahead to the range the player reaches once the current opponent's available
 * points are added. Otherwise, or when that range has no entry, it uses the current points. Ranges
 * come from the user status, and entries come from the PvpEventBgMaster held in HeapManager,
 * matched by event ID and range.
 */
using Landetix.Dao.MasterData;
using Landetix.Events.Common.UserEventData;
using TeldaRel.Transaction;
using UnityEngine;

namespace Landetix
{
    namespace GameComponent
    {
        namespace Pvp.Model
        {
            public class PvpEventBackground : GameBehaviour, IPvpBackground
            {
                int eventID;
                IPvpUserStatus userStatus;
                IPvpOpponentCollection opponentCollection;
                PvpUserEventSchemeDataModel userEventSchemeDataModel;

                public void Initialize( int eventID, IPvpUserStatus userStatus, IPvpOpponentCollection opponentCollection, PvpUserEventSchemeDataModel userEventSchemeDataModel )
                {
                    this.eventID                        = eventID;
                    this.userStatus                     = userStatus;
                    this.opponentCollection             = opponentCollection;
                    this.userEventSchemeDataModel       = userEventSchemeDataModel;
                }

                /// <summary>
                /// Passing true for ignoreBattleState always uses the current points. For example,
                /// with 900 points and an opponent worth 150, a won battle looks up the range for
                /// 1050. If that range has no entry, the range for 900 is used, and if that is
                /// missing too the method returns null.
                /// </summary>
                public string GetCurrentTexturePath( bool ignoreBattleState )
                {
                    PvpEventBgMasterEntry eventBgMaster = null;
                    if( !ignoreBattleState && userEventSchemeDataModel.BattleState != PvpUserEventSchemeDataModel.BattleStateType.NotBeganBattle && userEventSchemeDataModel.DidPlayerWin )
                    {
                        // The opponent is matched by CurrentOpponentUserID. When none matches, the
                        // lookup falls through to the current-point lookup below.
                        IPvpOpponent opponent = opponentCollection.Opponents.Find( op => op.UserID == userEventSchemeDataModel.CurrentOpponentUserID );
                        if( opponent != null )
                        {
                            int point   = userStatus.Point + opponent.AvailablePoint;
                            eventBgMaster = GetEventBgMasterByPoint( point );
                        }
                    }

                    if( eventBgMaster == null )
                    {
                        eventBgMaster = GetEventBgMasterByPoint( userStatus.Point );

                        if( eventBgMaster == null )
                        {
                            return null;
                        }
                    }

                    return GetTexturePathByBgMaster( eventBgMaster );
                }

                PvpEventBgMasterEntry GetEventBgMasterByPoint( int point )
                {
                    // The master is fetched from HeapManager under the full name of its type.
                    var pvpEventBgMaster    = HeapManager.Get( typeof( PvpEventBgMaster ).ToString() ) as PvpEventBgMaster;
                    int range               = userStatus.GetPointRangeByPoint( point );
                    return pvpEventBgMaster.FindByEventIDAndRange( eventID, range );
                }

                string GetTexturePathByBgMaster( PvpEventBgMasterEntry bgMaster )
                {
                    // The path embeds the EventTopBgID of the entry that was found.
                    return string.Format( "Textures/Pvp/Background/PvpBackground_{0}.png", bgMaster.EventTopBgID );
                }
            }
        }
    }
}
