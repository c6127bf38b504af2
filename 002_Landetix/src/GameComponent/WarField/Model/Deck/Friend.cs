using Landetix.GameComponent.WarField.Model.Chain;

namespace Landetix.GameComponent.WarField.Model.Deck
{
	/// <summary>
	/// The allied side's deck; its units are set up after the deck.
	/// </summary>
	public class Friend : NonUserBase
	{
		public virtual void PostInitialize(IWarField warField, Player.Friend player, WarFieldChainData chainData)
		{
			base.PostInitialize(warField, player, chainData);
			units.ForEach(unit => (unit as Unit.Friend).PostInitialize(warField, player, this, chainData));
		}
	}
}
