/*
 * Three maturity stages of a character type; NotMatured is the default 0.
 */
namespace Landetix.Model.Character.CharacterType
{
	public enum CharacterTypeMatureStatus
	{
		NotMatured = 0,
		Maturing = 1,
		Matured = 2,
	}
}
