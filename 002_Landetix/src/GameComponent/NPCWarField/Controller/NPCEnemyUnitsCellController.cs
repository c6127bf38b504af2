/*
 * Fills one cell of the enemy status list from an EnemyUnit. It shows abnormal-state attack icons,
 * the main character's name, the unit's total effective life, and its clan mark and name.
 * GetInitializer does all its work on the first step of the enumerator and then ends; the leader
 * and sub-character holders are exposed for callers to fill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;
using Landetix.Model.Character.Trait;
using Landetix.Model.WarField;

using TeldaRel.Localize;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// 敵ステータスの敵の戦闘中の時のセル
	/// </summary>
    public class NPCEnemyUnitsCellController : GameBehaviour
    {
        /// <summary>
        /// 敵ユニットモデルが保持されている領域
        /// </summary>
		private EnemyUnit enemyUnit;


        /// <summary>
        /// 特殊効果のスプライト配列、３次元にしなきゃいけないから
        /// </summary>
        [SerializeField]
        private GameObject[] tokushuSprites;


        /// <summary>
        /// 名前を表示するラベルの領域
        /// </summary>
        [SerializeField]
        private UILabel nameLabel;

        /// <summary>
        /// Shows the unit's TotalEffectiveLife.
        /// </summary>
        [SerializeField]
        private UILabel heiryokuLabel;

        /// <summary>
        /// クランマーク
        /// </summary>
        [SerializeField]
        private ClanMark clanMark;

        /// <summary>
        /// クランの名前
        /// </summary>
        [SerializeField]
        private UILabel clanLabel;

        /// <summary>
        /// 武将群が保持されているGridの領域
        /// </summary>
        [SerializeField]
        private GameObject subCharactersGrid;

        /// <summary>
        /// リーダー格のイラスト
        /// </summary>
        [SerializeField]
        private GameObject leaderCharacterHolder;

        /// <summary>
        /// Read-only accessors, so the owner can place character objects in the cell.
        /// </summary>
        public GameObject SubCharactersGrid 
        {
            get
            {
                return this.subCharactersGrid;
            }
        }

        public GameObject LeaderCharacterHolder
        {
            get
            {
                return this.leaderCharacterHolder;
            }
        }

        void Start()
        {
        }

        void Update()
        {
        }

        /// <summary>
        /// 送られてきたEnemyUnitクラスを親のLaunchIESの方から渡される利用し
        /// 敵ユニットの情報を画面に反映させるイテレーター
        /// </summary>
        /// <returns>The initializer.</returns>
        /// <param name="enemyUnit">Enemy unit.</param>
        public IEnumerator GetInitializer(EnemyUnit enemyUnit)
        {
            this.enemyUnit = enemyUnit;

            // All slots are hidden first, so a reused cell keeps no icons from a previous unit.
            for (int i = 0; i < tokushuSprites.Length; i++)
            {
                tokushuSprites[i].SetActive(false);
            }
            
            int count = 0;
            this.enemyUnit.AbnomalStateAttacks.ForEach((AbnormalStateID abnormalStateID) => 
            {
                // Slots fill in the order of the attack list. Example: with 3 slots and 4 attacks,
                // the first three are shown and the fourth only logs a warning, because returning
                // from the lambda skips just that element.
                if (count >= tokushuSprites.Length)
                {
                    Debug.LogWarning(string.Format("This unit has too many abnormal state attacks. [id:{0}, name:{1}]", this.enemyUnit.ID, this.enemyUnit.Name));
                    return;
                }

                tokushuSprites[count].SetActive(true);
                UISprite[] sprites = tokushuSprites[count].GetComponentsInChildren<UISprite>();

                foreach (UISprite sprite in sprites)
                {
                    if (sprite.gameObject.name == "Tokushu")
                    {
                        // The sprite name is the numeric value of the abnormal state ID, so the
                        // shown sprite is the one named by that number.
                        sprite.spriteName = ((int)abnormalStateID).ToString();
                    }
                }
                count++;
            });
            
            nameLabel.text = this.enemyUnit.MainCharacter.Name;

            heiryokuLabel.text = this.enemyUnit.TotalEffectiveLife.ToString();

            // Logs the main character's BelongingTo value; nothing else here reads it.
            Debug.Log(this.enemyUnit.MainCharacter.BelongingTo);
			// Clan mark and clan label both come from the main character's clan.
			clanMark.SetClanMarkByClanID(this.enemyUnit.MainCharacter.Clan.ID);
            clanLabel.text = this.enemyUnit.MainCharacter.Clan.Name;

            // Ends without yielding, so a single MoveNext finishes the whole setup.
            yield break;
        }

    }
}
