using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Chain;

namespace Landetix.GameComponent.WarField.Model.Deck
{
	/// <summary>
	/// A side's units in a fixed order, the order in which they act this turn, and the unit acting
	/// now. The acting unit is the first in action order that can still move.
	/// </summary>
	public abstract class DeckBase : ModelBase, IDeck
	{
		protected IWarField warField;
		protected IPlayer player;
		protected List<IUnit> units = new List<IUnit>();
		protected List<IUnit> unitsSortedByActionOrder = new List<IUnit>();

		public uint ID { get; protected set; }

		public List<IUnit> Units { get { return new List<IUnit>(units); } }

		public uint Side { get { return player.Side; } }

		public IUnit CurrentUnit { get; protected set; }

		/// <summary>
		/// Units are kept by ascending unit ID.
		/// </summary>
		protected void Initialize(IEnumerable<IUnit> units)
		{
			this.units = new List<IUnit>(units);
			this.units.Sort((a, b) => a.UnitID.CompareTo(b.UnitID));
			unitsSortedByActionOrder = new List<IUnit>(this.units);
		}

		public virtual void PostInitialize(IWarField warField, IPlayer player, WarFieldChainData chainData)
		{
			this.warField = warField;
			this.player = player;
			CurrentUnit = null;
		}

		public IEnumerator ProcessEndingOfRound()
		{
			return ForEachUnit(units, unit => unit.ProcessEndingOfRound());
		}

		/// <summary>
		/// The side whose turn begins takes up its units in deck order again.
		/// </summary>
		public IEnumerator ProcessBeginningOfTurn()
		{
			unitsSortedByActionOrder = new List<IUnit>(units);
			return ForEachUnit(units, unit => unit.ProcessBeginningOfTurn());
		}

		/// <summary>
		/// Only the units of the side whose turn ends count the turn.
		/// </summary>
		public IEnumerator ProcessEndingOfTurn()
		{
			CurrentUnit = null;
			bool isOwnTurn = player == warField.GetCurrentPlayer();
			return ForEachUnit(isOwnTurn ? units : new List<IUnit>(), unit => unit.ProcessEndingOfTurn());
		}

		/// <summary>
		/// Only the side whose turn it is picks the unit that acts.
		/// </summary>
		public IEnumerator ProcessBeginningOfUnitAction()
		{
			if (player == warField.GetCurrentPlayer())
			{
				CurrentUnit = SelectUnitForAction();
			}
			yield break;
		}

		public IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit)
		{
			return ForEachUnit(UnitsOnAnyArea(), unit => unit.ProcessEndingOfUnitAction(currentUnit));
		}

		/// <summary>
		/// The acting unit is kept until the end of its action has been shown.
		/// </summary>
		public IEnumerator FinishEndingOfUnitAction()
		{
			CurrentUnit = null;
			yield break;
		}

		private static IEnumerator ForEachUnit(List<IUnit> targets, System.Func<IUnit, IEnumerator> step)
		{
			foreach (IUnit unit in targets)
			{
				IEnumerator routine = step(unit);
				while (routine.MoveNext())
				{
					yield return null;
				}
			}
		}

		public uint TotalRemainingLife()
		{
			uint total = 0;
			UnitsOnAnyArea().ForEach(unit => total += unit.TotalRemainingLife());
			return total;
		}

		public List<IUnit> UnitsOnAnyArea()
		{
			return units.FindAll(unit => unit.CurrentArea != null && unit.IsAlive());
		}

		/// <summary>
		/// The acting unit goes to the end of the action order.
		/// </summary>
		public void PostponeCurrentUnit()
		{
			if (CurrentUnit != null && unitsSortedByActionOrder.Remove(CurrentUnit))
			{
				unitsSortedByActionOrder.Add(CurrentUnit);
			}
		}

		public virtual IUnit SelectUnitForAction()
		{
			return unitsSortedByActionOrder.Find(unit => unit.CanMove());
		}

		public virtual void LoadSaveData(Dictionary<string, object> saveData)
		{
			Dictionary<string, object> unitMap = saveData["UnitMap"] as Dictionary<string, object>;
			units.ForEach(unit =>
			{
				string key = unit.UnitID.ToString();
				if (unitMap.ContainsKey(key))
				{
					unit.LoadSaveData(unitMap[key] as Dictionary<string, object>);
				}
			});
			unitsSortedByActionOrder = new List<IUnit>();
			if (saveData.ContainsKey("UnitIDsSortedByActionOrder"))
			{
				(saveData["UnitIDsSortedByActionOrder"] as List<object>).ForEach(idObj =>
				{
					IUnit unit = units.Find(each => each.UnitID.ToString() == idObj.ToString());
					if (unit != null)
					{
						unitsSortedByActionOrder.Add(unit);
					}
				});
			}
			CurrentUnit = saveData.ContainsKey("CurrentUnitID")
				? units.Find(unit => unit.UnitID.ToString() == saveData["CurrentUnitID"].ToString())
				: null;
		}

		public virtual Dictionary<string, object> ToSaveData()
		{
			Dictionary<string, object> saveData = new Dictionary<string, object>();
			Dictionary<string, object> unitMap = new Dictionary<string, object>();
			units.ForEach(unit => unitMap[unit.UnitID.ToString()] = unit.ToSaveData());
			saveData["UnitMap"] = unitMap;
			saveData["UnitIDsSortedByActionOrder"] = unitsSortedByActionOrder.ConvertAll(unit => (object)unit.UnitID);
			if (CurrentUnit != null)
			{
				saveData["CurrentUnitID"] = CurrentUnit.UnitID;
			}
			return saveData;
		}
	}
}
