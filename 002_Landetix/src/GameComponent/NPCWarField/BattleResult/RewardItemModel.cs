/*
 * Adapts an IRewardViewModel to the IItem interface, so reward entries can be passed to code that
 * takes items, such as ItemIcon.Initialize. Every property reads through to the wrapped view model
 * on each access and keeps no copy of its own.
 */
using static Landetix.Dao.MasterData.LootMasterEntry;
using Landetix.Model.Inventory;
using LootGrade = Landetix.Dao.MasterData.LootMasterEntry.LootGrade;

namespace Landetix.GameComponent.NPCWarField.BattleResult
{
    /// <summary>
    /// 獲得品表示用のアイテムモデル
    /// </summary>
    public class RewardItemModel : IItem
    {
        private IRewardViewModel viewModel;

        public RewardItemModel(IRewardViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public IRewardViewModel ViewModel
        {
            get { return viewModel; }
        }

        public InventoryItemType ItemType
        {
            get { return viewModel.ItemType; }
        }

        public string ItemTypeString
        {
            get { return viewModel.ItemTypeString; }
        }

        public uint ElementID
        {
            // The view model's ID is exposed as ElementID.
            get { return viewModel.ID; }
        }

        public string ItemName
        {
            get { return viewModel.Name; }
        }

        public string Description
        {
            get { return viewModel.Description; }
        }

        public uint Rarity
        {
            get { return viewModel.Rarity; }
        }

        public string ThumbnailImagePath
        {
            get { return viewModel.ThumbnailImagePath; }
        }

        public string IconImagePath
        {
            // Returns the thumbnail path, so icon and thumbnail resolve to the same image.
            get { return viewModel.ThumbnailImagePath; }
        }

        public uint Amount
        {
            get { return viewModel.Amount; }
        }

        public LootGrade Grade
        {
            get { return viewModel.Grade; }
        }
    }
}
