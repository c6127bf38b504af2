/*
 * Holds a fixed set of display values for a base character, namely ID, rarity, name, nickname,
 * attribute ID, view type and character-type model. All are set once by the constructor, and
 * character-type taps are relayed to subscribers of CharacterTypeTapped.
 */
using Landetix.Model.Character.CharacterType;
using System;

namespace Landetix.Model.Character
{
    /// <summary>
    /// 最低限の情報を保持したキャラクター表示モデル
    /// </summary>
    public class SimpleBaseCharacterViewModel : IBaseCharacterViewModel
    {
        #region - Public event -
        /// <summary>
        /// Initialized with an empty handler so OnCharacterTypeTapped needs no null check when
        /// nothing has subscribed.
        /// </summary>
        public event Action<ICharacterTypeViewModel> CharacterTypeTapped = delegate { };
        #endregion

        #region - Constructor -
        /// <summary>
        /// Values are stored exactly as given with no validation, so null strings or a null
        /// CharacterTypeModel stay null; the private setters mean nothing outside the class can
        /// change them afterward.
        /// </summary>
        public SimpleBaseCharacterViewModel(uint characterID, uint characterRarity, string characterName, string characterNickname, uint characterAttributeID, BaseCharacterCharacterTypeViewType baseCharacterCharacterTypeViewType, CharacterTypeModel characterTypeModel)
        {
            this.CharacterID = characterID;
            this.CharacterRarity = characterRarity;
            this.CharacterName = characterName;
            this.CharacterNickname = characterNickname;
            this.CharacterAttributeID = characterAttributeID;
            this.BaseCharacterCharacterTypeViewType = baseCharacterCharacterTypeViewType;
            this.CharacterTypeModel = characterTypeModel;
        }
        #endregion

        #region - Public prop -
        /// <summary>
        /// キャラID
        /// </summary>
        public uint CharacterID { get; private set; }
        
        /// <summary>
        /// レアリティ
        /// </summary>
        public uint CharacterRarity { get; private set; }

        /// <summary>
        /// キャラ名
        /// </summary>
        public string CharacterName { get; private set; }

        /// <summary>
        /// ニックネーム
        /// </summary>
        public string CharacterNickname { get; private set; }

        /// <summary>
        /// 属性ID
        /// </summary>
        public uint CharacterAttributeID { get; private set; }

        /// <summary>
        /// キャラが属する騎乗タイプの表示属性
        /// </summary>
        public BaseCharacterCharacterTypeViewType BaseCharacterCharacterTypeViewType { get; private set; }

        /// <summary>
        /// 騎乗タイプモデル
        /// </summary>
        public CharacterTypeModel CharacterTypeModel { get; private set; }
        #endregion

        #region - Public method -
        /// <summary>
        /// Forwards the caller's view model to every CharacterTypeTapped subscriber, synchronously
        /// and in subscription order.
        /// </summary>
        public void OnCharacterTypeTapped(ICharacterTypeViewModel characterTypeViewModel)
        {
            this.CharacterTypeTapped(characterTypeViewModel);
        }
        #endregion
    }
}
