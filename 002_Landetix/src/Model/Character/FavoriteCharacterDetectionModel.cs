namespace Landetix.Model.Character
{
	public class FavoriteCharacterDetectionModel
	{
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

		public bool IsFavoriteCharacter(IUserCharacter userCharacterModel)
		{
			// A character is the favourite when its instance ID matches the one stored on the
			// user.
			return userCharacterModel.InstanceID == this.userModel.UserCharacterID;
		}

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
