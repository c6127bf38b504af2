/*
 * Holds one side's units and tracks which unit acts next as the war field drives turns.
 * PostInitialize binds the war field and player. At the start of each turn the action order is
 * rebuilt from the units. Each unit action picks a current unit only when this deck's player is
 * the current player. Ending an action lets every placed, living unit run its own end-of-action
 * routine before the current unit is cleared. ToSaveData and LoadSaveData round-trip the action
 * order, each unit's state and the current unit by UnitID, and subclasses fill the units list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.NPCWarField.Model.Deck
{
    public abstract class DeckBase : ModelBase,IDeck
    {
        public uint ID { get; protected set; }

        /// <summary>
        /// Returns a copy, so callers can't add or remove deck units, though the unit objects
        /// themselves are shared.
        /// </summary>
        public List<IUnit> Units
        {
            get
            {
                return new List<IUnit>(units);
            }
        }

        /// <summary>
        /// Reads the player set in PostInitialize, so it throws before then.
        /// </summary>
        public uint Side
        {
            get
            {
                return player.Side;
            }
        }

        public IUnit CurrentUnit
        {
            get
            {
                return currentUnit;
            }
        }

        protected IWarField warField;
        protected IPlayer player;

        protected List<IUnit> units;
        /// <summary>
        /// The same units as units, in the order they act this turn. It is null until the first
        /// turn begins or save data is loaded.
        /// </summary>
        protected List<IUnit> unitsSortedByActionOrder;

        protected IUnit currentUnit;

        protected DeckBase()
        {
        }
        public virtual void Initialize()
        {
        }
        public virtual void PostInitialize(IWarField warField, IPlayer player)
        {
            this.warField = warField;
            this.player = player;

            currentUnit = null;
        }

        public virtual IEnumerator ProcessBeginningOfTurn()
        {
            // Copies the units list, so PostponeCurrentUnit reorders only the action order for
            // this turn.
            unitsSortedByActionOrder = new List<IUnit>(units);
            yield break;
        }

        public virtual IEnumerator ProcessEndingOfTurn()
        {
            currentUnit = null;
            yield break;
        }

        public virtual IEnumerator ProcessBeginningOfUnitAction()
        {
            // Only the current player's deck picks a unit. Otherwise currentUnit keeps its value,
            // which the turn-end and action-end routines leave null.
            if (player == warField.GetCurrentPlayer())
            {
                currentUnit = SelectUnitForAction();
            }

            yield break;
        }

        public virtual IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit)
        {
            // The list is taken once at the start, so units placed or killed while the routines
            // run don't change which units are visited.
            List<IUnit> unitsOnAnyArea = UnitsOnAnyArea();

            foreach (IUnit unit in unitsOnAnyArea)
            {
                // Each unit routine is stepped by hand rather than started as a coroutine. Units
                // therefore run one after another, with one frame yielded per step, and the values
                // they yield are discarded.
                IEnumerator unitRoutine = unit.ProcessEndingOfUnitAction(currentUnit);

                while (unitRoutine.MoveNext())
                {
                    yield return null;
                }
            }

            // The this qualifier is needed because the parameter of the same name hides the field.
            this.currentUnit = null;
            yield break;
        }

        /// <summary>
        /// Only units with an area count. A unit with no area adds zero even if it still has life.
        /// </summary>
        public uint TotalRemainingLife()
        {
            uint total = 0;
            units.ForEach((IUnit unit) =>
            {
                if (unit.CurrentArea != null)
                {
                    total += unit.TotalRemainingLife();
                }
            });

            return total;
        }

        public List<IUnit> UnitsOnAnyArea()
        {
            return units.FindAll((IUnit unit) =>
            {
               return unit.CurrentArea != null && unit.IsAlive();
            });
        }

        /**
         * 先頭のユニットを行動順のリストの末尾に移動させます。
         * */
        public void PostponeCurrentUnit()
        {
            // Needs a non-empty order list, or indexing 0 throws. For example, the order A, B, C
            // becomes B, C, A.
            unitsSortedByActionOrder.Add(unitsSortedByActionOrder[0]);
            unitsSortedByActionOrder.RemoveAt(0);
        }

        public virtual IUnit SelectUnitForAction()
        {
            // Returns the first unit in action order that can move, or null when none can.
            return unitsSortedByActionOrder.Find((IUnit unit) =>
            {
                return unit.CanMove();
            });
        }

        public virtual void LoadSaveData(Dictionary<string, object> saveData)
        {

            // Dictionary.Add throws if two units share a UnitID, so UnitIDs must be unique within
            // the deck.
            Dictionary<byte, IUnit> unitMap = new Dictionary<byte, IUnit>();
            units.ForEach((IUnit unit) =>
            {
                unitMap.Add(unit.UnitID, unit);
            });
            if (saveData.ContainsKey("UnitIDsSortedByActionOrder"))
            {
                unitsSortedByActionOrder = new List<IUnit>();
                (saveData["UnitIDsSortedByActionOrder"] as List<object>).ForEach((object unitIDObj) =>
                {
                    // Parsing the string form accepts an ID stored as 3, 3L or "3" alike, while a
                    // value over 255 throws. IDs with no matching unit are dropped, and units left
                    // out of the saved list drop out of the action order.
                    byte unitID = byte.Parse(unitIDObj.ToString());
                    if (unitMap.ContainsKey(unitID))
                    {
                        unitsSortedByActionOrder.Add(unitMap[unitID]);
                    }
                });
            }
            else
            {
                unitsSortedByActionOrder = new List<IUnit>();
            }

            // UnitMap must be present, or the indexer throws. A unit with no entry keeps its
            // current state.
            Dictionary<string, object> unitDict = saveData["UnitMap"] as Dictionary<string, object>;
            units.ForEach((IUnit unit) =>
            {
                string key = unit.UnitID.ToString();
                if (unitDict.ContainsKey(key))
                {
                    unit.LoadSaveData(unitDict[key] as Dictionary<string, object>);
                }
            });
            if (saveData.ContainsKey("CurrentUnitID"))
            {
                byte currentUnitID = byte.Parse(saveData["CurrentUnitID"].ToString());
                currentUnit = units.Find((IUnit unit) => unit.UnitID == currentUnitID);
                if (currentUnit == null)
                {
                    // A saved current unit that matches no unit aborts the load after the unit
                    // states above are already applied.
                    throw new System.Exception(string.Format("Invalid session. Current unit not exists. UnitID:{0}", currentUnitID));
                }
            }
            else
            {
                currentUnit = null;
            }
        }

        public virtual Dictionary<string, object> ToSaveData()
        {
            Dictionary<string, object> saveData = new Dictionary<string, object>();
            
            // The order is written only once a turn has begun or a save has been loaded. Without
            // it, LoadSaveData restores an empty order.
            if(unitsSortedByActionOrder != null)
            {
                List<object> unitIDsSortedByActionOrder = new List<object>();
                unitsSortedByActionOrder.ForEach((IUnit unit)=>
                {
                    unitIDsSortedByActionOrder.Add(unit.UnitID);
                });
                saveData["UnitIDsSortedByActionOrder"] = unitIDsSortedByActionOrder;
            }

            Dictionary<string, object> unitDict = new Dictionary<string, object>();
            units.ForEach((IUnit unit) =>
            {
                unitDict.Add(unit.UnitID.ToString(), unit.ToSaveData());
            });
            saveData["UnitMap"] = unitDict;

            if (currentUnit != null)
            {
                // Stored as the UnitID value itself, which LoadSaveData parses back through
                // ToString.
                saveData["CurrentUnitID"] = currentUnit.UnitID;
            }

            return saveData;
        }
    }
}
