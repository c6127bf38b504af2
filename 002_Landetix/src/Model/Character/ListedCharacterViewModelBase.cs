namespace Landetix.Model.Character
{
	// Token: 0x020008B9 RID: 2233
	public class ListedCharacterViewModelBase
	{
		// Token: 0x06002EBB RID: 11963 RVA: 0x000FE45A File Offset: 0x000FC65A
		public ListedCharacterViewModelBase()
		{
		}

		// Token: 0x06002EBC RID: 11964 RVA: 0x000FE464 File Offset: 0x000FC664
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
				// The sort type Defense maps to the property spelled Defence.
				return UserCharacterModel.Properties.Defence;
			case SortType.Wisdom:
				return UserCharacterModel.Properties.Wisdom;
			case SortType.Luck:
				return UserCharacterModel.Properties.Luck;
			case SortType.BelongingTo:
				return UserCharacterModel.Properties.BelongingTo;
			// Any other sort type, including ones added later, sorts by character level.
			default:
				return UserCharacterModel.Properties.CharacterLevel;
			}
		}
	}
}
