namespace Landetix.Model.Character
{
	// Token: 0x0200074A RID: 1866
	public class FavoriteCharacterDetectionModel
	{
		// Token: 0x06002822 RID: 10274 RVA: 0x000E3AA5 File Offset: 0x000E1CA5
		public FavoriteCharacterDetectionModel()
		{
			this.userModel = ModelFacade.Get<UserModel>();
		}

		/// <summary>
		/// The trait inheritance base select scene hands in the characters it lists; the favourite
		/// is still read from the user, so the list is not read.
		/// </summary>
		public FavoriteCharacterDetectionModel(System.Collections.Generic.IList<UserCharacterModel> userCharacters) : this()
		{
		}

		// Token: 0x06002823 RID: 10275 RVA: 0x000E3AB8 File Offset: 0x000E1CB8
		public bool IsFavoriteCharacter(IUserCharacter userCharacterModel)
		{
			// A character is the favourite when its instance ID matches the one stored on the
			// user.
			return userCharacterModel.InstanceID == this.userModel.UserCharacterID;
		}

		// Token: 0x06002824 RID: 10276 RVA: 0x000E3ACD File Offset: 0x000E1CCD
		public void SetFavoriteCharacter(IUserCharacter userCharacterModel)
		{
			// The user model stores the choice.
			this.userModel.SetFavoriteCharacter(userCharacterModel);
		}

		/// <summary>
		/// Copied onto the character by the evolution base select scene; nothing tells what makes
		/// a favourite a support, so it is a plain flag.
		/// </summary>
		public bool IsSupport { get; set; }

		private UserModel userModel;
	}
}
