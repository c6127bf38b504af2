/*
 * Marks a character as restricted from trait transmission until it reaches its maximum enhancement
 * level, and carries a message in Text.
 */
namespace Landetix.Model.Character.TraitTransmission
{
	public class CharacterLevelMaxRestriction : ITraitTransmissionRestriction
	{
		public CharacterLevelMaxRestriction (string text)
		{
			this.Text = text;
		}

		public string Text { get; private set; }

		public bool IsRestricted (IUserCharacter userCharacter)
		{
			return !userCharacter.IsCharacterAtEnhancementLevelMax;
		}
	}
}
