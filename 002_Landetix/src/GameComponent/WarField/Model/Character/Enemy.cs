/*
 * Enemy-side war-field character: on top of the shared NonUserBase setup, it adds a CaptureRate
 * component initialized from the same enemy data.
 */
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.GameComponent.WarField.Model.Unit;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Deck;


namespace Landetix.GameComponent.WarField.Model.Character
{

    public class Enemy : NonUserBase
    {
        public override void Initialize(EnemyCharacter enemyCharacter, List<ILootModel> reservedLoots)
        {
            base.Initialize(enemyCharacter, reservedLoots);

            CaptureRate captureRate = gameObject.AddComponent<CaptureRate>();
            captureRate.Initialize(enemyCharacter);
        }

        /// <summary>
        /// Overload taking the enemy-specific player, deck and unit types; it forwards to the
        /// NonUserBase version, which sets the life values.
        /// </summary>
        public virtual void PostInitialize(IWarField warField, Landetix.GameComponent.WarField.Model.Player.Enemy player, Landetix.GameComponent.WarField.Model.Deck.Enemy deck, Landetix.GameComponent.WarField.Model.Unit.Enemy unit, WarFieldChainData chainData)
        {
            base.PostInitialize(warField, player, deck, unit, chainData);
        }
    }
}
