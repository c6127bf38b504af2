using Landetix.GameComponent.NPCWarField.Model.Character;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// Plays the NPC war field's character talk behind the map, as the war field's controller plays
	/// its own: the fork keeps its own CharacterTalk.
	/// </summary>
	public class BackgroundCharacterTalkController : Landetix.GameComponent.WarField.Controller.BackgroundCharacterTalkController
	{
		public void Initialize(CharacterTalk characterTalk)
		{
			if (characterTalk == null)
			{
				Initialize(null, null);
			}
			else
			{
				Initialize(() => characterTalk.HasTalkToPlay, characterTalk.GetTalkContentIterator);
			}
		}
	}
}
