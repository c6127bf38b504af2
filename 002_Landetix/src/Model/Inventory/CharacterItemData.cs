/*
 * Wraps a CharacterMaster entry and a built CharacterModel as an IItem for one character ID.
 * Construction throws when either the master entry or the model cannot be obtained, so every
 * property can rely on both. All image paths are derived from ElementID through Path.Character.
 */
using TeldaRel.Transaction;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.Dao.MasterData;
using System;
using Landetix.Model.Character;

namespace Landetix.Model.Inventory
{
    public class CharacterItemData : IItem
    {
        #region fields
        CharacterMasterEntry data = null;
        
        CharacterModel characterModel;
        #endregion

        public CharacterItemData(uint inElementID)
        {
            data = InventoryModel.GetDaoEntry<CharacterMaster, CharacterMasterEntry>(inElementID);
            if (data == null)
                throw new Exception("character master data of ID " + inElementID + " isn't found.");

            // The model is built from the same ID as the master lookup, so it matches Data.
            characterModel = new CharacterBuilder().BuildByCharacterID(inElementID);
            if(characterModel == null)
                throw new Exception("character model");
        }

        public CharacterMasterEntry Data
        {
            get { return data; }
        }

        #region IItem properties
        public InventoryItemType ItemType
        {
            get { return InventoryItemType.Character; }
        }
        public string ItemTypeString
        {
            get
            {
                return "武将";
            }
        }
        public uint ElementID { get { return data.ID; } }
        public string ItemName { get { return data.Name; } }
        public string Description { get { return data.Description; } }
        public uint Rarity { get { return data.Rarity; } }

        public string ThumbnailImagePath { get { return Path.Character.Thumbnail(ElementID); } }
        /// <summary>
        /// The thumbnail and the icon use the same thumbnail path.
        /// </summary>
        public string IconImagePath { get { return Path.Character.Thumbnail(ElementID); } }
        #endregion

        #region CharacterItemData new properties
        /// <summary>
        /// バストアップ画像パスを返します。
        /// </summary>
        public string BustupImagePath { get { return Path.Character.BustUpStill(ElementID); } }

        /// <summary>
        /// 立ち絵パスを返します。
        /// </summary>
        public string FullbodyImagePath { get { return Path.Character.FullBodyStill(ElementID); } }

        /// <summary>
        /// モデルデータを返します。
        /// </summary>
        public CharacterModel CharacterModel { get { return characterModel; } }

        /// <summary>
        /// This is the same value as ElementID, under a character-specific name.
        /// </summary>
        public uint CharacterID { get { return data.ID; } }
        #endregion
    }
}
