/*
 * Declares the actions a PvP screen flow accepts: Run with a callback for when the launch entry
 * finishes, then opponent selection, battle power, deck selection, battle finish and result,
 * battle log, replay and character detail. Seven of the actions return bool, which callers can
 * check before moving on.
 */
using Landetix.Model.Battle;
using Landetix.Model.Character;
using Landetix.GameComponent.WarField.Model;
using System;

namespace Landetix.GameComponent.Pvp.Model
{
    using BattleResult = Landetix.Model.Battle.BattleResult;
    public interface IPvpBehaviour
    {
        void Run(Action onAfterEnterLaunchFinished);
        bool SelectOpponent(IPvpOpponent opponent);
        bool DeselectOpponent();
        bool DecideOpponentSelection();
        bool CancelOpponent();
        bool DecideBattlePower(int battlePower);
        void FinishBattle(BattleResult battleResult);
        bool FinishResult();
        void StartDeckSelection();
        void CancelDeckSelection();
        void DeckSelected(byte deckID);
        void TransitToDeckOrganize(byte deckID);
        void StartBattleLog();
        void LeaveBattleLog();
        bool ReplayBattle();
        void ShowCharacterDetail(ISpecialFeatureUserCharacter userCharacter);
    }
}
