namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// The mask laid over a deck unit that cannot go into the NPC battle; its label says why.
	/// </summary>
	public class BattleDeckMaskController : GameBehaviour
	{
		public void SetText(string text)
		{
			GetComponentInChildren<UILabel>().text = text;
		}
	}
}
