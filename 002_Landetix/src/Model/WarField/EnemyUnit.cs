/*
 * Builds the model of one enemy unit on a war field from its unit set content and the master data,
 * and answers questions about it for the rest of the war field code. The constructor looks up each
 * slot's enemy ID in the enemy master. It then creates one EnemyCharacter per filled slot in
 * ascending slot order, marks the slot-1 character as the main one, shares character type effects
 * across the unit and checks the war field's events for this unit. After that, most properties
 * read straight from the unit master entry or add up values over the characters. Of the unit's own
 * values, only WarFieldAreaID can be set from outside.
 */
using System;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using UnityEngine;
using Landetix.Model.Character.Trait;
using Landetix.Model.Character.CharacterType;

namespace Landetix.Model.WarField {
    public class EnemyUnit {
        /// <summary>
        /// Shortcut from a bare unit master entry. The unit ID and initial area come from the
        /// master, BossFlg == 1 becomes IsMainUnit, and the two remaining content arguments are
        /// null.
        /// </summary>
        public EnemyUnit(WarFieldEnemyUnitMasterEntry warFieldEnemyUnitMaster, bool isProbabilistic = false) :
            this(new WarFieldEnemyUnitSet.ContentEnemyUnit(warFieldEnemyUnitMaster.UnitID, warFieldEnemyUnitMaster, warFieldEnemyUnitMaster.BossFlg == 1, warFieldEnemyUnitMaster.WarFieldAreaID, null, null), isProbabilistic) {
        }

        /// <summary>
        /// EnemyUnitのコンストラクタ
        /// </summary>
        /// <param name="enemyUnitSetContent">エネミーユニットのセットコンテンツ</param>
        /// <param name="isProbabilistic">エネミーユニットが確率出現であるか true 確率出現、 false 確率出現ではない</param>
        /// <param name="parameterBoostSettings">ユーザのエネミーパラメータの上昇設定</param>
        public EnemyUnit(WarFieldEnemyUnitSet.ContentEnemyUnit enemyUnitSetContent,
            bool isProbabilistic = false,
            List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings = null) {
            // Kept because ID, IsRare, IsHidden, Side and MoveType read from this entry on every
            // access instead of copying its values.
            warFieldEnemyUnitMaster = enemyUnitSetContent.EnemyUnitMaster;

            // ユニットが持つ情報の設定
            this.UnitID = enemyUnitSetContent.UnitID;
            this.IsMainUnit = enemyUnitSetContent.IsMainUnit;
            this.warFieldAreaID = enemyUnitSetContent.InitialAreaID;
            IsProbabilistic = isProbabilistic;

            // スロットの設定
            List<uint> warFieldEnemyIDs = new List<uint>();
            // The same slot list drives two passes. The first only gathers IDs so the enemy master
            // is queried once for all slots. Zero IDs are gathered here too, but the second pass
            // skips them.
            List<byte> slotIDs = enemyUnitSetContent.SlotIDs;
            slotIDs.ForEach((byte slotID) => {
                WarFieldEnemyUnitSet.ContentEnemy enemyContent = enemyUnitSetContent.GetEnemy(slotID);
                if (enemyContent != null) {
                    warFieldEnemyIDs.Add(enemyContent.ID);
                }
            });
            WarFieldEnemyMaster warFieldEnemyMaster = HeapManager.Get(typeof(WarFieldEnemyMaster).ToString()) as WarFieldEnemyMaster;
            List<WarFieldEnemyMasterEntry> warFieldEnemyMasterList = warFieldEnemyMaster.FindAllByIDs(warFieldEnemyIDs);
            Dictionary<uint, WarFieldEnemyMasterEntry> warFieldEnemyMasterMap = new Dictionary<uint, WarFieldEnemyMasterEntry>();
            warFieldEnemyMasterList.ForEach((WarFieldEnemyMasterEntry each) => {
                // Dictionary.Add throws if the returned list holds the same ID twice.
                warFieldEnemyMasterMap.Add(each.ID, each);
            });
            List<EnemyCharacter> characters = new List<EnemyCharacter>();
            foreach (byte slotID in slotIDs) {
                WarFieldEnemyUnitSet.ContentEnemy enemyContent = enemyUnitSetContent.GetEnemy(slotID);
                if (enemyContent == null) {
                    continue;
                }
                // A zero ID gives no character even though the slot exists.
                if (enemyContent.ID == 0) {
                    continue;
                }
                uint warFieldEnemyID = enemyContent.ID;
                // An ID with no master entry stops construction with an exception that carries the
                // unit master ID, the slot and the enemy ID.
                if (!warFieldEnemyMasterMap.ContainsKey(warFieldEnemyID)) {
                    throw new Exception(string.Format("WarFieldEnemyID:{2} at Enemy[{1}] of WarFieldEnemyUnitMaster:{0} not exists.", warFieldEnemyID, slotID, warFieldEnemyUnitMaster.ID));
                }
                WarFieldEnemyMasterEntry enemyMasterEntry = warFieldEnemyMasterMap[warFieldEnemyID];
                EnemyCharacter character = new EnemyCharacter(enemyMasterEntry, warFieldEnemyUnitMaster.ID, this.UnitID, slotID, enemyContent, parameterBoostSettings);
                characters.Add(character);
                // Name and SubCharacters depend on this assignment. A unit without a slot-1
                // character leaves MainCharacter null.
                if (character.SlotID == 1) {
                    MainCharacter = character;
                }
            }
            // SlotIdが昇順になるよう、リストをソートする
            characters.Sort((EnemyCharacter a, EnemyCharacter b) => a.SlotID - b.SlotID);
            this.characters = characters;
            // Must run after this.characters is assigned, because it walks that list.
            this.UpdateCharacterTypeEffects();
            // 陣営変更イベントの対象ユニットか判定する
            this.IsChangedSideUnit = false;
            WarFieldEventMaster warFieldEventMaster = HeapManager.Get(typeof(WarFieldEventMaster).ToString()) as WarFieldEventMaster;
            List<WarFieldEventMasterEntry> warFieldEventMasterEntries = warFieldEventMaster.FindByWarFieldID(warFieldEnemyUnitMaster.WarFieldID);
            warFieldEventMasterEntries.ForEach((WarFieldEventMasterEntry eventEntry) => {
                // Only events of type 501 whose WarFieldEnemyUnitID equals this unit's master ID
                // set the flag. Any other event leaves it as it is.
                if (eventEntry.Type != 501u) {
                    return;
                }
                if (eventEntry.WarFieldEnemyUnitID == this.ID) {
                    this.IsChangedSideUnit = true;
                }
            });
        }

