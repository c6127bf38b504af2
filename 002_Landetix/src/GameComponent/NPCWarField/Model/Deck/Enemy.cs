/*
 * Enemy-side deck whose acting unit for each action is picked at random. Initialize copies the
 * typed enemy units into the base list. PostInitialize binds the war field and enemy player, then
 * passes both and this deck to each unit. SelectUnitForAction draws uniformly among the movable
 * units in this turn's action order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Landetix.GameComponent.NPCWarField.Model.Player;
using Landetix.GameComponent.NPCWarField.Model.Unit;

namespace Landetix.GameComponent.NPCWarField.Model.Deck
{
    public class Enemy : DeckBase
    {
        public Enemy()
        {
        }
        public override void Initialize()
        {
            base.Initialize();
        }

        public void Initialize(List<Landetix.GameComponent.NPCWarField.Model.Unit.Enemy> enemyUnits)
        {
            base.Initialize();

            List<IUnit> units = new List<IUnit>();
            enemyUnits.ForEach((Landetix.GameComponent.NPCWarField.Model.Unit.Enemy unit) =>
            {
                units.Add(unit);
            });

            this.units = units;
        }

        public virtual void PostInitialize(IWarField warField, Landetix.GameComponent.NPCWarField.Model.Player.Enemy player)
        {
            base.PostInitialize(warField, player);

            // Every unit must be an enemy unit, since a failed as-cast gives null and the call
            // then throws.
            units.ForEach((IUnit unit) =>
            {
                (unit as Landetix.GameComponent.NPCWarField.Model.Unit.Enemy).PostInitialize(warField,player,this);
            });
        }

        public override IUnit SelectUnitForAction()
        {
            List<IUnit> units = unitsSortedByActionOrder.FindAll((IUnit unit) =>
            {
                if(unit.CanMove())
                {
                    return true;
                }

                return false;
            });

            IUnit selectedUnit = null;

            if (units.Count > 0)
            {
                // Range with int bounds excludes its maximum, so 3 movable units give index 0, 1
                // or 2. Because the pick is random, PostponeCurrentUnit's reordering has no effect
                // on it. With no movable unit the result stays null.
                int unitIndex = UnityEngine.Random.Range(0, units.Count);
                selectedUnit = units[unitIndex];
            }

            return selectedUnit;
        }
    }
}
