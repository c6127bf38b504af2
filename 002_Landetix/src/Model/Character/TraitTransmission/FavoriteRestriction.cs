/*
 * Restricts characters that the injected favorite detection model reports as favorites. Each call
 * asks that model again, and Text holds the message passed in at construction.
 */
namespace Landetix.Model.Character.TraitTransmission
{
	public class FavoriteRestriction : ITraitTransmissionRestriction
	{
		private FavoriteCharacterDetectionModel favoriteCharacterDetectionModel;

		public FavoriteRestriction (string text, FavoriteCharacterDetectionModel favoriteCharacterDetectionModel)
		{
			this.Text = text;
			this.favoriteCharacterDetectionModel = favoriteCharacterDetectionModel;
		}

		public string Text { get; private set; }

		public bool IsRestricted (IUserCharacter userCharacter)
		{
			return favoriteCharacterDetectionModel.IsFavoriteCharacter (userCharacter);
		}
	}
}
