/*
 * Shows the enemy units of the NPC war field area where the attacking unit stands. On Start it
 * collects the enemy NonUserBase unit IDs of that area into EnemyUnitIdMap, builds the session
 * model and runs Play. Play fills the thumbnails, total life, abnormal-state icons, first rank
 * highlight and leader name from master data. ProcessOnClickRank later swaps the display to
 * another master unit of the same area, chosen by battle status and cached in selectedUnits. Both
 * paths use the same Update helpers, and each helper resets its widgets before drawing, so any
 * unit can replace the one shown before.
 */
namespace Landetix.GameComponent.NPCWarField.Controller {
    using Landetix.Dao.MasterData;
    using Landetix.Dao.PlayerData;
    using Landetix.GameComponent.Common;
    using Landetix.GameComponent.Character.Controller;
    using Landetix.Model.WarField;
    using Landetix.Model.NPCWarField;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using TeldaRel.Transaction;
    
    public class NPCBattleEnemyUnitController : GameBehaviour {
        
        /// <summary>
        /// One controller per enemy character slot; UpdateEnemyCharacterThumbnails hides the slots
        /// past the unit's character count.
        /// </summary>
        [SerializeField]
        private List<ListEnemyCharacterController> characterControllers;
        
        [SerializeField]
        private UISprite firstRankSprite;
        
        [SerializeField]
        private UISprite secondRankSprite;
        
        [SerializeField]
        private UISprite thirdRankSprite;
        
        /// <summary>
        /// Highlight widgets for the three rank buttons; UpdateActiveButton keeps at most one of
        /// them active.
        /// </summary>
        [SerializeField]
        private UIWidget firstRankActive;
        
        [SerializeField]
        private UIWidget secondRankActive;
        
        [SerializeField]
        private UIWidget thirdRankActive;
        
        [SerializeField]
        private UILabel sumOfLifeLabel;
        
        /// <summary>
        /// Only the first three entries are ever filled, so the list needs three frames whenever a
        /// unit has three or more abnormal-state attacks.
        /// </summary>
        [SerializeField]
        private List<UISprite> enemyAbnormalStatusFrames;
        
        [SerializeField]
        private UILabel enemyLeaderName;
        
        /// <summary>
        /// Units built by ProcessOnClickRank, keyed by the battle status value minus one, so a
        /// repeated click on the same rank reuses the unit.
        /// </summary>
        private Dictionary<int, EnemyUnit> selectedUnits;
        
        [HideInInspector]
        public Dictionary<int, uint> EnemyUnitIdMap = new Dictionary<int, uint>();
        
        /// <summary>
        /// Built in Initialize before Play starts; Play reads it to decide whether to show
        /// anything.
        /// </summary>
        public UserNPCWarFieldSessionModel SessionModel {
            get;
            private set;
        }
        
        /// <summary>
        /// Has no yield return, so the whole body runs inside the StartCoroutine call in
        /// Initialize. Any early exit leaves the red tint from Initialize on the slots and the
        /// panel unfilled.
        /// </summary>
        private IEnumerator Play() {
            if (!(this.SessionModel.HasSession)) {
                Debug.LogWarning("npc warfield session data is null");
                yield break;
            }
            if((this.SessionModel.BattleStatus == UserNPCWarFieldSessionDataEntry.BattleStatusType.None)) {
                Debug.LogWarning("npc warfield session data\'s battle status is invalid");
                yield break;
            }
            if(!(this.EnemyUnitIdMap.ContainsKey(0))) {
                Debug.LogWarning("npc warfield enemy unit is not found");
                yield break;
            }
            string touchGuardKey = "NPCBattleEnemyUnitController.Play";
            // Paired with the Unguard call at the end, which uses the same key.
            TouchGuardManager.Guard(touchGuardKey);
            // Resets each slot to its undefeated look, undoing the red tint applied in Initialize.
            foreach (var characterController in this.characterControllers) {
                characterController.transform.FindChild("CharaUnit/DefeatedIcon").gameObject.SetActive(false);
                characterController.transform.FindChild("CharaUnit/CharacterTexture").GetComponent<UITexture>().color = Color.white;
            }
            // Slot 0 exists here; Play leaves earlier if no side-2 NonUserBase unit was found in the area.
            uint currentEnemyUnitId = this.EnemyUnitIdMap[0];
            WarFieldEnemyUnitMaster enemyUnitMaster = ((WarFieldEnemyUnitMaster)(HeapManager.Get(typeof(WarFieldEnemyUnitMaster).ToString())));
            WarFieldEnemyUnitMasterEntry enemyUnitMasterEntry = ((WarFieldEnemyUnitMasterEntry)(enemyUnitMaster.GetEntry(currentEnemyUnitId.ToString())));
            EnemyUnit enemyUnit = new EnemyUnit(enemyUnitMasterEntry, false);
            // The unit shown here is not stored in selectedUnits, so a later click on the first
            // rank builds its own EnemyUnit from the sorted master list.
            this.UpdateActiveButton(UserNPCWarFieldSessionDataEntry.BattleStatusType.AttackReady);
            this.UpdateEnemyCharacterThumbnails(enemyUnit);
            this.UpdateSumOfLifeLabel(enemyUnit);
            this.UpdateEnemyAbnormalStatusIcon(this.enemyAbnormalStatusFrames, enemyUnit);
            // The leader name comes from the third enemy unit when the area has one, otherwise
            // from the first; with two enemy units, key 2 is absent and slot 0 is used.
            int index = this.EnemyUnitIdMap.ContainsKey(2)? 2 : 0;
            WarFieldEnemyUnitMasterEntry enemyThirdUnitMasterEntry = ((WarFieldEnemyUnitMasterEntry)(enemyUnitMaster.GetEntry(this.EnemyUnitIdMap[index].ToString())));
            EnemyUnit enemyThirdUnit = new EnemyUnit(enemyThirdUnitMasterEntry, false);
            this.enemyLeaderName.text = (enemyThirdUnit.MainCharacter.Name + "軍");
            TouchGuardManager.Unguard(touchGuardKey);
            yield break;
        }
        
