/*
 * Holds the current opponent list with its layout pattern, an expiry flag and a blacklist. Reset
 * takes the user's status and an Action callback.
 */
using Landetix.Dao.PlayerData;
using System;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpOpponentCollection
    {
        List<IPvpOpponent> Opponents { get; }
        int OpponentLayoutPattern { get; }
        bool IsExpired { get; }
        void Reset(IPvpUserStatus pvpUserStasus, Action callback);
        bool HasValidOpponents();
        List<UserBlackListDataEntry> UserBlackListEntryList { get; }
    }
}
