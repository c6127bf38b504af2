using Landetix.Model.DeckCharacter;

namespace Landetix.GameComponent.Deck.Controller
{
	/// <summary>
	/// A deck card slot showing a view model of type T; U is the controller type its events pass.
	/// </summary>
	public interface IDeckCharacterController<T, U> where T : class, IDeckCharacterViewModel where U : class
	{
		T ViewModel { get; set; }
	}
}
