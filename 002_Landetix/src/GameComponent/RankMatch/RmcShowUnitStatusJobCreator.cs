/*
 * Builds a job that opens the unit status panel for a rank-match unit. Under a touch guard, the
 * coroutine instantiates the panel prefab from Resources under the visible UI root. It initializes
 * the panel's controller and wires two callbacks, then opens the panel a frame later. The
 * character list is built only when the dialog reports that it opened, and the caller's callback
 * runs when it closes.
 */
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.RankMatch.UnitStatus;
using Landetix.GameComponent.WarField.Model;
using Landetix.Model.RankMatch;
using Landetix.Model.RankMatch.UnitStatus;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// ユニットの詳細のジョブを生成する.
    /// </summary>
    public class RmcShowUnitStatusJobCreator
    {
        /// <summary>
        /// [Constructor].
        /// </summary>
        public RmcShowUnitStatusJobCreator()
        {
        }

        /// <summary>
        /// ジョブを生成する.
        /// </summary>
        /// <param name="onCloseUnitStatus">画面が閉じられた時点で呼ばれるコールバック</param>
        public IJob Create(IRmcUnitModel unitModel, Action onCloseUnitStatus = null)
        {
            IJob job = new Job(ShowUnitStatus(unitModel, onCloseUnitStatus), "RmcShowUnitStatus");
            return job;
        }

        private IEnumerator ShowUnitStatus(IRmcUnitModel unitModel, Action onCloseUnitStatus)
        {
            TouchGuardManager.Guard("RmcShowUnitStatusJobCreator.ShowUnitDetail");

            var UnitStatusPrefab = Resources.Load("Prefabs/RankMatch/UnitStatus/UnitStatusPanel", typeof(GameObject)) as GameObject;

            Transform parent = UIMisc.GetVisibleUITransform();

            // The panel is added as a child of the currently visible UI transform.
            var go  = NGUITools.AddChild(parent.gameObject, UnitStatusPrefab);
            var controller = go.GetComponent<UnitStatusController>();

            controller.Initialize();
            
            // The list is built when the dialog opens, from the unitModel captured here, and
            // passed with the unit's side index cast to uint.
            controller.OnDialogOpened = () =>
            {
                controller.Show(this.GetCharacterList(unitModel), (uint)unitModel.Side.GetIndex());
            };
            controller.OnDialogClosed = onCloseUnitStatus;

            // Open is called one frame after the panel is added and its callbacks are set.
            yield return null;
            controller.Open();

            TouchGuardManager.Unguard("RmcShowUnitStatusJobCreator.ShowUnitDetail");
        }

        /// <summary>
        /// ユニットのキャラクターリストを取得する.
        /// </summary>
        private List<ICharacter> GetCharacterList(IRmcUnitModel unitModel)
        {
            List<ICharacter> characters = new List<ICharacter>();

            Dictionary<byte, IRmcCharacterModel> charaList = unitModel.Characters;

            // Slot keys are dropped; the list follows the dictionary's enumeration order and holds
            // one wrapper per character.
            foreach (var pair in charaList)
            {
                characters.Add(new RmcWarFieldCharacterModel(pair.Value));
            }

            return characters;
        }
    }
}
