/*
 * A restriction with display text that tests whether a user character is restricted.
 */
namespace Landetix.Model.Character.TraitTransmission
{
	public interface ITraitTransmissionRestriction
	{
		string Text {get;}
		
		bool IsRestricted(IUserCharacter userCharacter);
	}
}
