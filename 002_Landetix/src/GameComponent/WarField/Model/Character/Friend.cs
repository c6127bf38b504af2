/*
 * Friend-side war-field character built from enemy-style data, differing from NonUserBase only in
 * reporting no abnormal-state attacks.
 */
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.GameComponent.WarField.Model.Unit;
using Landetix.Model.Character.Trait;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Deck;


namespace Landetix.GameComponent.WarField.Model.Character
{

    public class Friend : NonUserBase
    {
        /// <summary>
        /// Returns null instead of the data's list, so friends carry no abnormal-state attacks.
        /// </summary>
        public override List<AbnormalStateID> AbnormalStateAttacks => null;

        public override void Initialize(EnemyCharacter enemyCharacter, List<ILootModel> reservedLoots)
        {
            base.Initialize(enemyCharacter, reservedLoots);
        }

        /// <summary>
        /// Overload taking the friend-specific player, deck and unit types and forwarding to the
        /// NonUserBase version that sets the life values.
        /// </summary>
        public virtual void PostInitialize(IWarField warField, Landetix.GameComponent.WarField.Model.Player.Friend player, Landetix.GameComponent.WarField.Model.Deck.Friend deck, Landetix.GameComponent.WarField.Model.Unit.Friend unit, WarFieldChainData chainData)
        {
            base.PostInitialize(warField, player, deck, unit, chainData);
        }
    }
}
