/*
 * Wraps advent calendar master rows and per-player record entries into read-only views with a few
 * writable flags. AdventCampaignModel sits at the top and holds the notice, help, cut scene and
 * area models for one campaign. Each AdventAreaModel decides once, in its constructor, whether it
 * owns an AdventEventModel and an AdventCutSceneModel. Flags such as IsOpened and IsPlayedCutScene
 * are not stored on the models but forwarded to the UserAdventCalendarDataEntry they were built
 * with, so every model sharing that entry sees the same value. Time-based properties read the
 * current Unix time in seconds on each access, so two reads can differ.
 */
using TeldaRel.Transaction;

using System.Collections.Generic;

using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.AdventCalendar
{
    public class AdventCampaignModel
    {
        /// <summary>
        /// Static campaign data; only read here.
        /// </summary>
        private AdventCampaignMasterEntry masterEntry;
        /// <summary>
        /// Player record for the campaign as a whole; the cut scene flag is read and written
        /// through it.
        /// </summary>
        private UserAdventCalendarDataEntry userDataEntry;

        public AdventCampaignModel( AdventCampaignMasterEntry masterEntry
                                  , UserAdventCalendarDataEntry userDataEntry
                                  , AdventNoticeModel noticeModel
                                  , AdventHelpModel helpModel
                                  , AdventCutSceneModel cutSceneModel
                                  , List<AdventAreaModel> areaModelList
                                  )
        {
            this.masterEntry = masterEntry;
            this.userDataEntry = userDataEntry;
            this.AreaModelList = areaModelList;
            this.NoticeModel = noticeModel;
            this.HelpModel = helpModel;
            this.CutSceneModel = cutSceneModel;
        }

        public uint CampaignID
        {
            get { return this.masterEntry.ID; }
        }

        public string CampaignName
        {
            get { return masterEntry.Name; }
        }

        public uint ID
        {
            get { return masterEntry.ID; }
        }

        public List<AdventAreaModel> AreaModelList { get; private set; }

        public AdventNoticeModel NoticeModel { get; private set; }

        public AdventHelpModel HelpModel { get; private set; }

        public AdventCutSceneModel CutSceneModel { get; private set; }

        /// <summary>
        /// Counts only areas that have an event and whose IsOpened flag is set. Areas without an
        /// event are skipped even if opened, so this never exceeds TotalEventCount.
        /// </summary>
        public int OpenedEventCount
        {
            get
            {
                int count = 0;

                AreaModelList.ForEach((AdventAreaModel area) => {
                    if (area.HasEvent && area.IsOpened) count++;
                });
                return count;
            }
        }

        public int TotalEventCount
        {
            get
            {
                int count = 0;

                AreaModelList.ForEach((AdventAreaModel area) => {
                    if (area.HasEvent) count++;
                });
                return count;
            }
        }

        /// <summary>
        /// Uses IsEnableOpen, which only checks the open time, so areas whose period has already
        /// closed still count here.
        /// </summary>
        public int EnableOpenEventCount
        {
            get
            {
                int count = 0;

                AreaModelList.ForEach((AdventAreaModel area) => {
                    if (area.HasEvent && area.IsEnableOpen) count++;
                });
                return count;
            }
        }

        /// <summary>
        /// Returns the first area in list order that has an event and whose period contains now,
        /// with both bounds inclusive. If no area matches, List.Find yields null, so callers must
        /// handle a missing current area.
        /// </summary>
        public AdventAreaModel CurrentArea
        {
            get 
            {
                long now = DateUtil.UnixTimeAsSecs();

                return AreaModelList.Find((AdventAreaModel area) => {
                    return area.HasEvent && (area.OpenedAt <= now && now <= area.ClosedAt);
                });
            }
        }

        public bool IsPlayedCutScene
        {
            // Reads the same user entry that the builder also hands to CutSceneModel, so both
            // views of the flag stay in step.
            get { return this.userDataEntry.IsPlayedCutScene; }
            set { this.userDataEntry.IsPlayedCutScene = value; }
        }

        public uint CutSceneID
        {
            get { return this.masterEntry.CutSceneID; }
        }

        public bool HasCutScene
        {
            // Decided from the master ID, not from CutSceneModel, because the builder creates a
            // campaign cut scene model even when the ID is 0.
            get { return this.CutSceneID != 0; }
        }
    }


    public class AdventNoticeModel
    {
        private AdventCampaignMasterEntry masterEntry;

        public AdventNoticeModel(AdventCampaignMasterEntry masterEntry)
        {
            this.masterEntry = masterEntry;
        }

        public uint ID
        {
            get { return masterEntry.ID; }
        }

        public string Text
        {
            get { return this.masterEntry.NoticeText; }
        }

        public long OpenedAt
        {
            get { return this.masterEntry.NoticeOpenedAt; }
        }
    }

    public class AdventHelpModel
    {
        private AdventCampaignMasterEntry masterEntry;
        private UserAdventCalendarDataEntry userDataEntry;

        public AdventHelpModel(AdventCampaignMasterEntry masterEntry, UserAdventCalendarDataEntry userDataEntry)
        {
            this.masterEntry = masterEntry;
            this.userDataEntry = userDataEntry;
        }

        public uint ID
        {
            get { return masterEntry.ID; }
        }

        public string Title
        {
            get { return this.masterEntry.HelpTitle; }
        }

        public string Text
        {
            get { return this.masterEntry.HelpText; }
        }

        public bool IsOpened
        {
            // Stored on the campaign-level user entry, which also holds the campaign cut scene
            // flag.
            get { return this.userDataEntry.IsOpened; }
            set { this.userDataEntry.IsOpened = value; }
        }
    }

    public class AdventAreaModel
    {
        private AdventAreaMasterEntry masterEntry;
        private UserAdventCalendarDataEntry userDataEntry;

        public enum AdventAreaModelType
        {
            Item,
            Character,
            BackgroundImage,
        }

        public AdventAreaModel( AdventAreaMasterEntry masterEntry
                              , UserAdventCalendarDataEntry userDataEntry
                              )
        {
            this.masterEntry = masterEntry;
            this.userDataEntry = userDataEntry;

            // EventModel stays null for NoEvent areas; HasEvent and all the campaign event counts
            // depend on this.
            if (this.masterEntry.EventType != (int)AdventEventType.NoEvent)
            {
                this.EventModel = new AdventEventModel(this.masterEntry);
            }

            // With CutSceneID 0 no cut scene model exists, so HasCutScene is false and
            // IsPlayedCutScene falls back to its null branch.
            if (this.masterEntry.CutSceneID != 0)
            {
                this.CutSceneModel = new AdventCutSceneModel(this.masterEntry.CutSceneID, userDataEntry);
            }

            // The checks run in order, so Character wins over BackgroundImage: CharacterID 5 with
            // BackgroundImageID 7 gives Character, and 0 with 7 gives BackgroundImage. Item is the
            // type only when both are 0.
            if (this.masterEntry.CharacterID != 0)
            {
                this.ModelType = AdventAreaModelType.Character;
            }
            else if (this.masterEntry.BackgroundImageID != 0)
            {
                this.ModelType = AdventAreaModelType.BackgroundImage;
            }
            else
            {
                this.ModelType = AdventAreaModelType.Item;
            }
        }

        public AdventAreaModelType ModelType { get; private set; }

        public uint AreaID
        {
            get { return this.masterEntry.AreaID; }
        }

        public string AreaName
        {
            // AreaName and Title both return the master Title.
            get { return this.masterEntry.Title; }
        }

        public string Title
        {
            get { return this.masterEntry.Title; }
        }

        public float PositionX
        {
            get { return this.masterEntry.PositionX; }
        }

        public float PositionY
        {
            get { return this.masterEntry.PositionY; }
        }

        public long OpenedAt
        {
            get { return this.masterEntry.OpenedAt; }
        }

        public long ClosedAt
        {
            get { return this.masterEntry.ClosedAt; }
        }

        public uint ItemBoxID
        {
            get { return this.masterEntry.ItemBoxID; }
        }

        public uint CharacterID
        {
            get { return this.masterEntry.CharacterID; }
        }

        public uint BackgrounImageID
        {
            get { return this.masterEntry.BackgroundImageID; }
        }

        public uint CutSceneID
        {
            get { return this.masterEntry.CutSceneID; }
        }

        public string BaloonText
        {
            // Returns the same master text as EventModel.Text but needs no event model, so it
            // works on areas with no event.
            get { return this.masterEntry.EventText; }
        }

        // Adventページを開いたかどうか.
        public bool IsOpened
        {
            get { return this.userDataEntry.IsOpened; }
            set { this.userDataEntry.IsOpened = value; }
        }

        // 今開けるかどうか
        public bool IsEnableOpen
        {
            get
            {
                long now = DateUtil.UnixTimeAsSecs();

                // Only the start time is compared. The value stays true after ClosedAt, unlike
                // IsPeriodInside.
                return (this.masterEntry.OpenedAt <= now);
            }
        }

        // カットシーンを見たかどうか
        public bool IsPlayedCutScene
        {
            get 
            {
                // Without a cut scene model the getter reports false and the setter drops the
                // value silently.
                if (this.CutSceneModel != null)
                {
                    return this.CutSceneModel.IsPlayedCutScene;
                }

                return false; 
            }
            set 
            {
                if (this.CutSceneModel != null)
                {
                    this.CutSceneModel.IsPlayedCutScene = value;
                }
            }
        }

        public bool IsPeriodInside
        {
            get 
            {
                long now = DateUtil.UnixTimeAsSecs();

                // Both bounds are inclusive. For example, with OpenedAt 100 and ClosedAt 200, now
                // equal to 200 is still inside.
                return (this.OpenedAt <= now && now <= this.ClosedAt);
            }
        }

        public bool HasCutScene
        {
            get { return this.CutSceneModel != null; }
        }

        public bool HasEvent
        {
            get { return this.EventModel != null; }
        }

        public AdventEventModel EventModel { get; private set; }

        public AdventCutSceneModel CutSceneModel { get; private set; }

        public UnityEngine.Vector3 Position
        {
            // The two-argument Vector3 constructor sets z to 0.
            get { return new UnityEngine.Vector3(this.PositionX, this.PositionY); }
        }
    }

    public class AdventEventModel
    {
        private AdventAreaMasterEntry masterEntry;
        private Item.GiftBundleListModel giftBundleListModel;

        public AdventEventModel(AdventAreaMasterEntry masterEntry)
        {
            this.masterEntry = masterEntry;

            // プレゼントが指定されている場合はプレゼントModelを作る
            if (this.masterEntry.EventGiftID != 0)
            {
                Item.GiftBundleListModelBuilder giftBundleListModelBuilder
                    = new Item.GiftBundleListModelBuilder();

                this.giftBundleListModel
                    = giftBundleListModelBuilder.BuildByGiftID(this.masterEntry.EventGiftID);
            }
        }

        public uint ID
        {
            get { return masterEntry.ID; }
        }

        public AdventEventType Type
        {
            get { return (AdventEventType)this.masterEntry.EventType; }
        }

        public string URL
        {
            get { return this.masterEntry.EventURL; }
        }

        public string Title
        {
            get { return this.masterEntry.EventTitle; }
        }

        public string Text
        {
            get { return this.masterEntry.EventText; }
        }

        public bool HasGift
        {
            get 
            {
                // A gift model whose list is empty still counts as no gift.
                return this.giftBundleListModel != null
                    && this.giftBundleListModel.GetGiftList().Count > 0;
            }
        }

        public Item.GiftBundleListModel GiftModel
        {
            get { return this.giftBundleListModel; }
        }
    }

    /// <summary>
    /// Holds only the ID; the played flag lives on the user entry, so cut scene models built on the
    /// same entry share one value.
    /// </summary>
    public class AdventCutSceneModel
    {
        private UserAdventCalendarDataEntry userDataEntry;

        public AdventCutSceneModel(uint cutSceneID, UserAdventCalendarDataEntry userDataEntry)
        {
            this.CutSceneID = cutSceneID;
            this.userDataEntry = userDataEntry;
        }

        public uint CutSceneID { get; private set; }

        public bool IsPlayedCutScene
        {
            get { return this.userDataEntry.IsPlayedCutScene; }
            set { this.userDataEntry.IsPlayedCutScene = value; }
        }
    }
}