        private void Start() {
            this.Initialize();
        }
        
        private void Initialize() {
            // Searches the parent and its ancestors, so a WarFieldController must sit on one of
            // them.
            var warfieldController = this.transform.parent.GetComponentInParent<WarFieldController>();
            List<Landetix.GameComponent.NPCWarField.Model.IUnit> units = warfieldController.WarField.NPCAreas.GetAreaByID(warfieldController.WarField.AttackingUnit.CurrentArea.ID).GetAlignedUnits();
            var indexRef = 0;
            // Only enemy-side NonUserBase units get a key, and indexRef advances only for them.
            // Example: units [ally, enemy NonUserBase A, enemy of another type, enemy NonUserBase
            // B] give {0: A's ID, 1: B's ID}.
            units.ForEach(delegate(NPCWarField.Model.IUnit unit) {
                if ((unit.Side == Model.WarFieldSide.Enemy)) {
                    var blueUnit = (unit as NPCWarField.Model.Unit.NonUserBase);
                    if((blueUnit != null)) {
                        this.EnemyUnitIdMap.Add(indexRef, blueUnit.EnemeyUnitID);
                        indexRef++;
                    }
                }
            });
            foreach (var c in this.characterControllers) {
                c.transform.FindChild("CharaUnit/CharacterTexture").GetComponent<UITexture>().color = Color.red;
            }
            this.SessionModel = new UserNPCWarFieldSessionModelBuilder().Build();
            this.selectedUnits = new Dictionary<int, EnemyUnit>();
            // Runs after EnemyUnitIdMap and SessionModel are set, since Play reads both.
            this.StartCoroutine(this.Play());
        }
        
        private void UpdateEnemyCharacterThumbnails(EnemyUnit enemyUnit) {
            this.characterControllers.ForEach(delegate(ListEnemyCharacterController instance) {
                instance.gameObject.SetActive(true);
            });
            // Example: with five controllers and a three-character unit, slots 0 to 2 load
            // characters 0 to 2 and slots 3 and 4 are hidden.
            foreach (ListEnemyCharacterController instance in characterControllers) {
                int index = characterControllers.IndexOf(instance);
                if((index > (enemyUnit.Characters.Count - 1))) {
                    instance.gameObject.SetActive(false);
                }
                else {
                    EnemyCharacter enemyCharacter = enemyUnit.Characters[index];
                    // Each slot loads through its own coroutine, so thumbnails may finish after
                    // this method returns.
                    StartCoroutine(instance.GetInitializer(TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache, enemyCharacter));
                }
            }
        }
        
        private void UpdateSumOfLifeLabel(EnemyUnit enemyUnit) {
            this.sumOfLifeLabel.text = enemyUnit.TotalEffectiveLife.ToString();
        }
        