        /// <summary>
        /// Sorted by SlotID and exposed to callers only through copies.
        /// </summary>
        List<EnemyCharacter> characters;
        WarFieldEnemyUnitMasterEntry warFieldEnemyUnitMaster;
        uint warFieldAreaID;

        public uint ID {
            get {
                return warFieldEnemyUnitMaster.ID;
            }
        }

        public List<EnemyCharacter> Characters {
            get {
                // Returns a shallow copy, so callers can add or remove entries without touching
                // the unit's list. The EnemyCharacter objects themselves are shared.
                return new List<EnemyCharacter>(characters);
            }
        }

        public bool IsRare {
            get {
                return warFieldEnemyUnitMaster.RareFlg == 1;
            }
        }

        public bool IsProbabilistic {
            get;
            private set;
        }

        public bool IsMainUnit {
            get;
            private set;
        }

        public bool IsHidden {
            get {
                return warFieldEnemyUnitMaster.HideFlg == 1;
            }
        }

        public bool IsChangedSideUnit {
            get;
            private set;
        }

        public EnemyCharacter MainCharacter {
            get;
            private set;
        }

        public List<EnemyCharacter> SubCharacters {
            get {
                // Every character other than MainCharacter, in slot order. When MainCharacter is
                // null, all characters qualify.
                return new List<EnemyCharacter>(characters.FindAll((EnemyCharacter character) => character != MainCharacter));
            }
        }

        public uint Side {
            get {
                return warFieldEnemyUnitMaster.Side;
            }
        }

        public byte UnitID {
            get;
            private set;
        }

        public string Name {
            get {
                return MainCharacter.Name;
            }
        }

        /// <summary>
        /// Starts at the content's initial area and is the one value here that callers can change
        /// afterwards.
        /// </summary>
        public uint WarFieldAreaID {
            get {
                return warFieldAreaID;
            }
            set {
                warFieldAreaID = value;
            }
        }

        public uint MoveType {
            get {
                return warFieldEnemyUnitMaster.MoveType;
            }
        }

