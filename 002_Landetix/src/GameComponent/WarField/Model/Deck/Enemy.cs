using Landetix.GameComponent.WarField.Model.Chain;

namespace Landetix.GameComponent.WarField.Model.Deck
{
	/// <summary>
	/// The enemy side's deck; its units are set up after the deck.
	/// </summary>
	public class Enemy : NonUserBase
	{
		public virtual void PostInitialize(IWarField warField, Player.Enemy player, WarFieldChainData chainData)
		{
			base.PostInitialize(warField, player, chainData);
			units.ForEach(unit => (unit as Unit.Enemy).PostInitialize(warField, player, this, chainData));
		}
	}
}
