using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Chain;

namespace Landetix.GameComponent.WarField.Model.Deck
{
	/// <summary>
	/// The player's own deck; its units are set up after the deck.
	/// </summary>
	public class User : DeckBase
	{
		public void Initialize(List<Unit.User> units)
		{
			Initialize(units.ConvertAll(unit => (IUnit)unit));
		}

		public virtual void PostInitialize(IWarField warField, Player.User player, WarFieldChainData chainData)
		{
			base.PostInitialize(warField, player, chainData);
			units.ForEach(unit => (unit as Unit.User).PostInitialize(warField, player, this, chainData));
		}
	}
}
