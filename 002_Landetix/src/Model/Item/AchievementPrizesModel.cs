/*
 * Groups all prizes of one achievement into a single bundle, so they are given together and the
 * achievement key is claimed afterwards. The gift-list and first-gift accessors expose the prizes
 * to callers that treat every bundle alike.
 */
namespace Landetix.Model.Item
{
    using TeldaRel;
    using TeldaRel.Transaction;
    using Landetix.Dao.MutableDao;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;
    using System.Collections.Generic;

    public class AchievementPrizesModel : IGiftBundleModel
    {
        private List<AchievementPrizeGiftModel> achievementPrizeGift;
        private string achievementKey;

        public AchievementPrizesModel(List<AchievementPrizeGiftModel> achievementPrizeGift, string achievementKey)
        {
            this.achievementPrizeGift = achievementPrizeGift;
            this.achievementKey = achievementKey;
        }

        public override string ToString()
        {
            // Each prize is appended with an "AchievementItem:" prefix and no separator, and an
            // empty list yields an empty string.
            string achievementItemsString = string.Empty;
            this.achievementPrizeGift.ForEach(delegate (AchievementPrizeGiftModel prizeGift) {
                achievementItemsString = achievementItemsString + "AchievementItem:" + prizeGift.ToString();
            });
            return achievementItemsString;
        }

        public List<AbstractGiftModel> GetGiftList()
        {
            // Copies the prizes into a new list typed as the base class, so callers can add to it
            // without changing this bundle's own list.
            List<AbstractGiftModel> achievementPrizeGiftList = new List<AbstractGiftModel>();
            this.achievementPrizeGift.ForEach(delegate (AchievementPrizeGiftModel prizeGift) {
                achievementPrizeGiftList.Add(prizeGift);
            });
            return achievementPrizeGiftList;
        }

        /// <summary>
        /// Every prize is given, then the key is claimed; an empty list makes
        /// GetFirstGiftModel return null and this call throw before the claim.
        /// </summary>
        public void Give()
        {
            this.GetFirstGiftModel().Give();
            // Starting at 1 skips the prize already given through GetFirstGiftModel, so each prize
            // is given once, in list order.
            for (int i = 1; i < this.achievementPrizeGift.Count; i++)
            {
                this.achievementPrizeGift[i].Give();
            }
            ClaimAchievementKeyDao.ClaimAchievement(this.achievementKey);
        }

        public AbstractGiftModel GetFirstGiftModel()
        {
            // Returning null on an empty list lets callers detect an achievement with no prizes.
            if (this.achievementPrizeGift.Count == 0)
            {
                return null;
            }
            return this.achievementPrizeGift[0];
        }
    }
}