        public uint TotalMaxLife {
            get {
                uint total = 0;
                // Sum of each character's MaxLife, for example 1200 + 800 + 500 = 2500. Being a
                // uint sum, it wraps instead of throwing in an unchecked context.
                characters.ForEach(each => total += each.MaxLife);
                return total;
            }
        }

        public uint TotalEffectiveLife {
            get {
                uint total = 0;
                // Same summation over EffectiveLife, recomputed on each access.
                characters.ForEach(each => total += each.EffectiveLife);
                return total;
            }
        }

        public List<AbnormalStateID> AbnomalStateAttacks {
            get {
                // Merges the attack states of all characters without duplicates and returns them
                // sorted by numeric value. For example, characters with [3, 1] and [1, 5] yield
                // [1, 3, 5]. A new list is built on each access.
                HashSet<int> abnormalStateIDSet = new HashSet<int>();
                characters.ForEach((EnemyCharacter character) => {
                    character.AbnomalStateAttacks.ForEach((AbnormalStateID abnormalStateID) => {
                        if (!abnormalStateIDSet.Contains((int)abnormalStateID)) {
                            abnormalStateIDSet.Add((int)abnormalStateID);
                        }
                    });
                });
                int[] abnormalStateIDs = new int[abnormalStateIDSet.Count];
                abnormalStateIDSet.CopyTo(abnormalStateIDs);
                Array.Sort<int>(abnormalStateIDs, (int a, int b) => {
                    return a - b;
                });
                List<AbnormalStateID> abnormalStateIDList = new List<AbnormalStateID>();
                Array.ForEach<int>(abnormalStateIDs, (int abnormalStateID) => {
                    abnormalStateIDList.Add((AbnormalStateID)abnormalStateID);
                });
                return abnormalStateIDList;
            }
        }

        /// <summary>
        /// Collects the basic effects of every character type in the unit and gives the same list
        /// to every character, so each character sees the effects of all unit members. A character
        /// with type ID 0 adds nothing but still receives the list. Two characters of the same type
        /// add that type's effects twice.
        /// </summary>
        public void UpdateCharacterTypeEffects() {
            IList<ICharacterTypeEffect> characterTypeEffects = new List<ICharacterTypeEffect>();
            CharacterTypeBuilder characterTypeBuilder = new CharacterTypeBuilder();
            foreach (EnemyCharacter character in characters) {
                if (character.CharacterTypeID == 0) {
                    continue;
                }
                var characterTypeModel = characterTypeBuilder.BuildByID(character.CharacterTypeID);
                foreach (var characterTypeEffect in characterTypeModel.BasicEffects) {
                    characterTypeEffects.Add(characterTypeEffect);
                }
            }

            foreach (EnemyCharacter character in characters) {
                // One list instance is shared by all characters, so a change made through one
                // character's model shows up for every character.
                character.CharacterTypeEffectApplicationModel.CharacterTypeEffects = characterTypeEffects;
            }
        }

        /// <summary>
        /// Includes Name, so it needs MainCharacter to be set. It also rebuilds
        /// AbnomalStateAttacks.
        /// </summary>
        public override string ToString() {
            List<string> characterStrs = new List<string>();
            characters.ForEach(character => {
                characterStrs.Add(character.ToString());
            });
            string characterArrayString = "[ " + String.Join(", ", characterStrs.ToArray()) + " ]";

            List<string> abnomalStateAttackStrs = new List<string>();
            AbnomalStateAttacks.ForEach(abnormalStateID => {
                abnomalStateAttackStrs.Add(abnormalStateID.ToString());
            });
            string abnomalStateAttackArrayString = "[ " + String.Join(", ", abnomalStateAttackStrs.ToArray()) + " ]";

            return string.Format("[EnemyUnit: ID={0}, Side={1}, UnitID={2}, Name={3}, IsMainUnit={4}, IsHidden={5}, IsRare={6}, IsProbabilistic={7}, IsChangedSideUnit={8}, TotalMaxLife={9}, AbnomalStateAttacks={10}, Characters={11}, WarFieldAreaID={12}, MoveType={13}]", ID, Side, UnitID, Name, IsMainUnit, IsHidden, IsRare, IsProbabilistic, IsChangedSideUnit, TotalMaxLife, abnomalStateAttackArrayString, characterArrayString, WarFieldAreaID, MoveType);
        }
    }
}
