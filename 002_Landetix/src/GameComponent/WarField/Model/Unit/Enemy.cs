/*
 * An enemy unit assembled from an EnemyUnit record, its event masters and its enemy characters.
 * Initialize runs the base setup, stores the characters as the unit's character list, picks the
 * one in slot 1 as main character and keeps the unit's abnormal-state attacks. PostInitialize then
 * completes the base setup and passes this unit on to each character's own PostInitialize.
 */
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.Model.Character.Trait;
using Landetix.Model.WarField;
using Landetix.GameComponent.WarField.Model.Character;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.WarField.Model.Deck;

namespace Landetix.GameComponent.WarField.Model.Unit
{
    /// <summary>
    /// 敵ユニットクラス
    /// </summary>
	public class Enemy : NonUserBase
    {
        List<AbnormalStateID> abnormalStateAttacks;

        public override List<AbnormalStateID> AbnormalStateAttacks
        {
            get { return this.abnormalStateAttacks; }
        }

        public void Initialize(EnemyUnit enemyUnit, List<WarFieldEventMasterEntry> warFieldEventMasters, List<Landetix.GameComponent.WarField.Model.Character.Enemy> enemyCharacters)
        {
            this.Initialize(enemyUnit, warFieldEventMasters);

            List<ICharacter> characters = new List<ICharacter>();
            enemyCharacters.ForEach((Landetix.GameComponent.WarField.Model.Character.Enemy character) => {
                characters.Add(character);
            });
            this.characters = characters;
            // MainCharacter is null when no character has SlotID 1; if several do, the first in
            // list order wins.
            this.MainCharacter = characters.Find((ICharacter character) => { return character.SlotID == 1; });
            abnormalStateAttacks = enemyUnit.AbnomalStateAttacks;
        }

        public virtual void PostInitialize(IWarField warField, Landetix.GameComponent.WarField.Model.Player.Enemy player, Landetix.GameComponent.WarField.Model.Deck.Enemy deck, WarFieldChainData chainData)
        {
            base.PostInitialize(warField, player, deck, chainData);

            // Base setup runs first; the cast to the enemy character type holds because Initialize
            // filled the list only with enemy characters.
            this.characters.ForEach((ICharacter character) => {
                (character as Landetix.GameComponent.WarField.Model.Character.Enemy).PostInitialize(warField, player, deck, this, chainData);
            });
        }
    }
}
