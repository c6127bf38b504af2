using Landetix.Model.DeckCharacter;

namespace Landetix.GameComponent.Deck.Controller
{
	/// <summary>
	/// The card slot of an enemy unit's leader (the world map's and the war field's enemy unit
	/// lists), showing a DeckEnemyCharacterViewModel.
	/// </summary>
	public class DeckEnemyCharacterController : AbstractDeckCharacterControllerBase<DeckEnemyCharacterViewModel, DeckEnemyCharacterController>
	{
	}
}
