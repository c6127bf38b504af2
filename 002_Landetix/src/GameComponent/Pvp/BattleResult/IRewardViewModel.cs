using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Pvp.BattleResult
{
    /// <summary>
    /// 報酬VMのインターフェイス
    /// </summary>
    public interface IRewardViewModel
    {
        /// <summary>
        /// 名称(キャラクター名など)
        /// </summary>
        string Name { get; }
        
        /// <summary>
        /// 説明
        /// </summary>
        string Description { get; }
        
        /// <summary>
        /// アイコン画像のパス
        /// </summary>
        string ThumbnailImagePath { get; }
        
        /// <summary>
        /// レアリティ
        /// </summary>
        uint Rarity { get; }
        
        /// <summary>
        /// 項目の種類ID(characterTypeID、xpTypeIdとか)
        /// </summary>
        uint ID { get; }
        
        /// <summary>
        /// 報酬の種類(キャラクターとかアイテムとか)
        /// </summary>
		InventoryItemType ItemType { get; }

		/// <summary>
		/// 報酬の種類の文字列表現(キャラクターとかアイテムとか)
		/// </summary>
		string ItemTypeString { get; }

        /// <summary>
        /// 報酬の種別
        /// </summary>
        LootMasterEntry.LootGrade Grade { get; }
        
        /// <summary>
        /// 数量
        /// </summary>
        uint Amount { get; }
    }
}
