/*
 * Display categories for character types, numbered explicitly from 0 to 4.
 */
namespace Landetix.Model.Character.CharacterType
{
	public enum CharacterTypeViewType
	{
		Attack = 0,
		Defense = 1,
		Wisdom = 2,
		Life = 3,
		Special = 4,
	}
}
