using System.Collections.Generic;

namespace Landetix.GameComponent.NPCWarField.Model.Unit
{
	/// <summary>
	/// A unit of the user's deck. It starts on the area the war field gives its unit ID, and its
	/// characters are taken again from the battle deck before a battle.
	/// </summary>
	public class User : UnitBase
	{
		public void Initialize(byte unitID, List<Character.User> userCharacters)
		{
			Initialize();
			UnitID = unitID;
			SetCharacters(userCharacters.ConvertAll(character => (ICharacter)character));
		}

		public virtual void PostInitialize(IWarField warField, Player.User player, Deck.User deck)
		{
			base.PostInitialize(warField, player, deck);
			characters.ForEach(character => character.PostInitialize(warField, player, deck, this));
			IArea area = warField.GetInitialAreaOfUserUnit(this);
			if (area != null)
			{
				area.AddUnit(this);
				area.ChangeOwnerPlayer(player);
				CurrentArea = area;
			}
		}

		/// <summary>
		/// The unit goes on with the given characters in place of its own.
		/// </summary>
		public void UpdateUnit(List<ICharacter> newCharacters)
		{
			SetCharacters(newCharacters);
			characters.ForEach(character =>
			{
				character.gameObject.transform.parent = transform;
				character.PostInitialize(warField, player, deck, this);
			});
		}

		/// <summary>
		/// The main character is the one in the lowest slot.
		/// </summary>
		private void SetCharacters(List<ICharacter> newCharacters)
		{
			characters = newCharacters;
			characters.Sort((a, b) => a.SlotID.CompareTo(b.SlotID));
			MainCharacter = characters.Count > 0 ? characters[0] : null;
		}
	}
}
