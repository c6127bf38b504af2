/*
 * Fills one enemy-unit cell from an EnemyUnit. GetInitializer shows one trait icon per entry of
 * AbnomalStateAttacks, then sets the name, heiryoku, clan mark and clan name, and toggles the
 * main-unit, main-character, capture, rare and probabilistic markers. The enumerator does all its
 * work on its first MoveNext and then ends, so a builder can collect it with other initializers
 * and run them together. SubCharactersGrid and LeaderCharacterHolder expose the parents under
 * which a builder places character views.
 */
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.WarField;
using Landetix.Model.WarField;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap.EnemyUnitsDetail
{
    public class EnemyUnitsCellController : GameBehaviour
    {
        private EnemyUnit enemyUnit;

        [SerializeField]
        private GameObject[] tokushuSprites;

        [SerializeField]
        private UILabel nameLabel;

        [SerializeField]
        private UILabel heiryokuLabel;

        [SerializeField]
        private ClanMark clanMark;

        [SerializeField]
        private UILabel clanLabel;

        [SerializeField]
        private GameObject subCharactersGrid;

        public GameObject SubCharactersGrid
        {
            get { return this.subCharactersGrid; }
        }

        [SerializeField]
        private GameObject mainUnitLabel;

        [SerializeField]
        private GameObject mainCharacterLabel;

        [SerializeField]
        private GameObject captureLabel;

        [SerializeField]
        private GameObject rareLabel;

        [SerializeField]
        private GameObject probabilisticLabel;

        [SerializeField]
        private Animation rareBlinkAnimation;

        [SerializeField]
        private GameObject leaderCharacterHolder;
        public GameObject LeaderCharacterHolder
        {
            get { return this.leaderCharacterHolder; }
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        public IEnumerator GetInitializer(EnemyUnit enemyUnit)
        {
            this.enemyUnit = enemyUnit;

            // Every tokushu slot is hidden first, so slots left over from a unit with more traits
            // do not stay visible.
            foreach (var sprite in tokushuSprites)
            {
                sprite.SetActive(false);
            }
            var count = 0;

            this.enemyUnit.AbnomalStateAttacks.ForEach(
                abnormalStateID =>
                {
                    // Traits beyond the number of slots are logged and skipped. For example, with
                    // 3 slots and 5 entries, slots 0 to 2 are filled and each of the last two
                    // entries logs a warning, because count is not incremented.
                    if (count >= tokushuSprites.Length)
                    {
                        Debug.LogWarning(
                            string.Format("This unit has too many abnormal state attacks. [id:{0}, name:{1}]",
                                this.enemyUnit.ID,
                                this.enemyUnit.Name)
                        );
                        return;
                    }
                    tokushuSprites[count].SetActive(true);
                    var trait = tokushuSprites[count].GetComponentsInChildren<UISprite>();

                    foreach (var traitSprite in trait)
                    {
                        // Only the child sprite named "Tokushu" is changed, and its sprite name is
                        // the numeric value of the ID, so ID 4 selects sprite "4".
                        if (traitSprite.gameObject.name == "Tokushu")
                        {
                            traitSprite.spriteName = ((int)abnormalStateID).ToString();
                        }
                    }

                    count++;
                }
            );

            this.nameLabel.text = this.enemyUnit.MainCharacter.Name;
            this.heiryokuLabel.text = this.enemyUnit.TotalEffectiveLife.ToString();
            Debug.Log(this.enemyUnit.MainCharacter.BelongingTo);
            // クラン紋章差し込み
            this.clanMark.SetClanMarkByClanID(this.enemyUnit.MainCharacter.Clan.ID);
            this.clanLabel.text = this.enemyUnit.MainCharacter.Clan.Name;
            // Exactly one of the main-unit and main-character labels is shown, chosen by
            // IsMainUnit.
            this.mainUnitLabel.SetActive(this.enemyUnit.IsMainUnit);
            this.mainCharacterLabel.SetActive(!this.enemyUnit.IsMainUnit);
            this.captureLabel.SetActive(this.enemyUnit.MainCharacter.Capturable);

            if (this.enemyUnit.IsRare)
            {
                this.rareLabel.SetActive(true);
                // Sets the blink clip to loop so the rare frame keeps blinking instead of stopping
                // after one pass.
                this.rareBlinkAnimation["FrameBlink"].wrapMode = WrapMode.Loop;
                this.rareBlinkAnimation.Play("FrameBlink");
            }
            else
            {
                this.rareLabel.SetActive(false);
            }
            // The probabilistic marker shows only for non-rare units, so a rare unit never
            // displays both markers.
            this.probabilisticLabel.SetActive(this.enemyUnit.IsProbabilistic && !this.enemyUnit.IsRare);
            yield break;
        }
    }
}
