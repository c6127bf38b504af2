using System.Linq;
using Landetix.Model.Character;
using Landetix.Model.DeckUnit;

namespace Landetix.GameComponent.Pvp.Model
{
	public partial class PvpDeckVerifier
	{
		/// <summary>
		/// A unit is organized correctly when at least one of its slots holds a character.
		/// </summary>
		public bool IsOrganizedCorrectly(IDeckUnit<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckUnit)
		{
			return deckUnit.Characters.Any(character => character != null);
		}
	}
}
