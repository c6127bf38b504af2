/*
 * A friend unit built the same way as an enemy unit, from an EnemyUnit record, event masters and
 * friend characters, but with no abnormal-state attacks. Initialize stores the characters and
 * picks the slot 1 character as main, and PostInitialize finishes the base setup and then hands
 * this unit to every friend character.
 */
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.Model.WarField;
using Landetix.GameComponent.WarField.Model.Character;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.WarField.Model.Deck;

namespace Landetix.GameComponent.WarField.Model.Unit
{
	/// <summary>
	/// フレンドユニットクラス
	/// </summary>
	public class Friend : NonUserBase
	{
        public Friend()
		{
		}

		public void Initialize(EnemyUnit enemyUnit, List<WarFieldEventMasterEntry> warFieldEventMasters, List<Landetix.GameComponent.WarField.Model.Character.Friend> enemyCharacters)
		{
            this.Initialize(enemyUnit, warFieldEventMasters);

            List<ICharacter> characters = new List<ICharacter>();
            enemyCharacters.ForEach((Landetix.GameComponent.WarField.Model.Character.Friend character) => {
                characters.Add(character);
            });
            this.characters = characters;
            // Null when no character has SlotID 1; the first match wins when several do.
            this.MainCharacter = characters.Find((ICharacter character) => { return character.SlotID == 1; });
        }

        public virtual void PostInitialize(IWarField warField, Landetix.GameComponent.WarField.Model.Player.Friend player, Landetix.GameComponent.WarField.Model.Deck.Friend deck, WarFieldChainData chainData)
        {
            base.PostInitialize(warField, player, deck, chainData);

            // Each element was added as a friend character in Initialize, so the cast holds.
            this.characters.ForEach((ICharacter character) => {
                (character as Landetix.GameComponent.WarField.Model.Character.Friend).PostInitialize(warField, player, deck, this, chainData);
            });
        }
    }
}
