/*
 * Restricts any character whose IsProtected flag is set, and carries a message in Text.
 */
namespace Landetix.Model.Character.TraitTransmission
{
	public class ProtectedRestriction : ITraitTransmissionRestriction
	{
		public ProtectedRestriction (string text)
		{
            this.Text = text;
		}

		public string Text { get; private set; }

		public bool IsRestricted (IUserCharacter userCharacter)
		{
			return userCharacter.IsProtected;
		}
	}
}
