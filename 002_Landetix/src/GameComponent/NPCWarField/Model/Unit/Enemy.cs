/*
 * Builds an enemy unit from its unit data and its enemy characters, then links each character back
 * to the unit, player and deck once the war field exists.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.NPCWarField.Model.Character;
using Landetix.GameComponent.NPCWarField.Model.Deck;
using Landetix.GameComponent.NPCWarField.Model.Player;
using Landetix.Model.Character.Trait;
using Landetix.Model.WarField;
namespace Landetix.GameComponent.NPCWarField.Model.Unit
{
	public class Enemy : NonUserBase
	{
		private List<AbnormalStateID> abnormalStateAttacks;
		public override List<AbnormalStateID> AbnormalStateAttacks
		{
			get
			{
				return this.abnormalStateAttacks;
			}
		}
		public Enemy()
		{
		}
		public void Initialize(global::Landetix.Model.WarField.EnemyUnit enemyUnit, List<WarFieldEventMasterEntry> warFieldEventMasters, List<global::Landetix.GameComponent.NPCWarField.Model.Character.Enemy> enemyCharacters)
		{
			base.Initialize(enemyUnit, warFieldEventMasters);
			List<ICharacter> characters = new List<ICharacter>();
			enemyCharacters.ForEach(delegate(global::Landetix.GameComponent.NPCWarField.Model.Character.Enemy character)
			{
				characters.Add(character);
			});
			this.characters = characters;
			// The character in slot 1 becomes the main character, and List.Find gives null when no
			// character has slot 1.
			this.MainCharacter = characters.Find((ICharacter character) => {
				return character.SlotID == 1u;
			});
			// Abnormal-state attacks come straight from the unit data, and the getter returns that
			// same list.
			this.abnormalStateAttacks = enemyUnit.AbnomalStateAttacks;
		}
		public virtual void PostInitialize(IWarField warField, global::Landetix.GameComponent.NPCWarField.Model.Player.Enemy player, global::Landetix.GameComponent.NPCWarField.Model.Deck.Enemy deck)
		{
			base.PostInitialize(warField, player, deck);
			// Runs after the base post-initialize, so the unit already knows its war field, player
			// and deck when each character receives it.
			this.characters.ForEach(delegate(ICharacter character)
			{
				(character as global::Landetix.GameComponent.NPCWarField.Model.Character.Enemy).PostInitialize(warField, player, deck, this);
			});
		}
	}
}
