/*
 * Builds GiftBundleListModel objects from gift master IDs, from already built gifts, or from a
 * character ID. A master entry typed AchievementPrizes becomes its own AchievementPrizesModel,
 * filled from the player's stored achievement prizes. Every other entry becomes a gift in one
 * shared GiftModelList, which is added after all achievement bundles. Master data and player data
 * are fetched from HeapManager by type name.
 */
namespace Landetix.Model.Item
{
    using TeldaRel;
    using TeldaRel.Transaction;
    using Landetix.Dao.MasterData;
    using Landetix.Dao.MutableDao;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;
    using System;
    using System.Collections.Generic;

    public class GiftBundleListModelBuilder
    {
        public GiftBundleListModelBuilder()
        {
        }

        public GiftBundleListModel BuildByGiftID(uint giftID)
        {
            List<uint> giftIDList = new List<uint> { giftID };
            return BuildByGiftIDs(giftIDList);
        }

        public GiftBundleListModel BuildByGiftIDs(List<uint> giftIDs)
        {
            // Null or empty input returns null rather than an empty bundle list, and BuildByGifts
            // passes that null on when no gift carries an ID.
            if (giftIDs == null || giftIDs.Count == 0)
            {
                return null;
            }
            GiftMaster giftMasterDao = (GiftMaster)HeapManager.Get(typeof(GiftMaster).ToString());
            List<GiftMasterEntry> giftMasterList = giftMasterDao.FindByGiftIDs(giftIDs);
            List<AbstractGiftModel> gifts = new List<AbstractGiftModel>();
            GiftBundleListModel giftBundleListModel = new GiftBundleListModel();
            giftMasterList.ForEach(delegate (GiftMasterEntry giftMaster) {
                if (giftMaster.ItemTypeID == "AchievementPrizes")
                {
                    // A missing AchievementKey setting and a key with no stored prize entry both
                    // throw, naming the master ID or the key.
                    if (!giftMaster.GiftSettings.ContainsKey("AchievementKey"))
                    {
                        throw new KeyNotFoundException("AchievementKey is not found:" + giftMaster.ID);
                    }

                    string achievementKey = giftMaster.GiftSettings["AchievementKey"].ToString();
                    UserAchievementPrizeDao userAchievementPrizeDao = (UserAchievementPrizeDao)HeapManager.Get(typeof(UserAchievementPrizeDao).ToString());
                    UserAchievementPrizeDaoEntry achievementPrizeEntry = (UserAchievementPrizeDaoEntry)userAchievementPrizeDao.GetEntry(achievementKey);
                    
                    if (achievementPrizeEntry == null)
                    {
                        throw new KeyNotFoundException("no achievement key found:" + achievementKey);
                    }

                    List<AchievementPrizeGiftModel> achievementPrizeGiftModelList = new List<AchievementPrizeGiftModel>();
                    achievementPrizeEntry.Items.ForEach(delegate (Landetix.Dao.MutableDao.AchievementItem achievementItem) {
                        // Every prize receives the master entry's ID as its gift ID, so all prizes
                        // of one achievement share an ID.
                        achievementPrizeGiftModelList.Add(new AchievementPrizeGiftModel(achievementItem, giftMaster.ID));
                    });

                    giftBundleListModel.Add(new AchievementPrizesModel(achievementPrizeGiftModelList, achievementKey));
                }
                else
                {
                    gifts.Add(new GiftModelBuilder().BuildByGiftMaster(giftMaster));
                }
            });

            // The list is added only when some entry was not an achievement, so entries
            // [achievement A, plain gift, achievement B] give bundles A, B, then one list holding
            // the plain gift.
            if (gifts.Count > 0)
            {
                giftBundleListModel.Add(new GiftModelList(gifts));
            }

            return giftBundleListModel;
        }

        public GiftBundleListModel BuildByGifts(List<AbstractGiftModel> gifts)
        {
            HashSet<uint> giftIDSet = new HashSet<uint>();
            if (gifts != null)
            {
                gifts.ForEach(delegate (AbstractGiftModel gift) {
                    // Duplicate IDs collapse: gifts with IDs 5, 5 and 7 lead to a master lookup of
                    // 5 and 7, each once.
                    if (!giftIDSet.Contains(gift.GiftID))
                    {
                        if (gift.GiftID == 0)
                        {
                            // A zero ID aborts the whole build with an exception, even when every
                            // other gift is valid.
                            throw new Exception("Invalid gift for BuildByGifts. All gifts must have valid giftID.");
                        }
                        giftIDSet.Add(gift.GiftID);
                    }
                });
            }

            List<uint> giftIDs = new List<uint>(giftIDSet);

            return BuildByGiftIDs(giftIDs);
        }

        public GiftBundleListModel BuildByCharacterID(uint characterID)
        {
            // The single character gift is wrapped in one GiftModelList so it is handled like any
            // other bundle.
            AbstractGiftModel gift = new GiftModelBuilder().BuildByChracterID(characterID);
            List<AbstractGiftModel> listGift = new List<AbstractGiftModel>();
            listGift.Add(gift);
            GiftBundleListModel giftBundleListModel = new GiftBundleListModel();
            GiftModelList giftList = new GiftModelList(listGift);
            giftBundleListModel.Add(giftList);
            return giftBundleListModel;
        }
    }
}
