/*
 * Gives the reward detail UI a null-safe view of a WarFieldModel's loot candidates and its
 * first-clear and first S-clear rewards. The Has methods are built on the getters, and each getter
 * returns an empty list or null when the model has no reward data.
 */
using System.Collections.Generic;

using Landetix.Model.WarField;
using Landetix.Model.Item;

namespace Landetix.Model.WorldMap.RewardDetail
{
    public class WarFieldRewardDetailViewModel
    {
        WarFieldModel warFieldModel;

        public WarFieldRewardDetailViewModel(WarFieldModel warFieldModel)
        {
            this.warFieldModel = warFieldModel;
        }

        /// <summary>
        /// Builds a new list on every read, so HasLootCandidates does that work once per call as
        /// well.
        /// </summary>
        public List<AbstractGiftModel> LootCandidates
        {
            get
            {
                if (warFieldModel.LootCandidates == null)
                {
                    return new List<AbstractGiftModel>();
                }
                return warFieldModel.LootCandidates.GetGiftList();
            }
        }

        public bool HasLootCandidates()
        {
            return LootCandidates.Count > 0;
        }

        public bool HasFirstClearReward()
        {
            return WarFieldFirstClearRewardGift != null;
        }

        public bool HasFirstSClearReward()
        {
            return WarFieldFirstSClearRewardGift != null;
        }

        /// <summary>
        /// Only the first gift of the first-clear reward is shown. A missing reward gives null,
        /// which makes HasFirstClearReward false.
        /// </summary>
        public AbstractGiftModel WarFieldFirstClearRewardGift
        {
            get
            {
                if (warFieldModel.FirstTimeClearReward == null)
                {
                    return null;
                }
                return warFieldModel.FirstTimeClearReward.GetFirstGiftModel();
            }
        }

        public AbstractGiftModel WarFieldFirstSClearRewardGift
        {
            get
            {
                if (warFieldModel.FirstTimeSClearReward == null)
                {
                    return null;
                }
                return warFieldModel.FirstTimeSClearReward.GetFirstGiftModel();
            }
        }

        public bool IsReceivedWarFieldFirstSClearReward()
        {
            return warFieldModel.ReceivedFirstTimeSclearReward;
        }

        /// <summary>
        /// Answered from the war field's cleared flag, not from a separate received flag like the
        /// one the S-clear reward uses.
        /// </summary>
        public bool IsReceivedWarFieldFirstClearReward()
        {
            return warFieldModel.IsCleared;
        }
    }
}
