/*
 * Player-side deck that keeps the base choice of the first movable unit in action order.
 * Initialize fills the base unit list. PostInitialize binds the war field and player, then hands
 * both and this deck to each unit, which must be a user unit for the as-cast to succeed.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.GameComponent.NPCWarField.Model.Player;
using Landetix.GameComponent.NPCWarField.Model.Unit;

namespace Landetix.GameComponent.NPCWarField.Model.Deck
{
    public class User : DeckBase
    {
        public User()
        {
        }

        public void Initialize(List<Landetix.GameComponent.NPCWarField.Model.Unit.User> userUnits)
        {
            base.Initialize();

            List<IUnit> units = new List<IUnit>();
            userUnits.ForEach((Landetix.GameComponent.NPCWarField.Model.Unit.User unit) =>
            {
                units.Add(unit);
            });

            this.units = units;
        }

        public virtual void PostInitialize(IWarField warField, Landetix.GameComponent.NPCWarField.Model.Player.User player)
        {
            base.PostInitialize(warField, player);

            units.ForEach((IUnit unit) =>
            {
                (unit as Landetix.GameComponent.NPCWarField.Model.Unit.User).PostInitialize(warField, player, this);
            });
        }
    }
}
