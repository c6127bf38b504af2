/*
 * Holds the user character model passed to Initialize; it stays null until then.
 */
using Landetix.Model.Character;

namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpUserCharacter : GameBehaviour, IPvpUserCharacter
	{
		public UserCharacterModel UserCharacterModel { get; private set; }

		public void Initialize(UserCharacterModel userCharacterModel)
		{
			this.UserCharacterModel = userCharacterModel;
		}
	}
}
