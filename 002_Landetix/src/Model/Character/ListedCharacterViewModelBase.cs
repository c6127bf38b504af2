/*
 * Maps a list sort choice to the UserCharacterModel property to sort by.
 */
namespace Landetix.Model.Character
{
	public class ListedCharacterViewModelBase
	{
		public ListedCharacterViewModelBase()
		{
		}

		/// <summary>
		/// Static, so callers need no instance to pick a sort key.
		/// </summary>
		public static UserCharacterModel.Properties GetPropertyForSortType(SortType sortType)
		{
			switch (sortType)
			{
			case SortType.Cost:
				return UserCharacterModel.Properties.Cost;
			case SortType.Life:
				return UserCharacterModel.Properties.Life;
			case SortType.Attack:
				return UserCharacterModel.Properties.Attack;
			case SortType.Defense:
				return UserCharacterModel.Properties.Defence;
			case SortType.Wisdom:
				return UserCharacterModel.Properties.Wisdom;
			case SortType.Luck:
				return UserCharacterModel.Properties.Luck;
			case SortType.BelongingTo:
				return UserCharacterModel.Properties.BelongingTo;
			// Any sort type not named above, including an unknown value, sorts by character level.
			default:
				return UserCharacterModel.Properties.CharacterLevel;
			}
		}
	}
}