        // <summary>
        // 指定された部隊に対応する状態異常アイコンを表示する
        // </summary>
        private void UpdateEnemyAbnormalStatusIcon(List<UISprite> enemyAbnormalStatusFrames, EnemyUnit enemyUnit) {
            // Clears every frame first, so icons from the unit shown before do not remain.
            enemyAbnormalStatusFrames.ForEach(delegate(UISprite sprite) {
                sprite.spriteName = string.Empty;
                sprite.transform.parent.gameObject.SetActive(false);
            });
            var abnomalStateAttackIds = enemyUnit.AbnomalStateAttacks;
            if((abnomalStateAttackIds.Count == 0)) {
                return;
            }
            if((0 < abnomalStateAttackIds.Count)) {
                enemyAbnormalStatusFrames[0].transform.parent.gameObject.SetActive(true);
                var abNormalStateId = ((int)(abnomalStateAttackIds[0]));
                // The sprite name is the state ID padded to two digits: ID 3 gives status_frame03,
                // ID 12 gives status_frame12.
                enemyAbnormalStatusFrames[0].spriteName = ("status_frame" + abNormalStateId.ToString().PadLeft(2, '0'));
            }
            if((1 < abnomalStateAttackIds.Count)) {
                enemyAbnormalStatusFrames[1].transform.parent.gameObject.SetActive(true);
                var abNormalStateId = ((int)(abnomalStateAttackIds[1]));
                enemyAbnormalStatusFrames[1].spriteName = ("status_frame" + abNormalStateId.ToString().PadLeft(2, '0'));
            }
            if((2 < abnomalStateAttackIds.Count)) {
                enemyAbnormalStatusFrames[2].transform.parent.gameObject.SetActive(true);
                var abNormalStateId = ((int)(abnomalStateAttackIds[2]));
                enemyAbnormalStatusFrames[2].spriteName = ("status_frame" + abNormalStateId.ToString().PadLeft(2, '0'));
            }
        }

        /// <summary>
        /// Hides all three highlights, then shows one. None and AttackReady map to the first rank,
        /// ThirdAttackReady to the second and FinalAttackReady to the third; any other status logs
        /// a warning and leaves all three hidden.
        /// </summary>
        private void UpdateActiveButton(UserNPCWarFieldSessionDataEntry.BattleStatusType battleStatus) {
            this.firstRankActive.gameObject.SetActive(false);
            this.secondRankActive.gameObject.SetActive(false);
            this.thirdRankActive.gameObject.SetActive(false);
            if((battleStatus == UserNPCWarFieldSessionDataEntry.BattleStatusType.None) || (battleStatus == UserNPCWarFieldSessionDataEntry.BattleStatusType.AttackReady)) {
                this.firstRankActive.gameObject.SetActive(true);
            }
            else {
                if((battleStatus == UserNPCWarFieldSessionDataEntry.BattleStatusType.ThirdAttackReady)) {
                    this.secondRankActive.gameObject.SetActive(true);
                }
                else {
                    if((battleStatus == UserNPCWarFieldSessionDataEntry.BattleStatusType.FinalAttackReady)) {
                        this.thirdRankActive.gameObject.SetActive(true);
                    }
                    else {
                        Debug.LogWarning("invalid battleStatus");
                    }
                }
            }
        }
        
        /// <summary>
        /// Shows the master enemy unit that matches the clicked rank. Candidates are this war
        /// field's units in the area of the current battle's attacking unit, sorted by ascending
        /// UnitID. The status value minus one picks the position, so a status with value 2 selects
        /// the second-lowest UnitID. With no candidates nothing changes.
        /// </summary>
        public void ProcessOnClickRank(UserNPCWarFieldSessionDataEntry.BattleStatusType battleStatus) {
            WarFieldEnemyUnitMaster warFieldEnemyUnitMaster = ((WarFieldEnemyUnitMaster)(HeapManager.Get(typeof(WarFieldEnemyUnitMaster).ToString())));
            WarFieldController warFieldController = this.transform.parent.GetComponentInParent<WarFieldController>();
            List<WarFieldEnemyUnitMasterEntry> unitList = warFieldEnemyUnitMaster.FindAllByWarFieldID(warFieldController.WarField.ID).FindAll(delegate(WarFieldEnemyUnitMasterEntry instance) {
                return instance.WarFieldAreaID == warFieldController.WarField.CurrentBattle.AttackingUnit.CurrentArea.ID;
            });
            unitList.Sort(delegate(WarFieldEnemyUnitMasterEntry x, WarFieldEnemyUnitMasterEntry y) {
                return x.UnitID - y.UnitID;
            });
            if((unitList.Count > 0)) {
                EnemyUnit unit;
                int index = (((int)(battleStatus)) - 1);
                if(this.selectedUnits.ContainsKey(index)) {
                    unit = this.selectedUnits[index];
                }
                else {
                    // Built once per position and cached, so later clicks reuse the same EnemyUnit
                    // instance.
                    unit = new EnemyUnit(unitList[index], false);
                    this.selectedUnits.Add(index, unit);
                }
                this.UpdateEnemyCharacterThumbnails(unit);
                this.UpdateSumOfLifeLabel(unit);
                this.UpdateEnemyAbnormalStatusIcon(this.enemyAbnormalStatusFrames, unit);
                this.UpdateActiveButton(battleStatus);
            }
        }
    }
}
