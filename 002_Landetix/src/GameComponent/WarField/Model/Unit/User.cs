using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Player;

namespace Landetix.GameComponent.WarField.Model.Unit
{
	/// <summary>
	/// A unit of the player's own deck. It starts on the area the war field gives its unit ID, and a
	/// friend's helper may join one of its empty slots.
	/// </summary>
	public class User : UnitBase
	{
		/// <summary>
		/// The main character is the one in the lowest slot.
		/// </summary>
		public void Initialize(byte unitID, List<Character.User> userCharacters)
		{
			Initialize();
			UnitID = unitID;
			characters = userCharacters.ConvertAll(character => (ICharacter)character);
			characters.Sort((a, b) => a.SlotID.CompareTo(b.SlotID));
			MainCharacter = characters.Count > 0 ? characters[0] : null;
		}

		public virtual void PostInitialize(IWarField warField, Player.User player, Deck.User deck, WarFieldChainData chainData)
		{
			base.PostInitialize(warField, player, deck, chainData);
			characters.ForEach(character => character.PostInitialize(warField, player, deck, this, chainData));
			IArea area = warField.GetInitialAreaOfUserUnit(this);
			if (area != null)
			{
				area.AddUnit(this);
				area.ChangeOwnerPlayer(player);
				CurrentArea = area;
			}
		}

		/// <summary>
		/// Null when the player has no helper left to join.
		/// </summary>
		public override ICharacter AddHelperCharacter(byte slotID)
		{
			UserHelperCharacterSelector selector = player.GetGameObject().GetComponentInChildren<UserHelperCharacterSelector>();
			UserHelperCharacter helper = selector == null ? null : selector.SelectUserHelperCharacter();
			if (helper == null)
			{
				return null;
			}
			helper.JoinUnit(UnitID, slotID);
			(player as Player.User).Statistic.RecordHelperJoin(helper.Index, UnitID, slotID);
			return JoinHelper(helper, slotID);
		}

		private ICharacter JoinHelper(UserHelperCharacter helper, byte slotID)
		{
			Character.User character = new Character.CharacterFactory().CreateUserWithUserCharacterData(helper.UserCharacterData, UnitID, slotID);
			character.transform.parent = transform;
			character.PostInitialize(warField, player, deck, this, null);
			characters.Add(character);
			return character;
		}

		/// <summary>
		/// A saved slot that the deck does not hold was taken by a helper; the helper joins again
		/// before the saved state is read.
		/// </summary>
		public override void LoadSaveData(Dictionary<string, object> saveData)
		{
			UserHelperCharacterSelector selector = player.GetGameObject().GetComponentInChildren<UserHelperCharacterSelector>();
			Dictionary<string, object> characterMap = saveData["CharacterMap"] as Dictionary<string, object>;
			foreach (string key in characterMap.Keys)
			{
				byte slotID = byte.Parse(key);
				UserHelperCharacter helper = selector == null ? null : selector.FindUserHelperCharacterJoinedUnit(UnitID, slotID);
				if (helper != null && !characters.Exists(character => character.SlotID == slotID))
				{
					JoinHelper(helper, slotID);
				}
			}
			base.LoadSaveData(saveData);
		}
	}
}
