/*
 * Runs the retire dialog of an NPC war field: it shows the rewards for clearing the next area and
 * lets the player either retire from the battle or close the dialog. Initialize reads the war
 * field's master entry and the user's NPC war field record, and stores the skip button controller,
 * war field and close callback that the buttons use later.
 */
using System;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Model.NPCWarField;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    public class NPCRetireDialog : FullScreenDialogBase
    {
        [SerializeField] private NPCBattleAreaRewardController areaRewardController;
        [SerializeField] private UILabel rewardTitle;

        /// <summary>
        /// Starts with an empty handler so it can be raised even when nothing is subscribed.
        /// </summary>
        public event Action RetireEvent = () => { };
        private IWarField warField;
        private NPCBattleSkipButtonController skipButtonController;
        private UserNPCWarFieldModel userNPCWarFieldModel;

        private Action closeAction;

        /// <summary>
        /// The master entry is found by the war field ID as a string and used to build the user's
        /// record by scenario ID and entry ID. The reward title is only set when that record
        /// exists.
        /// </summary>
        public void Initialize(WarFieldController warFieldController, Action onClickCloseAction)
        {
            var warFieldMaster = (WarFieldMaster)TeldaRel.Transaction.HeapManager.Get(typeof(WarFieldMaster).ToString());
            var entry = (WarFieldMasterEntry)warFieldMaster.GetEntry(warFieldController.WarField.ID.ToString());
            var builder = new Landetix.Model.NPCWarField.UserNPCWarFieldBuilder();

            userNPCWarFieldModel = builder.BuildByScenarioID(entry.ScenarioID, entry.ID);

            if (userNPCWarFieldModel != null)
            {
                rewardTitle.text = "第" + userNPCWarFieldModel.userNPCWarFieldDataEntry.NextAreaNum + "陣 クリア報酬";
            }

            skipButtonController = warFieldController.UIRootController.NPCHudController.SkipButtonController;
            warField = warFieldController.WarField;
            areaRewardController.Initialize(warFieldController);
            closeAction = onClickCloseAction;
        }

        public override void Open()
        {
            base.Open();
        }

        /// <summary>
        /// Closes the dialog first, then runs the close callback given to Initialize if one was
        /// given.
        /// </summary>
        public void OnClickCloseButton()
        {
            this.Close();
            if (closeAction != null)
            {
                closeAction();
            }
        }

        /// <summary>
        /// Retires on the war field, raises RetireEvent, and sets the skip button icon from the
        /// record's IsSkipBattle before closing, in that order.
        /// </summary>
        public void OnClickRetireButton()
        {
            warField.RetireBattle();
            RetireEvent();
            skipButtonController.ChangeIcon(userNPCWarFieldModel.userNPCWarFieldDataEntry.IsSkipBattle);
            this.Close();
        }

        /// <summary>
        /// The back key behaves like the close button.
        /// </summary>
        public override void Back()
        {
            OnClickCloseButton();
        }
    }
}
