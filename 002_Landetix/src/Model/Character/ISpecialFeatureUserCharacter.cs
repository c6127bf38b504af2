/*
 * A user character with a special feature that also exposes an IUserCharacter as UserCharacter.
 */
namespace Landetix.Model.Character
{
	using Landetix.Model.Character.Trait;
	using Landetix.Model.SpecialFeature;
	
	public interface ISpecialFeatureUserCharacter : ICharacter, ILeveledCharacter, IUserCharacter, IHasSpecialFeature
	{
		IUserCharacter UserCharacter {get;}
	}
}
