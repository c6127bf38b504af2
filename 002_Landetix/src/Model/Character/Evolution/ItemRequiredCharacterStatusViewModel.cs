using System;
using System.Collections.Generic;
using Landetix.Dao;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Inventory;

namespace Landetix.Model.Character.Evolution
{
    /// <summary>
    /// 進化に必要なアイテムに関連した Viewで利用するデータ
    /// </summary>
    public class ItemRequiredCharacterStatusViewModel : IItemRequiredCharacterStatusViewModel
    {
        private UserCharacterModel userCharacterModel;

        /// <summary>
        /// Both arguments are required; a null throws at construction, not on first use.
        /// </summary>
        public ItemRequiredCharacterStatusViewModel(UserCharacterModel userCharacterModel, IList<IUserRequiredItem> userRequiredItems)
        {
            if (userCharacterModel == null)
            {
                throw new ArgumentNullException("userCharacterModel");
            }

            if (userRequiredItems == null)
            {
                throw new ArgumentNullException("userRequiredItems");
            }

            this.userCharacterModel = userCharacterModel;
            this.UserRequiredItems = userRequiredItems;

            // The type view is always Simple for this view model and has no setter outside.
            this.BaseCharacterCharacterTypeViewType = BaseCharacterCharacterTypeViewType.Simple;
        }

        /// <summary>
        /// キャラのID
        /// </summary>
        /// <value>キャラID</value>
        public uint CharacterID { get { return userCharacterModel.CharacterID; } }

        /// <summary>
        /// キャラアトリビュートID
        /// </summary>
        /// <value>アトリビュートキャラクターID</value>
        public uint CharacterAttributeID { get { return userCharacterModel.AttributeID; } }

        /// <summary>
        /// キャラ種別ID
        /// </summary>
        /// <value>キャラ種別ID</value>
        public uint CharacterBelongingTo { get { return userCharacterModel.BelongingTo; } }

        /// <summary>
        /// キャラレアリティ
        /// </summary>
        /// <value>キャラ レアリティ</value>
        public uint CharacterRarity { get { return userCharacterModel.Rarity; } }

        /// <summary>
        /// キャラ名前
        /// </summary>
        /// <value>キャラ 名前</value>
        public string CharacterName { get { return userCharacterModel.Name; } }

        /// <summary>
        /// キャラ愛称
        /// </summary>
        /// <value>キャラ 愛称</value>
        public string CharacterNickname { get { return userCharacterModel.Nickname; } }

        /// <summary>
        /// キャラ型モデル
        /// </summary>
        /// <value>キャラ 型モデル</value>
        public CharacterTypeModel CharacterTypeModel { get { return this.userCharacterModel.CurrentCharacterTypeModel; } }

        /// <summary>
        /// キャラ現在のLevel
        /// </summary>
        /// <value>キャラ 現在のLevel</value>
        public uint CharacterCurrentLevel { get { return userCharacterModel.CharacterLevel; } }

        /// <summary>
        /// キャラ最大Level
        /// </summary>
        /// <value>キャラ 最大Level</value>
        public uint CharacterMaxLevel { get { return userCharacterModel.CharacterMaxLevel; } }

        /// <summary>
        /// キャラ強化可能Level上限
        /// </summary>
        /// <value>キャラ 強化可能Level上限</value>
        public uint EnhancementLevelMax { get { return userCharacterModel.EnhancementLevelMax; } }

        /// <summary>
        /// キャラ現在のLevelの残り経験値
        /// </summary>
        /// <value>キャラ 現在のLevelのExp</value>
        public uint CharacterExpDiffForCurrentLevel { get { return userCharacterModel.RequiredCharacterExpDiffOfCurrentLevel; } }

        /// <summary>
        /// キャラ現在のLevelの現在の経験値
        /// </summary>
        /// <value>キャラ 現在のLevelのExp</value>
        public uint CharacterExpForCurrentLevel { get { return userCharacterModel.CharacterExpOfCurrentLevel; } }

        /// <summary>
        /// 進化に必要なアイテムの群
        /// </summary>
        /// <value>
        /// The rquired items.
        /// </value>
        public IList<IUserRequiredItem> UserRequiredItems { get; private set; }

        /// <summary>
        /// キャラタイプのView種別
        /// </summary>
        /// <value>
        /// The character type view type.
        /// </value>
        public BaseCharacterCharacterTypeViewType BaseCharacterCharacterTypeViewType { get; private set; }
    }
}
