/*
 * Decides whether the player may enter a war field by running every entry check against the user,
 * deck, war field, scenario, ticket inventory and time given at construction. CheckIfEnterable
 * collects one Status for each failed check instead of stopping at the first failure, so the
 * caller can report every problem at once. Only when nothing fails does it add Success and, if
 * asked, call Enter.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.WarField;
using Landetix.Model.Scenario;
using Landetix.Model.Deck;
using Landetix.Model.Friend;
using Landetix.Model.Character;
using Landetix.Model.Inventory;

namespace Landetix.Model.WorldMap
{
    public partial class WarFieldGateKeeperModel
    {
        private UserModel userModel;
        private UserDeckModel userDeckModel;
        private WarFieldModel warFieldModel;
        private ScenarioModel scenarioModel;
        private FriendCharacterModel friendCharacterModel;
        private long currentTime;
        private InventoryItemWarFieldTicket inventoryItemWarFieldTicket;

        private CharacterFacade characterFacade;

        public WarFieldGateKeeperModel(UserModel userModel, UserDeckModel userDeckModel, WarFieldModel warFieldModel, ScenarioModel scenarioModel, FriendCharacterModel friendCharacterModel, CharacterFacade characterFacade, long currentTime, InventoryItemWarFieldTicket inventoryItemWarFieldTicket)
        {
            this.userModel = userModel;
            this.userDeckModel = userDeckModel;
            this.warFieldModel = warFieldModel;
            this.scenarioModel = scenarioModel;
            this.friendCharacterModel = friendCharacterModel;
            this.currentTime = currentTime;
            this.characterFacade = characterFacade;
            this.inventoryItemWarFieldTicket = inventoryItemWarFieldTicket;
        }

        /// <summary>
        /// The list holds only failure statuses, or only Success. For example, a player short on
        /// stamina and outside the time window gets LackOfCurrentStamina and OutOfTime, and Enter
        /// is not called.
        /// </summary>
        public List<Status> CheckIfEnterable(bool enterIfPossible)
        {
            List<Status> status = new List<Status>();

            if (!HasEnoughCurrentStamina())
            {
                status.Add(Status.LackOfCurrentStamina);
            }
            if (!HasEnoughMaxStamina())
            {
                status.Add(Status.LackOfMaxStamina);
            }
            if (!HasEnoughWarFieldTicket())
            {
                status.Add(Status.LackOfWarFieldTicket);
            }
            if (!IsNotOverDeckCost())
            {
                status.Add(Status.DeckCostOver);
            }
            if (!HasCharacterOnDeck())
            {
                status.Add(Status.NoCharacterInDeck);
            }
            if (!IsNotOverCharacterCapacity())
            {
                status.Add(Status.CharacterCapacityOver);
            }
            if (!IsNotOverItemCapacity())
            {
                status.Add(Status.ItemCapacityOver);
            }
            if (!IsInTimeLimitation())
            {
                status.Add(Status.OutOfTime);
            }

            if (status.Count == 0)
            {
                status.Add(Status.Success);
                if (enterIfPossible)
                {
                    Enter();
                }
            }
            return status;
        }

        private bool HasEnoughCurrentStamina()
        {
            // The uint cost and int stamina are both widened to long for the comparison, so a
            // negative current stamina simply fails the check and does not wrap around.
            int currentStamina = userModel.GetCurrentStamina(0);
            uint needStamina = warFieldModel.NeedStamina;
            return needStamina <= currentStamina;
        }

        private bool HasEnoughMaxStamina()
        {
            return (long)warFieldModel.NeedStamina <= userModel.StaminaMax;
        }

        private bool IsNotOverDeckCost()
        {
            // The deck is validated against the user's maximum deck cost. This method and
            // HasCharacterOnDeck each run the same validation and read different errors from its
            // result.
            IList<ValidationError> deckStatuses = userDeckModel.Validate((uint)userModel.DeckCostMax);
            return !deckStatuses.Contains(ValidationError.CostOver);
        }

        private bool HasCharacterOnDeck()
        {
            IList<ValidationError> deckStatuses = userDeckModel.Validate((uint)userModel.DeckCostMax);
            return !deckStatuses.Contains(ValidationError.NoUnitAvailable);
        }

        private bool IsNotOverItemCapacity()
        {
            return true;
        }

        private bool IsNotOverCharacterCapacity()
        {
            return true;
        }

        private bool IsInTimeLimitation()
        {
            return scenarioModel.IsInTimeLimitation(currentTime);
        }

        public bool IsLimitedWarField()
        {
            return warFieldModel.LimitedWarFieldThemeModel.HasLimitedMaster();
        }

        /// <summary>
        /// A war field that needs no tickets passes as long as the count is at least zero. The
        /// inventory item must not be null.
        /// </summary>
        private bool HasEnoughWarFieldTicket()
        {
            return warFieldModel.WarFieldTicketNum <= inventoryItemWarFieldTicket.Count;
        }

        /// <summary>
        /// Numbering starts at 1, so the enum's default value of 0 is not any named status.
        /// </summary>
        public enum Status
        {
            Success = 1,
            LackOfCurrentStamina,
            LackOfMaxStamina,
            DeckCostOver,
            NoCharacterInDeck,
            ItemCapacityOver,
            CharacterCapacityOver,
            OutOfTime,
            LackOfWarFieldTicket,
        }
    }
}
