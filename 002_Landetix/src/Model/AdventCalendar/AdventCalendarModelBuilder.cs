/*
 * Builds the advent calendar models from two master tables and the player record table. Opening
 * campaigns are chosen by comparing their inclusive open and close times with the current Unix
 * time. For each campaign and each of its areas, a matching player record is looked up, or created
 * and inserted when absent, before the models are wired together. Calling a build method can
 * therefore add rows to the player record store.
 */
using TeldaRel.Transaction;

using System.Collections.Generic;

using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.AdventCalendar
{
    using Dao = TeldaRel.Transaction.Dao;

    public class AdventCalendarModelBuilder
    {
        // データベース上IDが0始まりのエリアを、アドベントカレンダーのトップページのデータだと判定する
        public const uint CampaignAreaID = 0;

        private AdventCampaignMaster campaignMasterDao;
        private AdventAreaMaster areaMasterDao;

        private UserAdventCalendarData userDataDao;

        public AdventCalendarModelBuilder()
        {
            // The masters come from HeapManager by type name; with `as`, a missing or wrong-typed
            // object becomes null and fails later when the dao is used.
            this.campaignMasterDao = HeapManager.Get(typeof(AdventCampaignMaster).ToString()) as AdventCampaignMaster;
            this.areaMasterDao = HeapManager.Get(typeof(AdventAreaMaster).ToString()) as AdventAreaMaster;

            this.userDataDao = Dao.GetInstance<UserAdventCalendarData>();
        }

        public AdventCampaignModel BuildOpeningAdventCampaign()
        {
            var models = this.BuildOpeningAdventCampaignList();

            // Takes the first opening campaign in master entry order and returns null when none is
            // open.
            if (models.Count > 0)
            {
                return models[0];
            }

            return null;
        }

        public List<AdventCampaignModel> BuildOpeningAdventCampaignList()
        {
            long now = DateUtil.UnixTimeAsSecs();

            var openingCampaigns = new List<AdventCampaignMasterEntry>();

            this.campaignMasterDao.Entries<AdventCampaignMasterEntry>().ForEach((AdventCampaignMasterEntry entry) => {
                // Both bounds are inclusive, matching the checks the area models make.
                if ((entry.OpenedAt <= now) && (now <= entry.ClosedAt))
                {
                    openingCampaigns.Add(entry);
                }
            });

            var campaignModels = new List<AdventCampaignModel>();
            openingCampaigns.ForEach((AdventCampaignMasterEntry entry) => {
                campaignModels.Add(this.BuildCampaignModelByMasterEntry(entry));
            });

            return campaignModels;
        }

        public AdventCampaignModel BuildCampaignModelByMasterEntry(AdventCampaignMasterEntry masterEntry)
        {
            // UserAdventCalendarDataEntryのエントリを探してくる
            var userDataEntry = this.userDataDao.GetFirstMatchedEntry<UserAdventCalendarDataEntry>((UserAdventCalendarDataEntry ue) => {
                return ((ue.CampaignID == masterEntry.CampaignID) && (ue.AreaID == AdventCalendarModelBuilder.CampaignAreaID));
            });

            // Find-or-create keeps one record per campaign and area pair, so repeated builds reuse
            // the inserted entry instead of adding duplicates.
            if (userDataEntry == null)
            {
                userDataEntry = new UserAdventCalendarDataEntry(masterEntry.CampaignID, AdventCalendarModelBuilder.CampaignAreaID);
                this.userDataDao.InsertEntry(userDataEntry);
            }

            var noticeModel = new AdventNoticeModel(masterEntry);
            var helpModel = new AdventHelpModel(masterEntry, userDataEntry);
            // Created even when CutSceneID is 0; AdventCampaignModel.HasCutScene checks the ID for
            // that reason.
            var cutSceneModel = new AdventCutSceneModel(masterEntry.CutSceneID, userDataEntry);

            return new AdventCampaignModel(
                masterEntry,
                userDataEntry,
                noticeModel,
                helpModel,
                cutSceneModel,
                this.BuildAreaModelsByCampaignID(masterEntry.CampaignID)
            );
        }

        public List<AdventAreaModel> BuildAreaModelsByCampaignID(uint campaignID)
        {
            var areaEntries = this.areaMasterDao.GetAllMatchedEntry<AdventAreaMasterEntry>((AdventAreaMasterEntry e) => {
                return (e.CampaignID == campaignID);
            });

            var areaModels = new List<AdventAreaModel>();

            areaEntries.ForEach((AdventAreaMasterEntry masterEntry) => {
                // UserAdventCalendarDataEntryのエントリを探してくる
                var userDataEntry = this.userDataDao.GetFirstMatchedEntry<UserAdventCalendarDataEntry>((UserAdventCalendarDataEntry ue) => {
                    return ((ue.CampaignID == masterEntry.CampaignID) && (ue.AreaID == masterEntry.AreaID));
                });
                if (userDataEntry == null)
                {
                    userDataEntry = new UserAdventCalendarDataEntry(masterEntry.CampaignID, masterEntry.AreaID);
                    this.userDataDao.InsertEntry(userDataEntry);
                }

                areaModels.Add(new AdventAreaModel(masterEntry, userDataEntry));
            });

            return areaModels;
        }
    }
}
