/*
 * A character that is organized in a deck and has a special feature. It also exposes an
 * ISpecialFeatureUserCharacter through SpecialFeatureUserCharacter.
 */
namespace Landetix.Model.Character
{
	using Landetix.Model.SpecialFeature;
	using Landetix.Model.Character.Trait;
	
	public interface IOrganizedSpecialFeatureUserCharacter : ICharacter, ILeveledCharacter, IOrganizedInDeck, ISpecialFeatureUserCharacter, IUserCharacter, IHasSpecialFeature
	{
		ISpecialFeatureUserCharacter SpecialFeatureUserCharacter {get;}
	}
}
