/*
 * Fills the NPC war field header once on Start. It finds the war field master entry for the
 * ancestor WarFieldController's field ID and builds the player's war field model from that entry's
 * scenario and ID. It then shows the title, the next area number and, when assigned, the battle
 * power widget.
 */
namespace Landetix.GameComponent.NPCWarField.Controller {
    using Landetix.Dao.MasterData;
    using Landetix.Dao.PlayerData;
    using Landetix.GameComponent.Common.UI;
    using Landetix.GameComponent.Common;
    using Landetix.Model.NPCWarField;
    using UnityEngine;
    
    public class NPCBattleHeaderController : GameBehaviour {
        
        [SerializeField]
        private UILabel title;
        
        [SerializeField]
        private UILabel areaName;
        
        [SerializeField]
        private UIBattlePower uiBattlePower;
        
        private void Start() {
            var warFieldController = this.transform.parent.GetComponentInParent<Landetix.GameComponent.NPCWarField.Controller.WarFieldController>();
            WarFieldMaster warFieldMaster = ((WarFieldMaster)(TeldaRel.Transaction.HeapManager.Get(typeof(WarFieldMaster).ToString())));
            WarFieldMasterEntry warFieldMasterEntry = ((WarFieldMasterEntry)(warFieldMaster.GetEntry(warFieldController.WarField.ID.ToString())));
            UserNPCWarFieldBuilder userNPCWarFieldBuilder = new UserNPCWarFieldBuilder();
            UserNPCWarFieldModel userNPCWarFieldModel = userNPCWarFieldBuilder.BuildByScenarioID(warFieldMasterEntry.ScenarioID, warFieldMasterEntry.ID);
            this.title.text = warFieldMasterEntry.Title;
            // Numbers above 9999 are shown as 9999+, so 10000 becomes 第9999+陣 while 9999 stays
            // 第9999陣.
            var nextAreaNum = userNPCWarFieldModel.userNPCWarFieldDataEntry.NextAreaNum.ToString();
            if((userNPCWarFieldModel.userNPCWarFieldDataEntry.NextAreaNum > 9999)) {
                nextAreaNum = (9999.ToString() + "+");
            }
            this.areaName.text = ("第" + nextAreaNum + "陣");
            // The battle power widget is optional; without it the header shows only the labels.
            if((this.uiBattlePower != null)) {
                this.uiBattlePower.Activate();
            }
        }
    }
}
