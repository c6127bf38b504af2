using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Chain;

namespace Landetix.GameComponent.WarField.Model.Deck
{
	/// <summary>
	/// The deck of a side the game plays itself (enemy or ally).
	/// </summary>
	public abstract class NonUserBase : DeckBase
	{
		public void Initialize(List<Unit.NonUserBase> units)
		{
			Initialize(units.ConvertAll(unit => (IUnit)unit));
		}

		/// <summary>
		/// The unit made from the given enemy unit of the master data, or null.
		/// </summary>
		public Unit.NonUserBase GetUnitByEnemyUnitID(uint enemyUnitID)
		{
			return units.Find(unit => (unit as Unit.NonUserBase).EnemeyUnitID == enemyUnitID) as Unit.NonUserBase;
		}

		public virtual void PostInitialize(IWarField warField, Player.NonUserBase player, WarFieldChainData chainData)
		{
			base.PostInitialize(warField, player, chainData);
		}
	}
}
