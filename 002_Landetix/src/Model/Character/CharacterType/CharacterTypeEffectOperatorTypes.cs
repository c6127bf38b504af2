/*
 * Operator kinds for character type effects: Addition is 1 and Multiplication is 2.
 */
namespace Landetix.Model.Character.CharacterType
{
	public enum CharacterTypeEffectOperatorTypes
	{
		Addition = 1,
		Multiplication = 2,
	}
}
