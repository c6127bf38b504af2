/*
 * Create returns a job that, when run, builds a detail model from a rank-match character model,
 * plays a confirm sound, instantiates the character detail prefab under the visible UI root, and
 * initializes its controller.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Landetix.Model.RankMatch;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.CharacterDetail;
using Landetix.Model.CharacterDetail;
using TeldaRel;
using TeldaRel.Transaction;
using TeldaRel.DeAL;

namespace Landetix.GameComponent.RankMatch
{
    public class RmcShowCharacterDetailJobCreator
    {
        public IJob Create(IRmcCharacterModel characterModel, GameObject characterDetailPrefab, Action onCloseRankingUI = null)
        {
            IJob job = new Job(ShowCharacterDetail(characterModel, characterDetailPrefab, onCloseRankingUI), "RmcShowCharacterDetail");
            return job;
        }

        private IEnumerator ShowCharacterDetail(
            IRmcCharacterModel characterModel, GameObject characterDetailPrefab, Action onCloseRankingUI)
        {
            RmcCharacterDetailModelBuilder builder = new RmcCharacterDetailModelBuilder();

            ICharacterDetailModel characterDetailModel = builder.BuildByRmcCharacterModel(characterModel);

            Singleton<DeALAudio>.Instance.Play(
                "CommonUISE",
                "Okay");

            Transform parent = UIMisc.GetVisibleUITransform();
            GameObject go = NGUITools.AddChild(parent.gameObject, characterDetailPrefab);
            CharacterDetailController controller = go.GetComponent<CharacterDetailController>();
            controller.IsUnloadTexture = false;
            // The optional callback is forwarded through the controller's Closing event; when it
            // is null, closing triggers nothing here.
            controller.Closing += () =>
            {
                if (onCloseRankingUI != null)
                {
                    onCloseRankingUI();
                }
            };
            controller.Initialize(characterDetailModel, 0);
            
            // Everything happens in the first step; the job ends without waiting for the detail
            // screen to close.
            yield break;
        }
    }
}
