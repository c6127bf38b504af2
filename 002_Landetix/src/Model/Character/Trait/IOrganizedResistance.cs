/*
 * A deck-organized resistance that also exposes another IResistance as Resistance.
 */
namespace Landetix.Model.Character.Trait
{
	using Landetix.Model.Character.CharacterType;
	
	public interface IOrganizedResistance : IOrganizedInDeck, IResistance
	{
		IResistance Resistance {get;}
	}
}
