/*
 * Adapts an IRewardViewModel to the IItem interface so that a reward can be passed to
 * ItemIcon.Initialize. Every property reads through to the wrapped view model on each access, so
 * changes to it show at once. A null view model makes any property access throw
 * NullReferenceException.
 */
using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Pvp.BattleResult
{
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

        /// <summary>
        /// ElementID is taken from the view model's ID.
        /// </summary>
        public uint ElementID
        {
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

        /// <summary>
        /// Returns the same thumbnail path as ThumbnailImagePath.
        /// </summary>
        public string IconImagePath
        {
            get { return viewModel.ThumbnailImagePath; }
        }

        public uint Amount
        {
            get { return viewModel.Amount; }
        }

        public LootMasterEntry.LootGrade Grade
        {
            get { return viewModel.Grade; }
        }
    }
}
